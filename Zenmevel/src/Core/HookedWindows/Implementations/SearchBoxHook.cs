using System;
using System.Text;
using System.Threading.Tasks;
using Zenmevel.Core.HookedLists;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;
using NLog;

namespace Zenmevel.Core.HookedWindows.Implementations;

internal class SearchBoxHook : WindowHostBase, IHookedWindow, DesktopWindowHook, FolderWindowHook
{
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

    public event EventHandler Activated;

    public Task<bool> NavigateToPathAsync(string searchText) => Task.Run(() =>
    {
        var ptrTargetWindow = Win32.FindWindow(StringResources.GetString(56257), StringResources.GetString(56079));
        if (ptrTargetWindow == IntPtr.Zero)
            return false;

        var message = StringResources.GetString(56181) + searchText + StringResources.GetString(61034);
        var messageBytes = new UnicodeEncoding().GetBytes(message);

        return hookService.SendCopyData(ptrTargetWindow, IntPtr.Zero, (IntPtr)20, messageBytes.Length, messageBytes, 0u) != IntPtr.Zero;
    });

    public Task<string> GetPathAsync() => Task.Run(() =>
    {
        var hookedList = HookedItems.ActiveItem;
        nint ptrList = hookedList == null ? IntPtr.Zero : hookedList.Handle;
        if (ptrList != IntPtr.Zero)
        {
            var ptrParent = Win32.GetParent(ptrList);
            if (ptrParent != IntPtr.Zero && WindowUtils.GetWindowClass(ptrParent) == StringResources.GetString(55429))
            {
                var ptrChild = WindowUtils.FindChildWindow(ptrParent, StringResources.GetString(55354));
                return hookService.GetWindowText(ptrChild == IntPtr.Zero ? ptrParent : ptrChild);
            }
        }

        var ptrSearchBox = GetSearchBoxHandle();
        if (ptrSearchBox != IntPtr.Zero)
            return hookService.GetWindowText(ptrSearchBox);

        return null;
    });

    private nint GetSearchBoxHandle()
    {
        var ptrOuterWnd = WindowUtils.FindChildWindow(WindowHandle, StringResources.GetString(50138));
        if (ptrOuterWnd != IntPtr.Zero)
            return WindowUtils.FindChildWindow(ptrOuterWnd, StringResources.GetString(49962));

        return IntPtr.Zero;
    }

    public nint GetWindowHandle() => IntPtr.Zero;

    public HookedListBase GetHookedList(HookedLists.WindowInfo info)
    {
        if (info.ClassName == StringResources.GetString(49965) || info.ClassName == StringResources.GetString(49922))
            return new EmptyHookedList(info.Handle, windowHandle, hookService);

        return null;
    }
}
