/*
 * Keeps one wrapper for each hooked top-level window, keyed by its handle. Foreground and
 * child-window events from the monitor lead to GetOrCreateWindow, which asks the loaded plugins in
 * turn to bind the handle, checks the per-app config, attaches a provider and has the factory
 * build the wrapper. Key-down messages with modifiers from the hook client are matched against the
 * hotkeys of an already hooked window and blocked when one runs. Two bounded caches hold handles
 * to ignore: windows that are unsupported or disabled, and child handles that no wrapper accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmevel.Core.Hook;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.Utils;
using Zenmevel.FileAppPlugin;
using Zenmevel.Interop;
using NLog;

namespace Zenmevel.Core.HookedWindows;

internal class HookedWindowManager : IDisposable
{
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Win32 message ids for WM_KEYDOWN and WM_SYSKEYDOWN; the latter is sent when Alt is held.
    /// </summary>
    private const uint WmKeyDown = 0x0100;
    private const uint WmSysKeyDown = 0x0104;

    private HookClient _hookClient;
    private HookedWindowFactory _hookedWindowProviderFactory;
    private ForegroundWindowMonitor _systemEventMonitor;
    private AppConfigSettings _appPreferences;
    private readonly PluginLoader _pluginLoader;
    /// <summary>
    /// Handles that no plugin binds or whose config is disabled, so later events return null
    /// without asking the plugins again.
    /// </summary>
    private InvisibleWindowCache _skippedWindows = new InvisibleWindowCache(512);
    /// <summary>
    /// Handles that HandleWindow already tried without a wrapper accepting them, so repeated events
    /// for them are ignored.
    /// </summary>
    private InvisibleWindowCache _windowOpenedEventHappenedHookedWindows = new InvisibleWindowCache(512);
    private Dictionary<IntPtr, HookedWindowBase> _hookedWindows = new();

    public HookedWindowManager(
        HookClient hookClient,
        AppConfigSettings appPreferences,
        HookedWindowFactory hookedWindowProviderFactory,
        PluginLoader pluginLoader,
        IEnumerable<IHookedWindowInfo> hookedWindowInfos,
        ForegroundWindowMonitor systemEventMonitor)
    {
        _hookClient = hookClient;
        _hookClient.MessageHook.CallCompleted += OnHookMessage;

        _hookedWindowProviderFactory = hookedWindowProviderFactory;
        _appPreferences = appPreferences;
        _hookedWindowProviderFactory.WindowManager = this;

        _systemEventMonitor = systemEventMonitor;
        _systemEventMonitor.ForegroundWindowChanged += OnForegroundWindowChanged;
        _systemEventMonitor.ChildWindowChanged += OnChildWindowChanged;
        _pluginLoader = pluginLoader;
    }

    private void OnHookMessage(object sender, HookMessageWrapper e)
    {
        if (e.Message.Msg == WmKeyDown || e.Message.Msg == WmSysKeyDown)
        {
            // Keys pressed without modifiers pass through untouched.
            if (e.Message.KeyboardModifiers != 0) // Modifiers Keys Not Empty
            {
                var realHwnd = WindowUtils.GetRootWindow((IntPtr)e.Message.Hwnd);
                // With create false, a hotkey only reaches windows already hooked, so key presses
                // never trigger plugin binding.
                var window = GetOrCreateWindow(realHwnd, false);
                // Modifiers go above the low byte of the key code; for example modifiers 2 and
                // wParam 0x46 give 0x200 + 0x46 = 0x246.
                var key = (e.Message.KeyboardModifiers << 8) + e.Message.WParam;
                if (window?.TryInvokeHotkey(key) == true)
                {
                    // Both flags are set only when a hotkey actually ran; otherwise the message
                    // goes on unchanged.
                    e.Handled = true;
                    e.Blocked = true;
                }
            }
        }
    }

    public IEnumerable<HookedWindowBase> Windows => _hookedWindows.Values;
    public PluginLoader PluginCatalog => _pluginLoader;

    private void OnForegroundWindowChanged(IntPtr newHWnd)
    {
        HandleWindow(newHWnd);
    }

    /// <summary>
    /// Closed windows are pruned first, so a stale entry stored under the same handle is not
    /// returned.
    /// </summary>
    private void OnChildWindowChanged(IntPtr newHWnd)
    {
        RemoveClosedWindows();
        GetOrCreateWindow(newHWnd, true);
    }

    public void Dispose()
    {
        _systemEventMonitor.Dispose();

        foreach (var hookedWindow in _hookedWindows.Values)
            hookedWindow.Dispose();
        _hookedWindows.Clear();
    }

    /// <summary>
    /// Returns the first wrapper, in dictionary order, whose search bar exists and is both active
    /// and visible, or null if there is none.
    /// </summary>
    public HookedWindowBase FindActiveWindow()
    {
        foreach (var hookedWindow in Windows)
            if (hookedWindow.SearchBar != null && hookedWindow.SearchBar.IsWindowActive &&
                hookedWindow.SearchBar.IsVisible)
                return hookedWindow;
        return null;
    }

    /// <summary>
    /// Checks run in order: skip cache, existing wrapper, then plugin binding; a skipped handle
    /// returns null even when create is true.
    /// </summary>
    public HookedWindowBase GetOrCreateWindow(IntPtr hwnd, bool create)
    {
        if (_skippedWindows.Contains(hwnd))
            return null; // Known bad window

        if (_hookedWindows.TryGetValue(hwnd, out var hw))
            return hw; // Get the hooked window from map

        if (!create)
            return null; // Try get, no create

        var window = new LayoutRequest(hwnd);

        HookFileAppPluginHost plugin = null;
        IFileWindow fileWindow = null;
        WindowHostBase provider = null;
        // The first plugin that binds the handle wins, so the order of the loaded plugins decides
        // which plugin owns the window.
        foreach (var p in _pluginLoader.Plugins)
        {
            fileWindow = p.Plugin.BindFileWindow(hwnd);
            if (fileWindow != null)
            {
                plugin = p;
                if (fileWindow is FileWindow internalFileWindow)
                {
                    provider = internalFileWindow.window;
                    break;
                }

                provider = new WindowHostBase();
                break;
            }
        }

        if (fileWindow == null)
        {
            // unsupported window
            _skippedWindows.Track(hwnd);
            return null;
        }

        // A disabled config puts the handle in the skip cache, so it is not checked again until
        // ResetAll clears that cache.
        var config = _appPreferences.GetConfig(plugin.Manifest.Id, window.Path);
        if (!config.Enabled)
        {
            _skippedWindows.Track(hwnd);
            return null;
        }

        // If attaching fails, the provider is disposed and the handle is not cached, so a later
        // event tries again.
        if (provider.AttachToWindow(hwnd, _hookClient))
        {
            var hookedWindow = _hookedWindowProviderFactory
                .CreateWindow(provider, fileWindow, window.Path, plugin, config);
            _hookedWindows[hwnd] = hookedWindow;

            // When the context changes, the wrapper is disposed and dropped, and the next event
            // for that handle builds a new one.
            hookedWindow.ContextChanged += (_, __) => DestroyWindow(hookedWindow);
            return hookedWindow;
        }

        provider.Dispose();
        return null;
    }

    /// <summary>
    /// The handle may belong to a child window: the wrapper is looked up by its root, and the child
    /// handle is offered to it; handles that were accepted are not cached and are offered again on
    /// later events.
    /// </summary>
    public void HandleWindow(IntPtr hwnd)
    {
        if (_windowOpenedEventHappenedHookedWindows.Contains(hwnd))
            return;
        var rootWindow = WindowUtils.GetRootWindow(hwnd);
        var window = GetOrCreateWindow(rootWindow, true);

        if (window?.TryAddItem(hwnd) != true)
            _windowOpenedEventHappenedHookedWindows.Track(hwnd);
    }

    /// <summary>
    /// Clearing both caches lets windows skipped because of earlier config or plugin state be bound
    /// again.
    /// </summary>
    public void ResetAll()
    {
        foreach (var hookedWindow in _hookedWindows.Values)
            hookedWindow.Dispose();
        _hookedWindows.Clear();
        _windowOpenedEventHappenedHookedWindows.Clear();
        _skippedWindows.Clear();
    }

    private void DestroyWindow(HookedWindowBase hookedWindow)
    {
        hookedWindow.Dispose();
        // This relies on Hook.WindowHandle being the same handle the wrapper was stored under.
        _hookedWindows.Remove(hookedWindow.Hook.WindowHandle);
    }

    private void RemoveClosedWindows()
    {
        var removeList =
            from _ in _hookedWindows
            where !Win32.IsWindow(_.Key)
            select _.Value;
        // ToList copies the matches before the loop, because DestroyWindow removes entries from
        // the dictionary being queried.
        foreach (var window in removeList.ToList())
        {
            _logger.Debug($"{window.AppPath} Closed");
            DestroyWindow(window);
        }
    }
}
