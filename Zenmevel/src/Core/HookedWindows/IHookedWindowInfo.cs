namespace Zenmevel.Core.HookedWindows
{
    /// <summary>
    /// One kind of window the program attaches to. ProcessName is the id of the plug-in that wraps it;
    /// WindowFileAppPlugin reads IsVisible .. IsPinned as IsOpenedFolderProvider, IsQuickSwitchTarget,
    /// IsSharedAcrossApplications, AllowsTabs, AllowsWindows, AllowsFolderOpen and AllowsFileOpen.
    /// </summary>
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
        Inactive,
        Window,
        Dialog,
        OpenSaveDialog,
        Other
    }
}
