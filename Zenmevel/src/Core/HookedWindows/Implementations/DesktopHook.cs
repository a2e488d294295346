using System;
using System.Windows;
using Zenmevel.Core.HookedLists;
using Zenmevel.Core.HookedWindows.Implementations;
using Zenmevel.Core.Hook;
using Zenmevel.Core.Utils;

using Cursor = System.Windows.Forms.Cursor;
using Screen = System.Windows.Forms.Screen;

namespace Zenmevel.Core.HookedWindows.Implementations;

internal class DesktopHook : ShellWindowHook
{
    public DesktopHook()
        : base(WND_MAINTYPE.WND_DESKTOP)
    { }

    public override nint GetWindowHandle()
    {
        nint shellViewWnd = WindowUtils.FindChildWindow(WindowHandle, "SysListView32");
        if (shellViewWnd != IntPtr.Zero)
            return WindowUtils.FindChildWindow(shellViewWnd, "DirectUIHWND");

        return IntPtr.Zero;
    }

    public override HookedListBase GetHookedList(HookedLists.WindowInfo info)
    {
        if (info.ClassName == "SysListView32" && info.ParentClassName == "FolderView")
            return new ShellFolderList(info.Handle, windowHandle, hookService, WindowHandle);

        return null;
    }

    public override Rect GetPlacementBounds()
    {
        var rect = Screen.FromPoint(Cursor.Position).WorkingArea;
        return new Rect(new Point(rect.X, rect.Y), new System.Windows.Size(rect.Width, rect.Height));
    }
}
