using Zenmevel.Core.ViewModels;

namespace Zenmevel.Core.Launcher
{
    /// <summary>Opens the program's main windows: the launcher bar and the file search window.</summary>
    internal interface IMainWindowPresenter
    {
        void ShowLauncher(string query, string triggerType);

        void ShowFileSearchWindow(string id, string triggerType);
    }

    /// <summary>Makes the launcher's window for a search bar; a spare one is prepared while idle so the next opens fast.</summary>
    internal interface ILauncherSearchWindowFactory
    {
        bool HasSpare { get; }

        void CreateView(SearchBarViewModel viewModel);

        void PrepareSpare();
    }
}
