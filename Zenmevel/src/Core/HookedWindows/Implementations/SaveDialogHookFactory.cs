using System;
using Zenmevel.Core.Utils;
using static Zenmevel.Interop.Shell;
using static Zenmevel.Interop.Win32;

namespace Zenmevel.Core.HookedWindows.Implementations;

internal class SaveDialogHookFactory : IHookedWindowInfo
{
    public string DisplayName => StringResources.GetString(49254);

    public string ParentClassName => StringResources.GetString(49245);

    public bool SupportsCopy => false;

    public bool SupportsBrowse => true;

    public bool ProcessesKeys => false;

    public bool CaptureMouse => false;

    public bool IsAsync => true;

    public bool RequiresSetup => false;

    public bool CanClose => false;

    string IHookedWindowInfo.ProcessName => ParentClassName;
    bool IHookedWindowInfo.IsVisible => CanClose;
    bool IHookedWindowInfo.IsMinimized => Category == HookedWindowState.OpenSaveDialog;
    bool IHookedWindowInfo.IsTopmost => Category == HookedWindowState.OpenSaveDialog;
    bool IHookedWindowInfo.IsElevated => SupportsCopy;
    bool IHookedWindowInfo.IsCloaked => CaptureMouse;
    bool IHookedWindowInfo.IsFullScreen => SupportsBrowse;
    bool IHookedWindowInfo.IsPinned => ProcessesKeys;
    HookedWindowState IHookedWindowInfo.State => Category;

    public HookedWindowState Category => HookedWindowState.OpenSaveDialog;

    public WindowHostBase ComputeLayout(LayoutRequest request)
    {
        if (request.ClassName != "#32770" || !request.HasChildWindow("TBrowserJunctionHwnd"))
            return null;

        var hwndYouCanDragYourFoldersHere = GetDlgItem(request.Handle, 1021);
        if (WindowUtils.GetWindowClass(hwndYouCanDragYourFoldersHere) != "ComboBoxEx32")
            return null;

        if (WindowUtils.FindChildWindow(request.Handle, "ZenmevelFindBox") == IntPtr.Zero)
            return null;

        return new PathEditHook();
    }
}
