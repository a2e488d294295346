/*
 * Wraps a window that a plugin has already bound in one of two hooked-window types, chosen by the
 * plugin's search bar type: a host with a search bar fixed in the taskbar, or a file-manager
 * search bar host. In both cases it builds a popup menu from a command context taken from the
 * wrapped window, attaches the shared menu presenter, copies the hotkey command map into the
 * window and binds the shared window state. The manager stores itself in WindowManager from its
 * own constructor, so the two objects refer to each other.
 */
using System;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Hotkey;
using Zenmevel.Core.History;
using Zenmevel.Core.Menus;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.ViewModels;
using Zenmevel.FileAppPlugin;

namespace Zenmevel.Core.HookedWindows;

internal class HookedWindowFactory
{
    private ISearchViewModel _searchViewModel;
    private ISearchBarFactory _searchBarFactory;
    private IFileManagerSearchWindowFactory _fileManagerSearchWindowFactory;
    private IDialogSearchWindowFactory _dialogSearchWindowFactory;
    private IPopupMenuPresenter _popupMenuPresenter;
    private SharedWindowState _windowState;
    private HistoryRecorder _historyRecorder;
    private ShellOpener _shellOpener;
    /// <summary>
    /// Turns a command context into a menu builder, and is called once for each window created.
    /// </summary>
    private Func<CommandContext, PopupMenuBuilder> _menuBarFactory;
    private HotkeyManager _hotkeyManager;
    private readonly ForegroundWindowMonitor _foregroundWindowMonitor;
    private readonly ITrackingEventHub _trackingEventHub;
    private HookedWindowManager _windowManager;

    public HookedWindowFactory(
        ISearchViewModel searchViewModel,
        ISearchBarFactory searchBarFactory,
        IFileManagerSearchWindowFactory fileManagerSearchWindowFactory,
        IDialogSearchWindowFactory dialogSearchWindowFactory,
        IPopupMenuPresenter popupMenuPresenter,
        SharedWindowState windowState,
        HistoryRecorder historyRecorder,
        ShellOpener shellOpener,
        Func<CommandContext, PopupMenuBuilder> menuBarFactory,
        HotkeyManager hotkeyManager,
        ForegroundWindowMonitor foregroundWindowMonitor,
        ITrackingEventHub trackingEventHub
    )
    {
        _searchViewModel = searchViewModel;
        _fileManagerSearchWindowFactory = fileManagerSearchWindowFactory;
        _dialogSearchWindowFactory = dialogSearchWindowFactory;
        _popupMenuPresenter = popupMenuPresenter;
        _windowState = windowState;
        _historyRecorder = historyRecorder;
        _shellOpener = shellOpener;
        _menuBarFactory = menuBarFactory;
        _hotkeyManager = hotkeyManager;
        _searchBarFactory = searchBarFactory;
        _foregroundWindowMonitor = foregroundWindowMonitor;
        _trackingEventHub = trackingEventHub;
    }

    /// <summary>
    /// Back-reference to the manager; it stays null until the manager's constructor assigns it.
    /// </summary>
    public HookedWindowManager WindowManager
    {
        get => _windowManager;
        set => _windowManager = value;
    }

    /// <summary>
    /// Always returns a window, because both branches assign one; the plugin, provider and file
    /// window come from the binding done in HookedWindowManager.GetOrCreateWindow.
    /// </summary>
    public HookedWindowBase CreateWindow(
        WindowHostBase provider,
        IFileWindow fileWindow,
        string appPath,
        HookFileAppPluginHost plugin,
        AppConfig config
    )
    {
        HookedWindowBase window = null;
        PopupMenuBuilder menuBar = null;

        // Only the fixed-in-taskbar type gets a SearchBarWindowHost; every other SearchBarType
        // value takes the file-manager branch.
        if (plugin.Plugin.SearchBarType == Zenmevel.FileAppPlugin.SearchBarType.SearchBarTypeFixedInTaskbar)
        {
            var taskbarWindow = new SearchBarWindowHost(
                provider,
                fileWindow,
                appPath,
                plugin,
                config,
                _historyRecorder,
                _foregroundWindowMonitor,
                _trackingEventHub
            );
            // The menu builder is made before the search bar view model so its toolbar item can be
            // given to the view model on the next lines.
            menuBar = _menuBarFactory(GetMenuBarCommandContext(taskbarWindow));
            var searchBarViewModel = _searchBarFactory.CreateFixedSearchBar(taskbarWindow);
            searchBarViewModel.MenuBarRoot = menuBar.CreateItem(MenuType.Toolbar);
            // The search window is created only after MenuBarRoot is set on the view model that is
            // passed in.
            taskbarWindow.CreateSearchWindow(searchBarViewModel, _dialogSearchWindowFactory);
            window = taskbarWindow;
        }
        else
        {
            // The search bar is passed as a delegate over CreateSearchBar, so the host creates it
            // itself rather than receiving a built instance.
            window = new FileManagerSearchBarHost(
                provider,
                fileWindow,
                appPath,
                plugin,
                config,
                new FileManagerSearchBarHost.SearchBarFactory(_searchViewModel.CreateSearchBar),
                _fileManagerSearchWindowFactory,
                _foregroundWindowMonitor,
                _trackingEventHub
            );
            menuBar = _menuBarFactory(GetMenuBarCommandContext(window));
        }

        // Both branches reach here with window and menuBar set; in the taskbar branch the same
        // builder also feeds the toolbar.
        window.ContextMenu = menuBar;
        window.MenuPresenter = _popupMenuPresenter;

        // Entries are written by key, so a key already in the window's map is overwritten rather
        // than added twice.
        foreach (var hotkey in _hotkeyManager.BuildCommandMap(window))
        {
            window.Hotkeys[hotkey.Key] = hotkey.Value;
        }

        window.BindWindowState(_windowState);

        return window;
    }

    /// <summary>
    /// Environment stays null when the window has no folder provider; opening a folder or file
    /// falls back to the shell opener, while OpenFolderAndSelectFile has no fallback and can be
    /// null.
    /// </summary>
    private CommandContext GetMenuBarCommandContext(HookedWindowBase window)
    {
        CommandEnvironment currentFolderAccessor = null;

        var fileWindow = FileAppExtensions.GetFolderProvider(window);
        if (fileWindow != null)
            currentFolderAccessor = new CommandEnvironment(fileWindow.GetCurrentFolder);

        var context = new CommandContext
        {
            Environment = currentFolderAccessor,
            OpenFolder = FileAppExtensions.GetOpenFolderProvider(window) ?? _shellOpener,
            OpenFolderAndSelectFile = FileAppExtensions.GetOpenFolderAndSelectProvider(window),
            ForegroundWindow = window.Hook as IAsyncInitializer,
            OpenFile = FileAppExtensions.GetOpenFileProvider(window) ?? _shellOpener,
            Keyword = window.AppPath,
            Parameters = window.FilePlugin.Manifest.Id
        };
        return context;
    }
}
