using System.Threading.Tasks;
using Zenmevel.Core.HookedWindows;
using Zenmevel.FileAppPlugin;

namespace Zenmevel.Core.Plugins.FileAppPlugin
{
    /// <summary>The current tab of a built-in hooked window, served by the window's capability interfaces.</summary>
    internal class FileTab : IFileTab, IGetFolder, IOpenFolder, IOpenFolderAndSelectFile, IOpenFile
    {
        private readonly WindowHostBase window;

        public FileTab(WindowHostBase window)
        {
            this.window = window;
        }

        public Task<string> GetCurrentFolder()
        {
            return ((FolderWindowHook)window).GetPathAsync();
        }

        public Task<bool> OpenFolder(string path)
        {
            return ((DesktopWindowHook)window).NavigateToPathAsync(path);
        }

        public async Task<bool> OpenFolderAndSelectFile(string path)
        {
            await ((ISelectable)window).SelectItemAsync(path);
            return true;
        }

        public async Task<bool> OpenFile(string path)
        {
            await ((DialogWindowHook)window).SetFileNameAsync(path);
            return true;
        }
    }
}
