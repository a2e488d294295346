namespace Zenmevel.Core.HookedWindows
{
    internal interface IHookedWindowInfo
    {
        WindowHostBase ComputeLayout(LayoutRequest request);
        string DisplayName { get; }
        string ProcessName { get; }
        bool IsVisible { get; }
        bool IsMinimized { get; }
        bool IsTopmost { get; }
        bool IsElevated { get; }
        bool IsCloaked { get; }
        bool IsFullScreen { get; }
        bool IsPinned { get; }
        HookedWindowState State { get; }
    }

    internal enum HookedWindowState
    {
        Active,
        Inactive
    }
}
