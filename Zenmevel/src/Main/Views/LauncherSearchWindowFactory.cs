using Zenmevel.Core.Launcher;
using Zenmevel.Core.ViewModels;

namespace Zenmevel.Main.Views
{
    /// <summary>Makes the launcher's search bar window; a spare window made while idle is used by the next bar.</summary>
    internal class LauncherSearchWindowFactory : ILauncherSearchWindowFactory
    {
        private DialogSearchWindow spare;

        public bool HasSpare => spare != null;

        public void PrepareSpare()
        {
            spare ??= new DialogSearchWindow();
        }

        public void CreateView(SearchBarViewModel viewModel)
        {
            var window = spare ?? new DialogSearchWindow();
            spare = null;
            window.Attach(viewModel);
            window.Show();
        }
    }
}
