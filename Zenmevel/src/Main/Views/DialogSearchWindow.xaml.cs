using System;
using System.Windows;
using System.Windows.Input;
using Zenmevel.Core.ViewModels;

namespace Zenmevel.Main.Views
{
    /// <summary>
    /// A search bar's window (launcher, file manager and file dialog): its query box and results, closed when the view
    /// model asks. It tells the view model while it has the focus; keys and a double-click on a row go to the view model.
    /// </summary>
    public partial class DialogSearchWindow : Window
    {
        private SearchBarViewModel viewModel;

        /// <summary>An unbound window, kept as the launcher's spare until <see cref="Attach"/>.</summary>
        public DialogSearchWindow()
        {
            InitializeComponent();
        }

        public DialogSearchWindow(SearchBarViewModel viewModel) : this()
        {
            Attach(viewModel);
        }

        public void Attach(SearchBarViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            if (!viewModel.PlacementBounds.IsEmpty)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = viewModel.PlacementBounds.Left;
                Top = viewModel.PlacementBounds.Top;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            viewModel.CloseWindow += Close;
            viewModel.ActivateRequested += ActivateBar;
            viewModel.PutCursorToEndRequested += PutCursorToEnd;
        }

        private void ActivateBar()
        {
            Activate();
            SearchBox.Focus();
        }

        private void PutCursorToEnd()
        {
            SearchBox.CaretIndex = SearchBox.Text.Length;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (viewModel != null && !e.Handled)
                e.Handled = SearchBarKeyRouting.TryHandleKeyDown(e.Key == Key.System ? e.SystemKey : e.Key, Keyboard.Modifiers, viewModel);
        }

        private void Row_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (viewModel != null && ((FrameworkElement)sender).DataContext is ISearchItemViewModel row)
                _ = viewModel.ExecuteItem(row);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (viewModel != null)
                viewModel.IsWindowActive = true;
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            if (viewModel != null)
                viewModel.IsWindowActive = false;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (viewModel == null)
                return;
            viewModel.CloseWindow -= Close;
            viewModel.ActivateRequested -= ActivateBar;
            viewModel.PutCursorToEndRequested -= PutCursorToEnd;
            viewModel.IsWindowActive = false;
        }
    }
}
