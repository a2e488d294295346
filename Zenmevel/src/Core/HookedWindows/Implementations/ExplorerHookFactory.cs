using System;
using Zenmevel.Core.Utils;
using static Zenmevel.Interop.Shell;
using static Zenmevel.Interop.Win32;

namespace Zenmevel.Core.HookedWindows.Implementations;

internal class ExplorerHookFactory : IHookedWindowInfo
{
    public string DisplayName => StringResources.GetString(50957);

    public string WindowClassName => StringResources.GetString(50949);

    public bool SupportsRename => false;

    public bool SupportsBrowse => true;

    public bool ProcessesKeys => false;

    public bool CaptureMouse => false;

    public bool IsAsync => true;

    public bool RequiresSetup => true;

    public bool CanClose => true;

    string IHookedWindowInfo.ProcessName => WindowClassName;
    bool IHookedWindowInfo.IsVisible => CanClose;
    bool IHookedWindowInfo.IsMinimized => Category == HookedWindowState.OpenSaveDialog;
    bool IHookedWindowInfo.IsTopmost => Category == HookedWindowState.OpenSaveDialog;
    bool IHookedWindowInfo.IsElevated => SupportsRename;
    bool IHookedWindowInfo.IsCloaked => CaptureMouse;
    bool IHookedWindowInfo.IsFullScreen => SupportsBrowse;
    bool IHookedWindowInfo.IsPinned => ProcessesKeys;
    HookedWindowState IHookedWindowInfo.State => Category;

    public HookedWindowState Category => HookedWindowState.OpenSaveDialog;

    public WindowHostBase ComputeLayout(LayoutRequest request)
    {
        if (request.ClassName != "#32770" || !request.HasChildWindow("TBrowserJunctionHwnd"))
            return null;

        var toolbar1WindowParent = WindowUtils.FindChildWindow(request.Handle, "Toolbar1WindowParent");
        if (toolbar1WindowParent == IntPtr.Zero)
            return null;

        return new ExplorerAddressHook();
    }
}
