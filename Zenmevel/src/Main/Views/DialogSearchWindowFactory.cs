/*
 * Opens a non-modal DialogSearchWindow bound to the given search bar view model; this one class
 * implements three factory interfaces.
 */
using System.Windows.Controls;
using Zenmevel.Core;
using Zenmevel.Core.OptionsWindow;
using Zenmevel.Core.ViewModels;

namespace Zenmevel.Main.Views
{
    public class DialogSearchWindowFactory : IDialogSearchWindowFactory, ISearchBarWindowFactory, IFileManagerSearchWindowFactory
    {
        public void CreateWindow(SearchBarViewModel viewModel)
        {
            DialogSearchWindow window = new DialogSearchWindow(viewModel);
            window.Show();
        }
    }
}
