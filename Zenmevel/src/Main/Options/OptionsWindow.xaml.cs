using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zenmevel.Common;
using Zenmevel.Core.ExternalApi;
using Zenmevel.Core.OptionsWindow;
using Zenmevel.Localization;
using Zenmevel.Views;
using Zenmevel.Views.Utils;

namespace Zenmevel.Main.Options
{
    /// <summary>
    /// The options window: the page list on the left, the selected page on the right (its view is
    /// the DataTemplate for its view-model type), and OK/Cancel/Apply.
    /// </summary>
    public partial class OptionsWindow : Window
    {
        private OptionsWindowViewModel _viewModel;

        public OptionsWindow()
        {
            InitializeComponent();
            NativeWindowTitleBarTheme.Attach(this);
            DataContextChanged += (sender, e) => Bind(e.NewValue as OptionsWindowViewModel);
        }

        private void Bind(OptionsWindowViewModel viewModel)
        {
            if (_viewModel != null)
            {
                _viewModel.CloseRequested -= Close;
                _viewModel.ActivateRequested -= ActivateWindow;
            }

            _viewModel = viewModel;
            if (_viewModel != null)
            {
                _viewModel.CloseRequested += Close;
                _viewModel.ActivateRequested += ActivateWindow;
            }
        }

        private void ActivateWindow()
        {
            if (WindowState == WindowState.Minimized)
                WindowState = WindowState.Normal;
            Activate();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            var viewModel = _viewModel;
            Bind(null);
            viewModel?.OnClosed();
        }

        private void HttpApiDocumentationButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!((sender as FrameworkElement)?.DataContext is GeneralOptionsViewModel general))
                return;
            new HttpApiDocumentationDialog(HttpApiDocumentationBuilder.Build(general.HttpApiPort)) { Owner = this }.ShowDialog();
        }

        private void HotkeyBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox box && box.DataContext is HotkeyOptionItem item)
                box.Text = HotkeyDisplayFormatter.Format(item.Hotkey);
        }

        /// <summary>Sets the hotkey from the keys pressed; Backspace or Delete alone clears it.</summary>
        private void HotkeyBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox box) || !(box.DataContext is HotkeyOptionItem item))
                return;
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.Tab)
                return;
            e.Handled = true;
            if (IsModifierKey(key))
                return;
            var modifiers = Keyboard.Modifiers;
            item.Hotkey = (key == Key.Back || key == Key.Delete) && modifiers == ModifierKeys.None
                ? 0
                : HotkeyUtils.MakeHotkey(key, modifiers);
            box.Text = HotkeyDisplayFormatter.Format(item.Hotkey);
        }

        private static bool IsModifierKey(Key key)
        {
            return key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.LeftAlt || key == Key.RightAlt ||
                   key == Key.LeftShift || key == Key.RightShift || key == Key.LWin || key == Key.RWin;
        }

        /// <summary>Asks before the selected item of a list page is removed (staged until Apply).</summary>
        private void DeleteSelectedItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement element) || !(element.DataContext is IStagedOptionsItemRemover remover))
                return;
            var page = element.DataContext as TopLevelOptionsPageViewModel;
            var dialog = new OptionsDeleteConfirmationDialog(Loc.Get(LocKey.ContextMenu_Delete), element.Tag as string, page?.Title) { Owner = this };
            if (dialog.ShowDialog() == true)
                remover.RemoveSelectedItem();
        }

        private void Drawer_OnCloseRequested(object sender, RoutedEventArgs e)
        {
            if (sender is OptionsDrawer drawer)
                drawer.IsOpen = false;
        }
    }
}
