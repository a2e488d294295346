namespace Zenmevel.Core.ViewModels
{
    /// <summary>Shows a search bar's window; Main/ implements it.</summary>
    interface ISearchBarWindowFactory
    {
        void CreateWindow(SearchBarViewModel viewModel);
    }

    /// <summary>The window of the search bar fixed to a file dialog.</summary>
    interface IDialogSearchWindowFactory : ISearchBarWindowFactory
    {
    }

    /// <summary>The window of the search bar docked in a file manager.</summary>
    interface IFileManagerSearchWindowFactory
    {
        void CreateWindow(SearchBarViewModel viewModel);
    }
}
