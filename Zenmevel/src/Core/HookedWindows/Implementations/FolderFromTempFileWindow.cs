using System;
using System.IO;
using System.Threading.Tasks;
using Zenmevel.Core.Utils;

namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class FolderFromTempFileWindow : WindowHostBase, DesktopWindowHook, FolderWindowHook
    {
        private const uint RequestPathMessage = 33214;
        private const int RequestPathParam = 0;

        public Task<bool> NavigateToPathAsync(string path)
        {
            return Task.Run(() =>
            {
                var container = WindowUtils.FindChildWindow(WindowHandle, StringResources.GetString(50069));
                if (container == IntPtr.Zero) return false;

                var edit = WindowUtils.FindChildWindow(container, StringResources.GetString(50171));
                if (edit == IntPtr.Zero) return false;

                return hookService.SetControlText(WindowHandle, edit, path);
            });
        }

        public Task<string> GetPathAsync()
        {
            return Task.Run(ReadPathFromTempFile);
        }

        private string ReadPathFromTempFile()
        {
            try
            {
                hookService.SendMessage(WindowHandle, RequestPathMessage, (IntPtr) RequestPathParam, IntPtr.Zero);
                var lines = File.ReadAllLines(Path.Combine(Path.GetTempPath(), StringResources.GetString(50109)));
                if (lines.Length != 2) return null;

                var path = lines[1];
                if (!Directory.Exists(path)) return null;
                return path;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
