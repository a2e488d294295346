using System.Threading.Tasks;

namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class SaveDialogWindow : WindowHostBase, DesktopWindowHook, FolderWindowHook
    {
        private TotalCommanderBridge bridge;

        public SaveDialogWindow(TotalCommanderBridge bridge)
        {
            this.bridge = bridge;
        }

        public Task<bool> NavigateToPathAsync(string path)
        {
            return Task.Run(() => bridge.SendPathToTotalCommander(WindowHandle, path, null, false, false));
        }

        public Task<string> GetPathAsync()
        {
            return Task.Run(() => bridge.GetCurrentPath(WindowHandle));
        }
    }
}
