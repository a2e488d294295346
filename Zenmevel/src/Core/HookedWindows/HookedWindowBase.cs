/*
 * Attaches to a hosted file window, tracks the list controls found inside it, and routes input
 * from them to a search bar, a popup menu and hotkey actions. The constructor adds hooks according
 * to the plugin's permissions, and adds a list each time the host window activates. TryAddItem
 * wires each list's focus, close, double-click and typing events, and the list that gains focus
 * becomes ActiveItem. BindWindowState links the window to a SharedWindowState, so a
 * folder-providing window publishes itself and a dialog focused later opens the same folder. UI
 * work is posted to the captured synchronization context and is cancelled on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.HookedLists;
using Zenmevel.Core.Menus;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.ViewModels;
using Zenmevel.FileAppPlugin;
using Zenmevel.Interop;
using NLog;

namespace Zenmevel.Core.HookedWindows;

internal abstract class HookedWindowBase : IHookedListSource, IDisposable
{
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    
    /// <summary>
    /// Cancelling this in Dispose drops UI actions queued by RunOnUiThread that have not started
    /// yet.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource = new();
    private SharedWindowState _appPathSharedState;
    private readonly ForegroundWindowMonitor _foregroundWindowMonitor;
    private readonly ITrackingEventHub _trackingEventHub;

    public event EventHandler ContextChanged;

    private readonly HookFileAppPluginHost _plugin;
    private string _appPath;
    private readonly AppConfig _appConfig;
    private IMenuItemFactory _menuBar;
    private IPopupMenuPresenter _menuBarPresenter;

    private readonly WindowHostBase _provider;
    private readonly IFileWindow _fileWindow;
    /// <summary>
    /// Maps a key code to an async action; TryInvokeHotkey looks keys up here.
    /// </summary>
    private readonly Dictionary<uint, Func<Task>> _hotKeys = new();

    private readonly List<HookedListBase> _hookedListProviders = new();
    /// <summary>
    /// The list that typing and search target: it is set on focus or on the first add, and cleared
    /// when that list closes.
    /// </summary>
    private HookedListBase _listening;

    private SearchBarViewModel _searchBarViewModel;
    private Action<IntPtr> _appPathChangedAction;

    public abstract void PrepareSearchBar();

    protected abstract void ResetActiveItem();

    protected HookedWindowBase(
        WindowHostBase provider,
        IFileWindow fileWindow,
        string appPath,
        HookFileAppPluginHost plugin,
        AppConfig appConfig,
        ForegroundWindowMonitor foregroundWindowMonitor,
        ITrackingEventHub trackingEventHub
    )
    {
        _provider = provider;
        _fileWindow = fileWindow;
        _plugin = plugin;
        _appConfig = appConfig;
        AppPath = appPath;
        _foregroundWindowMonitor = foregroundWindowMonitor;
        _trackingEventHub = trackingEventHub;

        Hook.HookedItems = this;
        Hook.ActivationRequested += OnHookActivationRequested;

        // Hooks are added only for a WindowFileAppPlugin; the primary slot goes on Hook and the
        // secondary on provider, which are the same object.
        if (FilePlugin.Plugin is WindowFileAppPlugin windowPlugin)
        {
            if (windowPlugin.AllowsWindows)
            {
                Hook.AddHook(WindowHostBase.HookSlot.PrimarySlot);
            }

            if (windowPlugin.AllowsFileOpen)
            {
                provider.AddHook(WindowHostBase.HookSlot.SecondarySlot);
            }
        }

        if (provider is IHookedWindow hookedWindow)
        {
            // Each activation tries to add the current window handle as a list; TryAddItem ignores
            // handles already present, so repeated activations add nothing.
            hookedWindow.Activated += (_, __) =>
            {
                _logger.Debug(StringResources.GetString(52491));
                var hwnd = hookedWindow.GetWindowHandle();
                if (hwnd != IntPtr.Zero)
                {
                    TryAddItem(hwnd);
                }
            };
        }
    }

    private void OnHookActivationRequested(object sender, EventArgs e)
    {
        ContextChanged?.Invoke(this, null);
    }

    public HookFileAppPluginHost FilePlugin => _plugin;
    public string AppPath 
    { 
        get => _appPath; 
        set => _appPath = value; 
    }
    public AppConfig AppConfig => _appConfig;
    public IMenuItemFactory ContextMenu 
    { 
        get => _menuBar; 
        set => _menuBar = value; 
    }
    public IPopupMenuPresenter MenuPresenter 
    { 
        get => _menuBarPresenter; 
        set => _menuBarPresenter = value; 
    }

    public WindowHostBase Hook => _provider;
    public IFileWindow FileWindow => _fileWindow;
    public Dictionary<uint, Func<Task>> Hotkeys => _hotKeys;

    public List<HookedListBase> Items => _hookedListProviders;
    public HookedListBase ActiveItem
    {
        get => _listening;
        private set => _listening = value;
    }

    internal SearchBarViewModel SearchBar
    {
        get => _searchBarViewModel;
        set => _searchBarViewModel = value;
    }

    public void Dispose()
    {
        // Releases the shared slot only if this window still owns it, so another window that has
        // taken over is left alone.
        if (_appPathSharedState?.CurrentWindow == this)
        {
            _appPathSharedState.CurrentWindow = null;
        }
        _foregroundWindowMonitor.ChildWindowChanged -= _appPathChangedAction;
        // Cancelled before the search bar and lists are disposed, so queued UI actions that have
        // not started will not touch them.
        _cancellationTokenSource.Cancel();
        SearchBar?.Dispose();
        (FileWindow as IDisposable)?.Dispose();
        Hook?.Dispose();
        foreach (var list in Items)
        {
            list.Dispose();
        }
        Items.Clear();
    }

    public void BindWindowState(SharedWindowState appPathSharedState)
    {
        _appPathSharedState = appPathSharedState;

        // A folder-providing window claims the slot, which also sets IsPending; any other window
        // clears the flag so it does not switch on its first focus.
        if (FilePlugin.Plugin.IsOpenedFolderProvider)
            appPathSharedState.CurrentWindow = this;
        else
            appPathSharedState.IsPending = false;

        // Runs for every child-window change, but acts only when the changed window is this Hook's
        // window.
        _appPathChangedAction = window =>
        {
            if (window != Hook.WindowHandle)
                return;
            if (FilePlugin.Plugin.IsOpenedFolderProvider)
            {
                appPathSharedState.CurrentWindow = this;
            }
            else
            {
                // Switching happens once per claim: IsPending is cleared after the attempt even
                // when no window is set, and the async switch is not awaited.
                if (appPathSharedState.IsPending)
                {
                    if (appPathSharedState.CurrentWindow != null)
                        _ = QuickSwitchAsync(appPathSharedState.CurrentWindow);
                    appPathSharedState.IsPending = false;
                }
            }
        };

        _foregroundWindowMonitor.ChildWindowChanged += _appPathChangedAction;
    }

    private void RunOnUiThread(Action action)
    {
        // Uses the scheduler of the calling thread's synchronization context, so the caller must
        // be on a thread that has one; the shared token drops actions not yet started after
        // Dispose.
        Task.Factory.StartNew(action, _cancellationTokenSource.Token, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
    }

    public bool TryAddItem(IntPtr hwnd)
    {
        // An existing handle counts as success without re-wiring events, so handlers are never
        // attached twice to one list.
        if (Items.Any(_ => (IntPtr)_.Handle == hwnd))
        {
            return true;
        }
          
        if (Hook is not IHookedWindow provider)
        {
            return false;
        }
           
        // The host decides whether the window yields a list; null means nothing is added.
        var list = provider.GetHookedList(new HookedLists.WindowInfo(hwnd));

        if (list == null)
        {
            return false;
        }
           
        Items.Add(list);
        
        // Closing a list removes and disposes it through AttachListProvider_FileDropped.
        list.Closed += AttachListProvider_FileDropped;
        list.FocusGained += (_, __) =>
        {
            _logger.Trace(StringResources.GetString(52726), list.Handle);
            ActiveItem = list;
        };
        list.FocusLost += (_, __) => _logger.Trace(StringResources.GetString(52674), list.Handle);
        list.DoubleClicked += ListProvider_MouseDoubleClicked;

        // Typing capture is wired only if instant search was enabled when the list was added;
        // changing the setting later does not affect lists already added.
        if (AppConfig.EnableInstantTypeSearch)
        {
            list.KeyFilter = (c, i) => AttachListProvider_Typed(list, c, i);
        }

        // The first list added becomes active until another list gains focus.
        if (ActiveItem == null)
        {
            ActiveItem = list;
        }
        
        return true;
    }

    public bool TryInvokeHotkey(uint key)
    {
        _logger.Debug($@"Listened hotkey from {FilePlugin.Manifest.DisplayName}: {key}");
        Func<Task> action = null;
        // A null dictionary and a missing key both lead to false.
        var foundHotkey = Hotkeys?.TryGetValue(key, out action) == true;
        if (!foundHotkey)
        {
            return false;
        }

        // The action is started on the current synchronization context and not awaited, so its
        // exceptions do not reach the caller, and true only means the key was found.
        Task.Factory.StartNew(() => action(), CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        return true;
    }

    internal void HandleMiddleClick()
    {
        if (FilePlugin.Plugin is not WindowFileAppPlugin { AllowsWindows: true } || !AppConfig.EnableMouseMiddleClick)
        {
            return;
        }

        // The stopwatch is static, so the 500 ms guard is shared by all windows; e.g. clicks at 0
        // and 300 ms show one menu, and because the watch restarts only when a menu is shown, a
        // click at 600 ms shows another.
        if (s_mouseUpStopWatch == null || s_mouseUpStopWatch.ElapsedMilliseconds > 500L)
        {
            ShowPopupMenu();
            s_mouseUpStopWatch = Stopwatch.StartNew();
        }
    }

    public IWindowTextReader GetSearchProvider()
    {
        // Prefers the active list when it can read text; otherwise it falls back to the hosted
        // window, and the result is null if neither implements the reader.
        if (ActiveItem is IWindowTextReader list)
        {
            return list;
        }
        return Hook as IWindowTextReader;
    }

    private void ListProvider_MouseDoubleClicked(object sender, EventArgs e)
    {
        if (AppConfig.EnableMouseDoubleClick)
        {
            ShowPopupMenu();
        }
    }

    private void ActiveSearchBar()
    {
        SearchBar?.Activate();
    }

    internal void ShowPopupMenu()
    {
        _logger.Debug(@"ShowPopupMenu");
        // Nothing is shown or tracked when no factory is set or it builds no menu.
        var menuBar = ContextMenu?.CreateItem(MenuType.Popup);
        if (menuBar != null)
        {
            MenuPresenter?.ShowMenu(menuBar);
            TrackingEventHubExtensions.TrackShowPopupMenu(_trackingEventHub, FilePlugin.Manifest.Id);
        }
    }

    private bool AttachListProvider_Typed(HookedListBase list, char c, int repeatCount)
    {
        // exclude some special characters which are safe to ignore
        if (c == '\t' || c == ' ')
        {
            // Tab or space with an empty query returns false without opening the search bar; once
            // a query exists they are appended like any other character.
            if (string.IsNullOrEmpty(SearchBar?.Query))
            {
                return false;
            }
        }

        // The key is reported as handled at once, while the search bar update runs later on the UI
        // thread.
        RunOnUiThread(() =>
        {
            ActiveItem = list;
            if (SearchBar?.IsVisible == true)
            {
                ActiveSearchBar();
                SearchBar.Query += c.ToString();
            }
            else
            {
                // A hidden search bar is prepared fresh, given the list's keyboard culture and
                // seeded with the typed character, and the opening is tracked.
                PrepareSearchBar();
                SearchBar.PreferredCulture = GetCultureByHWnd(list.Handle);
                _logger.Debug(@"Culture: " + SearchBar.PreferredCulture?.Name);
                SearchBar.Query = c.ToString();
                _trackingEventHub.Track(new ShowSearchBarTrackingEvent
                {
                    TriggerType = ShowSearchBarTrackingEvent.TriggerTypeTypeInList
                });
            }

            SearchBar.NotifyPutCursorToEnd();
        });
        return true;
    }

    private void AttachListProvider_FileDropped(object sender, EventArgs e)
    {
        var provider = (HookedListBase) sender;
        // ResetActiveItem runs before the reference is cleared, so the derived class can still see
        // the closing list.
        if (ActiveItem == provider)
        {
            ResetActiveItem();
            ActiveItem = null;
        }

        provider.Dispose();
        Items.Remove(provider);
        _logger.Debug("Dropped! A list has been removed");
    }

    private async Task QuickSwitchAsync(HookedWindowBase source)
    {
        // Stops silently when the source has no folder provider, reports no folder, or this window
        // cannot open folders; tracking fires only after OpenFolder completes.
        var folderProvider = FileAppExtensions.GetFolderProvider(source);
        if (folderProvider == null)
        {
            return;
        }
        var currentFolder = await folderProvider.GetCurrentFolder();
        if (string.IsNullOrEmpty(currentFolder))
        {
            return;
        }
        var targetFolderProvider = FileAppExtensions.GetOpenFolderProvider(this);
        if (targetFolderProvider == null)
        {
            return;
        }

        await targetFolderProvider.OpenFolder(currentFolder);

        _trackingEventHub.Track(new AutoQuickSwitchTrackingEvent());
    }

    private CultureInfo GetCultureByHWnd(IntPtr hwnd)
    {
        try
        {
            var tId = Win32.GetWindowThreadProcessId(hwnd, IntPtr.Zero);
            var hid = Win32.GetKeyboardLayout(tId);
            // The low word of the keyboard layout handle is the language identifier; e.g. a low
            // word of 0x0409 yields the culture with LCID 1033. Any failure, including an unknown
            // identifier, returns null.
            return new CultureInfo(hid.ToInt32() & 0xFFFF);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Shared across all instances; null until the first middle click shows a menu.
    /// </summary>
    private static Stopwatch s_mouseUpStopWatch = null;
}
