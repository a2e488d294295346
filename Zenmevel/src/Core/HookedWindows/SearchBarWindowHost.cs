using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Zenmevel.Common;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.History;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.ViewModels;
using Zenmevel.Core.Utils;
using Zenmevel.FileAppPlugin;
using Zenmevel.Interop;
using NLog;

namespace Zenmevel.Core.HookedWindows;

internal class SearchBarWindowHost : HookedWindowBase
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    private CancellationTokenSource delayedHideCancellation;
    private bool isVisible;
    private bool isForeground = true;

    public SearchBarWindowHost(WindowHostBase hookedWindow, IFileWindow fileWindow, string processName,
        HookFileAppPluginHost pluginHost, AppConfig config,
        HistoryRecorder history, ForegroundWindowMonitor foregroundMonitor, ITrackingEventHub trackingHub)
        : base(hookedWindow, fileWindow, processName, pluginHost, config, foregroundMonitor, trackingHub)
    {
        if (hookedWindow is ITextChangeNotifier notifier)
        {
            notifier.TitleChanged += file =>
            {
                history.Record(file, true, DateTime.Now, Path.GetFileName(processName));
            };
            notifier.PathChanged += file =>
            {
                history.Record(file, false, DateTime.Now, Path.GetFileName(processName));
            };
        }
    }

    public bool IsVisible
    {
        get => isVisible;
        set => isVisible = value;
    }

    public void CreateSearchWindow(SearchBarViewModel viewModel, ISearchBarWindowFactory windowFactory)
    {
        SearchBar = viewModel;

        SearchBar.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName == StringResources.GetString(50771))
            {
                bool doDelayReset = !viewModel.IsWindowActive &&
                                    Win32.GetForegroundWindow() == IntPtr.Zero;
                UpdateVisibility(doDelayReset);
            }
        };

        UpdatePlacement();

        windowFactory.CreateWindow(SearchBar);
        IsVisible = true;
        SearchBar.Show(false, false);

        base.Hook.DismissRequested += (sender, e) => { UpdatePlacement(); };
        base.Hook.ForegroundChanged += foreground =>
        {
            isForeground = foreground;
            UpdateVisibility();
        };
    }

    private void UpdateVisibility(bool doDelayReset = false, bool force = false)
    {
        Logger.Debug(string.Format(StringResources.GetString(53265),
            IsVisible, isForeground, SearchBar.IsWindowActive, doDelayReset, force));

        if (UiPerfLog.Enabled)
            UiPerfLog.Stamp(string.Format(StringResources.GetString(53312),
                IsVisible, isForeground, SearchBar.IsWindowActive, doDelayReset, force));

        // Cancel the previously delayed operation when we need to handle the change of visibility
        delayedHideCancellation?.Cancel();
        delayedHideCancellation = null;

        if (!SearchBar.IsWindowActive)
        {
            // Reset it before it's showed to let it load fast
            SearchBar.Reset(null);
        }

        // Show it if we expect because sometimes it can be non-actived. It's problematic. Make sure it's visible at first.
        var visible = isForeground || SearchBar.IsWindowActive;
        if (visible == IsVisible && !force)
            return; // Do nothing if it's already visible/invisible and the source is not extremal

        IsVisible = visible;

        if (IsVisible)
        {
            // The file manager is actived. Show the search bar.
            if (UiPerfLog.Enabled)
                UiPerfLog.Stamp(StringResources.GetString(53749));
            SearchBar.Show(false, false);
        }
        else
        {
            if (doDelayReset)
            {
                // The file manager became inactive, but maybe it's doing action (such as opening file).
                // So hide it when there isn't any action in about 150ms.
                delayedHideCancellation = new CancellationTokenSource();

                var token = delayedHideCancellation.Token;
                Task.Factory.StartNew(async () =>
                {
                    await Task.Delay(150, token);
                    UpdateVisibility(false, true);
                }, token, TaskCreationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
            }
            else
            {
                if (UiPerfLog.Enabled)
                    UiPerfLog.Stamp(StringResources.GetString(53735));
                SearchBar.Hide();
            }
        }
    }

    public override void PrepareSearchBar()
    {
        SearchBar?.Activate();
    }

    protected override void ResetActiveItem()
    {
        SearchBar?.Reset(null);
    }

    private void UpdatePlacement()
    {
        SearchBar.PlacementBounds = WindowUtils.GetWindowBounds(base.Hook.WindowHandle);
    }
}
