/*
 * Opens a WPF popup menu bound to a root item view model, brings its window to the foreground,
 * then gives the menu keyboard focus.
 */
using System.Windows;
using System.Windows.Input;
using Zenmevel.Core.Menus;
using Zenmevel.Core.Utils;
using static Zenmevel.Interop.Win32;
using Zenmevel.Views;
using Zenmevel.Views.ViewModels;

namespace Zenmevel.Main;

public class PopupMenuPresenter : IPopupMenuPresenter
{
    public void ShowMenu(PopupMenuItemViewModel root)
    {
        PopupMenu menu = new() { DataContext = root, IsOpen = true };

        // The foreground step is skipped when no Win32 window source is found for the menu.
        if (
            PresentationSource.FromVisual(menu)
            is System.Windows.Interop.HwndSource hwndSource
        )
        {
            WindowUtils.ForceForegroundWindow(hwndSource.Handle, MouseFlag.PopupMenu);
        }

        Keyboard.Focus(menu);
    }
}
