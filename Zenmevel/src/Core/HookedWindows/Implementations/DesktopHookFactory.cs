namespace Zenmevel.Core.HookedWindows.Implementations;

internal class DesktopHookFactory : IHookedWindowInfo
{
    public string DisplayName => SystemNames.DesktopName;

    public string WindowClassName => StringResources.GetString(49857);

    public bool SupportsCopy => false;

    public bool SupportsPaste => false;

    public bool ProcessesKeys => false;

    public bool CaptureMouse => true;

    public bool IsAsync => true;

    public bool RequiresSetup => true;

    public bool CanClose => true;

    string IHookedWindowInfo.ProcessName => WindowClassName;
    bool IHookedWindowInfo.IsVisible => CanClose;
    bool IHookedWindowInfo.IsMinimized => Category == HookedWindowState.OpenSaveDialog;
    bool IHookedWindowInfo.IsTopmost => Category == HookedWindowState.OpenSaveDialog;
    bool IHookedWindowInfo.IsElevated => SupportsCopy;
    bool IHookedWindowInfo.IsCloaked => CaptureMouse;
    bool IHookedWindowInfo.IsFullScreen => SupportsPaste;
    bool IHookedWindowInfo.IsPinned => ProcessesKeys;
    HookedWindowState IHookedWindowInfo.State => Category;

    public HookedWindowState Category => HookedWindowState.Other;

#pragma warning disable CS0618
    public WindowHostBase ComputeLayout(LayoutRequest request)
    {
        if (request.ClassName != "Progman" && request.ClassName != "WorkerW")
            return null;

        return new DesktopHook();
    }
#pragma warning restore CS0618
}
