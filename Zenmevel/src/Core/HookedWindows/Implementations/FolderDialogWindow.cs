using System.IO;
using System.Threading.Tasks;
using Zenmevel.Core.Hook;

namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class FolderDialogWindow : DirectoryWatchHook
    {
        public FolderDialogWindow() : base(WND_MAINTYPE.WND_FD_FOLDER)
        {
        }

        public override Task<string> GetPathAsync()
        {
            return Task.Factory.StartNew(() =>
            {
                var path = hookService.GetFolderDialogPath(WindowHandle);
                if (path == null || !Directory.Exists(path)) return null;
                return path;
            });
        }
    }
}
