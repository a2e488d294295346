using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Interop;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;

namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class MessageHookWindow : WindowHookBase
    {
        private static HwndSource messageWindow;
        private static string receivedPath;

        public override async Task<bool> NavigateToPathAsync(string path)
        {
            var sent = await Task.Run(() =>
            {
                byte[] data = Encoding.Unicode.GetBytes(path);
                return hookService.SendCopyData(WindowHandle, IntPtr.Zero, (IntPtr) 0x400003, data.Length, data, 0u) != IntPtr.Zero;
            });
            if (sent)
                return true;

            return await base.NavigateToPathAsync(path);
        }

        public override async Task<string> GetPathAsync()
        {
            if (messageWindow == null)
            {
                messageWindow = new HwndSource(0, 0, 0, 0, 0, 0, 0, null, Win32.HWND_MESSAGE);
                messageWindow.AddHook(WndProc);
            }

            receivedPath = null;
            await Task.Run(RequestPath);

            if (receivedPath != null)
                return receivedPath;

            return await base.GetPathAsync();
        }

        protected override nint GetWindowHandle()
        {
            nint result = IntPtr.Zero;
            // 2 = GW_HWNDNEXT
            for (var outer = Win32.GetTopWindow(WindowHandle); outer != IntPtr.Zero; outer = Win32.GetWindow(outer, 2u))
            {
                if (WindowUtils.GetWindowClass(outer) != StringResources.GetString(52319) ||
                    !Win32.IsWindowEnabled(outer) || !Win32.IsWindowVisible(outer))
                    continue;

                for (var inner = Win32.GetTopWindow(outer); inner != IntPtr.Zero; inner = Win32.GetWindow(inner, 2u))
                {
                    if (WindowUtils.GetWindowClass(inner) == StringResources.GetString(52652) &&
                        Win32.IsWindowEnabled(inner) && Win32.IsWindowVisible(inner))
                        result = inner;
                }
            }

            return result;
        }

        private unsafe nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            // 74 = WM_COPYDATA
            if (msg != 74)
                return IntPtr.Zero;

            handled = true;
            var data = Marshal.PtrToStructure<Win32.COPYDATASTRUCT>(lParam);
            if (data.dwData == (IntPtr) 0x400000)
                receivedPath = new string((char*) (void*) data.lpData, 0, data.cbData / 2);

            return (IntPtr) 1;
        }

        private void RequestPath()
        {
            byte[] data = Encoding.Unicode.GetBytes(StringResources.GetString(52647));
            hookService.SendCopyData(WindowHandle, messageWindow.Handle, (IntPtr) 0x400002, data.Length, data, 0u);
        }
    }
}
