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

    public HookedWindowState Category => HookedWindowState.Other;

    public WindowHostBase ComputeLayout(LayoutRequest request)
    {
        if (request.pwu != "SunAwtDialog")
            return null;

        return new SearchBoxHook();
    }
}
