using System.Windows.Input;
using Zenmevel.Common;

namespace Zenmevel.Core.ViewModels
{
    /// <summary>Routes a key pressed in a search bar's window to its view model (as FileSearchWindowKeyRouting does for the file search window).</summary>
    public static class SearchBarKeyRouting
    {
        /// <summary>Enter runs the selected row, Esc closes the bar, the arrow keys move the selection, other keys go to the bar's hotkeys; true when the key was used.</summary>
        public static bool TryHandleKeyDown(Key key, ModifierKeys modifiers, SearchBarViewModel viewModel)
        {
            if (modifiers == ModifierKeys.None && key == Key.Return)
            {
                _ = viewModel.ExecuteItem(viewModel.ActiveMode.SelectedItem);
                return true;
            }

            if (modifiers == ModifierKeys.None && key == Key.Escape)
            {
                viewModel.Close();
                return true;
            }

            if (modifiers == ModifierKeys.None && (key == Key.Down || key == Key.Up))
            {
                viewModel.MoveSelection(key == Key.Down ? 1 : -1);
                return true;
            }

            return viewModel.HandleHotkey(HotkeyUtils.MakeHotkey(key, modifiers), fromHookedWindow: false);
        }
    }
}
