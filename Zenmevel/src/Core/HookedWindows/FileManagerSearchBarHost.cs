using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.ViewModels;
using Zenmevel.FileAppPlugin;

namespace Zenmevel.Core.HookedWindows;

internal class FileManagerSearchBarHost : HookedWindowBase
{
    public delegate SearchBarViewModel SearchBarFactory(HookedWindowBase owner);

    private SearchBarFactory searchBarFactory;
    private IFileManagerSearchWindowFactory windowFactory;

    public FileManagerSearchBarHost(WindowHostBase hookedWindow, IFileWindow fileWindow, string processName,
        HookFileAppPluginHost pluginHost, AppConfig config, SearchBarFactory searchBarFactory,
        IFileManagerSearchWindowFactory windowFactory, ForegroundWindowMonitor foregroundMonitor,
        Zenmevel.Core.Analytics.ITrackingEventHub trackingHub)
        : base(hookedWindow, fileWindow, processName, pluginHost, config, foregroundMonitor, trackingHub)
    {
        this.windowFactory = windowFactory;
        this.searchBarFactory = searchBarFactory;
    }

    public override void PrepareSearchBar()
    {
        SearchBar?.Dispose();

        SearchBar = searchBarFactory(this);

        SearchBar.PlacementBounds = Hook.GetPlacementBounds();
        windowFactory.CreateWindow(SearchBar);
        SearchBar.Show(true, false);
    }

    protected override void ResetActiveItem()
    {
        SearchBar?.Dispose();
        SearchBar = null;
    }
}
