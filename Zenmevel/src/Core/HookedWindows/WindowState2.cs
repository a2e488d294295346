namespace Zenmevel.Core.HookedWindows;

internal class WindowState2
{
    private HookedWindowBase _window;
    private bool _smartNavigationDisabled;

    public HookedWindowBase CurrentWindow
    {
        get => _window;
        set
        {
            _window = value;
            IsPending = true;
        }
    }

    public bool IsPending
    {
        get => _smartNavigationDisabled;
        set => _smartNavigationDisabled = value;
    }
}
