using System;
using System.Threading.Tasks;
using static Zenmevel.Interop.Shell;
using static Zenmevel.Interop.Win32;

namespace Zenmevel.Core.HookedWindows.Implementations;

internal abstract class WindowHookBase : WindowHostBase, FolderWindowHook, DesktopWindowHook
{
    public virtual Task<string> GetPathAsync() => Task.Run(() =>
    {
        var ptrComboBoxEx = GetWindowHandle();
        if (ptrComboBoxEx != IntPtr.Zero)
            return hookService.GetWindowText(ptrComboBoxEx);

        return null;
    });

    public virtual Task<bool> NavigateToPathAsync(string path) => Task.Run(() =>
    {
        var ptrComboBoxEx = GetWindowHandle();
        if (ptrComboBoxEx == IntPtr.Zero)
            return false;

        return hookService.SetControlText(WindowHandle, ptrComboBoxEx, path);
    });

    protected abstract nint GetWindowHandle();
}
