using System;
using System.Threading.Tasks;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;

namespace Zenmevel.Core.HookedWindows.Implementations;

internal class PathEditHook : WindowHostBase, DesktopWindowHook
{
    private static uint EM_SETSEL = 0xB1;

    public Task<bool> NavigateToPathAsync(string path) => Task.Run(() =>
    {
        var ptrPathComboBox = Win32.GetDlgItem(WindowHandle, 1021);
        if (WindowUtils.GetWindowClass(ptrPathComboBox) != "ComboBoxEx32")
            return false;

        var ptrEditBox = Win32.GetDlgItem(ptrPathComboBox, 1001);
        if (ptrEditBox == IntPtr.Zero)
            return false;

        path = path.TrimEnd('\\');
        hookService.SendText(ptrEditBox, path);
        hookService.SendMessage(ptrEditBox, EM_SETSEL, (IntPtr)path.Length, (IntPtr)path.Length);

        // Simulate typing a backslash (WM_CHAR)
        hookService.SendMessage(ptrEditBox, 258u, new IntPtr('\\'), IntPtr.Zero);

        return true;
    });
}
