using System.Windows;
using Zenmevel.Core.ViewModels;

namespace Zenmevel.Main.Views
{
    /// <summary>The search bar shown over a file dialog: its query box and results, closed when the view model asks.</summary>
    public partial class DialogSearchWindow : Window
    {
        public DialogSearchWindow(SearchBarViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.CloseWindow += Close;
            Closed += (_, __) => viewModel.CloseWindow -= Close;
        }
    }
}
