/*
 * Holds the window whose folder other windows switch to, plus a flag; assigning CurrentWindow,
 * even null, always sets IsPending.
 */
namespace Zenmevel.Core.HookedWindows;

internal class SharedWindowState
{
    private HookedWindowBase _window;
    private bool _isPending;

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
        get => _isPending;
        set => _isPending = value;
    }
}
