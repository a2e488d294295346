using System;
using System.Threading.Tasks;
using Zenmevel.Core.Utils;

namespace Zenmevel.Core.HookedWindows.Implementations
{
    internal class AddressBarWindow : WindowHookBase
    {
        public override Task<bool> NavigateToPathAsync(string path)
        {
            return Task.Run(() =>
            {
                var box = GetWindowHandle();
                if (box == IntPtr.Zero) return false;

                hookService.SendText(box, path);
                // 273 = WM_COMMAND
                hookService.TrySendMessage(box, 273u, (IntPtr) 32833, IntPtr.Zero);

                return true;
            });
        }

        protected override nint GetWindowHandle()
        {
            var first = WindowUtils.FindChildWindow(WindowHandle, StringResources.GetString(52260));
            if (first == IntPtr.Zero) return IntPtr.Zero;

            var second = WindowUtils.FindChildWindow(first, StringResources.GetString(52346));
            if (second == IntPtr.Zero) return IntPtr.Zero;

            return WindowUtils.FindChildWindow(second, StringResources.GetString(54658));
        }
    }
}
