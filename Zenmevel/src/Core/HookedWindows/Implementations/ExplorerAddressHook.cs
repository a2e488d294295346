using System;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Hook;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;

namespace Zenmevel.Core.HookedWindows.Implementations;

internal class ExplorerAddressHook : CommonFileDialogWindow
{
    public override Task SetFileNameAsync(string fileName) => Task.Run(async () =>
    {
        var window = Win32.GetDlgItem(Win32.GetDlgItem(WindowHandle, 13006), 1001);
        if (window == IntPtr.Zero)
            return false;

        var text = "\"" + fileName + "\"";
        hookService.SendText(window, text);

        // Move the caret to the end of the text
        hookService.SendMessage(window, Win32.EM_SETSEL, (IntPtr)text.Length, (IntPtr)(-1));

        // Simulate typing a space (WM_CHAR)
        hookService.SendMessage(window, 258u, (IntPtr)32, IntPtr.Zero);

        await Task.Delay(300);

        // Simulate pressing OK (WM_COMMAND, IDOK)
        hookService.TrySendMessage(WindowHandle, 273u, (IntPtr)1, IntPtr.Zero);

        return true;
    });

    public override async Task<bool> NavigateToPathAsync(string path)
    {
        var item = await Task.Factory.StartNew(() =>
        {
            var pidl = PidlHelpers.GetPidlFromPath(path);
            if (pidl == null && path.StartsWith("\\\\", StringComparison.InvariantCulture))
                pidl = PidlHelpers.GetPidlFromPath("\\" + path);

            return pidl;
        }, CancellationToken.None, TaskCreationOptions.None, TaskSchedulers.ShellScheduler);
        if (item == null)
            return false;

        return await Task.Run(async () =>
        {
            var parentPidl = PidlHelpers.GetParentPidl(item);
            if (parentPidl == null)
                return false;

            var pidlPtr = Shell.ILFindLastID(item.PIDL());
            if (pidlPtr == IntPtr.Zero)
                return false;

            if (!hookService.ChangeDialogFolder(WindowHandle, parentPidl))
                return false;

            var flags = Shell.SVSIF.SVSI_SELECT | Shell.SVSIF.SVSI_DESELECTOTHERS | Shell.SVSIF.SVSI_ENSUREVISIBLE |
                        Shell.SVSIF.SVSI_FOCUSED | Shell.SVSIF.SVSI_TRANSLATEPT | Shell.SVSIF.SVSI_NOTAKEFOCUS;
            if (!hookService.SelectDialogItem(WindowHandle, pidlPtr, (uint)flags))
                return false;

            await Task.Delay(150);

            hookService.SendMessage(WindowHandle, HookConstants.WindowMessageId, (IntPtr)33180, IntPtr.Zero);
            return true;
        });
    }
}
