using System.Threading.Tasks;
using Zenmevel.Core.Hook;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;

namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class CommonFileDialogWindow : DirectoryWatchHook, DialogWindowHook
    {
        public CommonFileDialogWindow() : base(WND_MAINTYPE.WND_FD_COMMON)
        {
        }

        public virtual Task SetFileNameAsync(string fileName)
        {
            return Task.Run(() =>
            {
                var fileNameBox = GetFileNameBox();
                if (!Win32.IsWindow(fileNameBox))
                    return;

                WindowUtils.ForceForegroundWindow(WindowHandle, Win32.MouseFlag.NULL);

                hookService.SetControlText(WindowHandle, fileNameBox, fileName);
            });
        }

        private nint GetFileNameBox()
        {
            return Win32.GetDlgItem(WindowHandle, 0x047C);
        }
    }
}
