using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Zenmevel.Interop;

namespace Zenmevel.Core.Hook
{
    internal class WindowMessageHook : IDisposable
    {
        private HwndSource hwndSource;

        public event EventHandler<HookEventArgs> MessageReceived;

        public event EventHandler<HookMessageWrapper> CallCompleted;

        public IntPtr WindowHandle => this.hwndSource.Handle;

        public WindowMessageHook()
        {
            this.hwndSource = new HwndSource(
                0, 0, 0, 0, 0, 0, 0, null, Win32.HWND_MESSAGE);
            AllowMessage(HookConstants.WindowMessageId);
            AllowMessage(74U);
            AllowMessage((uint) Win32.RegisterWindowMessage(StringResources.GetString(50604)));
            hwndSource.AddHook(new HwndSourceHook(this.WndProc));
        }

        public void Dispose()
        {
            hwndSource.Dispose();
        }

        private unsafe IntPtr WndProc(
            IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if ((uint) msg == HookConstants.WindowMessageId && this.MessageReceived != null)
            {
                HookEventArgs e = new HookEventArgs((int) wParam, lParam);
                foreach (EventHandler<HookEventArgs> invocation in this.MessageReceived.GetInvocationList())
                {
                    invocation(null, e);
                    if (e.Handled)
                    {
                        handled = true;
                        return e.Result;
                    }
                }
            }
            else if (msg == 74)
            {
                Win32.COPYDATASTRUCT copydatastruct = Marshal.PtrToStructure<Win32.COPYDATASTRUCT>(lParam);
                if (copydatastruct.dwData == (IntPtr) HookConstants.ComCallSignature)
                {
                    if (this.CallCompleted == null || copydatastruct.cbData != sizeof (ListHookMessage))
                        return IntPtr.Zero;
                    HookMessageWrapper e = new HookMessageWrapper(copydatastruct.lpData);
                    foreach (EventHandler<HookMessageWrapper> invocation in this.CallCompleted.GetInvocationList())
                    {
                        invocation(null, e);
                        if (e.Handled)
                        {
                            handled = true;
                            if (!e.Blocked)
                                return (IntPtr) 0;
                            return (IntPtr) 1;
                        }
                    }
                }
            }

            return IntPtr.Zero;
        }

        private void AllowMessage(uint msg)
        {
            Win32.ChangeWindowMessageFilterEx(hwndSource.Handle, msg, 1U, IntPtr.Zero);
        }
    }
}
