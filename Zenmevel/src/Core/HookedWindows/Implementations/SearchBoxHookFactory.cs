namespace Zenmevel.Core.HookedWindows.Implementations;

internal class SearchBoxHookFactory : IHookedWindowInfo
{
    public static string DefaultClassName => StringResources.GetString(61039);

    public string DisplayName => StringResources.GetString(61003);

    public string WindowClassName => DefaultClassName;

    public bool SupportsCopy => true;

    public bool SupportsPaste => false;

    public bool ProcessesKeys => false;

    public bool CaptureMouse => true;

    public bool IsAsync => true;

    public bool RequiresSetup => false;

    public bool CanClose => false;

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

    public WindowHostBase ComputeLayout(LayoutRequest request)
    {
        if (request.ClassName != "SunAwtDialog")
            return null;

        return new SearchBoxHook();
    }
}
