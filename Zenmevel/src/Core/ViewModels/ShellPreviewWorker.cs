/*
 * Runs Windows shell preview handlers on a dedicated STA thread that has its own WPF Dispatcher.
 * Each result is reported back by setting the ShellPreviewItem's State on the caller's UI
 * dispatcher. Load, Unload and Resize record the request under syncRoot and then post DoLoad,
 * DoUnload or DoResize to that thread. Queued work checks two counters before acting:
 * pendingGeneration, which is copied from the item's Generation, and viewGeneration, which counts
 * abandoned threads. If a queued job finds either one changed, it does nothing. Each batch of
 * native calls is guarded by a one-shot timer. If the timer fires before it is disarmed,
 * WatchdogFired blacklists the path, abandons the handler and the thread, and may replay an
 * unfinished request on a fresh thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Zenmevel.Interop.PreviewHandler;
using static Zenmevel.Interop.Shell;
using NLog;
using static Zenmevel.Interop.PreviewHandler.PreviewHandlerNativeMethods;
using Thread = System.Threading.Thread;

namespace Zenmevel.Core.ViewModels
{
    public sealed class ShellPreviewWorker
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// GUID read from string resources, passed to SHCreateItemFromParsingName as the interface
        /// id requested for the new shell item.
        /// </summary>
        private static readonly Guid ShellItemInterfaceId = new Guid(StringResources.GetString(2465));

        /// <summary>
        /// With the private constructor, this is the only instance, so every caller shares one
        /// worker thread, one loaded handler and one failedPaths set.
        /// </summary>
        private static readonly ShellPreviewWorker DefaultInstance = new ShellPreviewWorker();

        public static ShellPreviewWorker Instance => DefaultInstance;

        /// <summary>
        /// One armed operation on the worker thread may run for 20000 ms (20 seconds) before
        /// WatchdogFired abandons it.
        /// </summary>
        private const int WatchdogTimeoutMilliseconds = 20000;

        /// <summary>
        /// Tested together with FileAttributes.Offline in IsReparsePoint. If any of these bits is
        /// set, DoLoad skips the file.
        /// </summary>
        private const FileAttributes FileAttributeRecallOnOpen = (FileAttributes)0x00040000;
        private const FileAttributes FileAttributeRecallOnDataAccess = (FileAttributes)0x00400000;

        /// <summary>
        /// Guards request, ownership and watchdog state shared by caller threads, the worker thread
        /// and timer callbacks. COM calls are made outside it.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Paths whose handler call timed out. Load fails them immediately from then on, and
        /// matching ignores case. Nothing shown here ever removes an entry.
        /// </summary>
        private readonly HashSet<string> failedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private Timer watchdogTimer;
        /// <summary>
        /// Raised on every arm, disarm and watchdog firing. A timer callback whose captured
        /// sequence no longer matches treats itself as cancelled.
        /// </summary>
        private long watchdogSequence;
        private ShellPreviewWorker.DispatcherHost host;
        /// <summary>
        /// Raised only by WatchdogFired when the worker thread is abandoned. Any work captured with
        /// an older value returns without touching the new thread's state.
        /// </summary>
        private long viewGeneration;
        private ShellPreviewItem pendingItem;
        /// <summary>
        /// The value -1 means no request is pending. Unload and Resize act only when their
        /// generation equals this value.
        /// </summary>
        private long pendingGeneration = -1;
        private Dispatcher pendingDispatcher;
        /// <summary>
        /// True once the current request has succeeded, failed, been unloaded or been cleared. The
        /// watchdog only replays requests where this is still false.
        /// </summary>
        private bool loadFinished;
        /// <summary>
        /// Kept so that WatchdogFired can replay the load with the same window. Resize refreshes
        /// the bounds.
        /// </summary>
        private IntPtr pendingHwnd;
        private RECT pendingBounds;
        /// <summary>
        /// Owned by the worker thread only after a fully successful DoLoad. loadedPath names the
        /// file shown, and it is the path blamed if an unload or resize hangs.
        /// </summary>
        private object handlerObject;
        private IPreviewHandler previewHandler;
        private IStream previewStream;
        private string loadedPath;

        private ShellPreviewWorker() { }

        /// <summary>
        /// Returns silently if item or uiDispatcher is null. Otherwise it either fails the item at
        /// once or records it as the pending request and queues DoLoad on the worker thread.
        /// </summary>
        public void Load(ShellPreviewItem item, IntPtr hostHwnd, RECT bounds, Dispatcher uiDispatcher)
        {
            if (item is null || uiDispatcher is null)
            {
                return;
            }

            long expectedGeneration;
            long expectedViewGeneration;
            Dispatcher dispatcher;

            lock (syncRoot)
            {
                // The handler is created with CLSCTX_LOCAL_SERVER only, so a registration without
                // out-of-process support can never load. Paths that timed out earlier are also
                // refused.
                if (item.Registration is null ||
                    !item.Registration.SupportsOutOfProcessActivation ||
                    failedPaths.Contains(item.Path))
                {
                    SetState(item, uiDispatcher, ShellPreviewState.Failed);
                    return;
                }

                // 取消上一个正在 Loading 的资源。
                if (pendingItem is not null && !ReferenceEquals(pendingItem, item))
                {
                    SetState(pendingItem, pendingDispatcher, ShellPreviewState.Failed);
                }

                pendingItem = item;
                pendingGeneration = item.Generation;
                pendingDispatcher = uiDispatcher;
                loadFinished = false;
                pendingHwnd = hostHwnd;
                pendingBounds = bounds;

                // Called under the lock so two concurrent Loads cannot start two threads.
                // viewGeneration is captured in the same lock, so it matches the thread returned
                // here.
                dispatcher = EnsureDispatcher();
                expectedViewGeneration = viewGeneration;

                // No thread could be obtained, so the request is cleared. Later Unload or Resize
                // calls with this generation are then ignored.
                if (dispatcher is null)
                {
                    loadFinished = true;
                    pendingItem = null;
                    pendingGeneration = -1;
                }

            }

            if (dispatcher is null)
            {
                SetState(item, uiDispatcher, ShellPreviewState.Failed);
                return;
            }

            expectedGeneration = item.Generation;
            // Background priority lets an Unload posted later at Send priority run before this
            // load starts.
            dispatcher.BeginInvoke(new Action(() => DoLoad(expectedViewGeneration, expectedGeneration, item, hostHwnd, bounds)), DispatcherPriority.Background);
        }

        /// <summary>
        /// Acts only for the current request. For example, Unload(5) arriving after a Load set
        /// pendingGeneration to 6 is ignored, so a stale view cannot tear down the newer preview.
        /// </summary>
        public void Unload(long generation)
        {
            Dispatcher dispatcher;
            long expectedViewGeneration;

            lock (syncRoot)
            {
                if (generation != pendingGeneration)
                {
                    return;
                }

                pendingItem = null;
                pendingGeneration = -1;
                loadFinished = true;

                dispatcher = host?.Dispatcher;
                expectedViewGeneration = viewGeneration;
            }

            // Without a live worker thread there is nothing to post to. A thread already shutting
            // down is skipped.
            if (dispatcher is not null && !dispatcher.HasShutdownStarted)
            {
                dispatcher.BeginInvoke(new Action(() => DoUnload(expectedViewGeneration)), DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// The new bounds are stored even if nothing is loaded yet, so a watchdog replay uses the
        /// latest size.
        /// </summary>
        public void Resize(long generation, RECT bounds)
        {
            Dispatcher dispatcher;
            long expectedViewGeneration;

            lock (syncRoot)
            {
                if (generation != pendingGeneration)
                {
                    return;
                }

                pendingBounds = bounds;

                dispatcher = host?.Dispatcher;
                expectedViewGeneration = viewGeneration;
            }

            if (dispatcher is not null && !dispatcher.HasShutdownStarted)
            {
                dispatcher.BeginInvoke(new Action(() => DoResize(expectedViewGeneration, bounds)), DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Steps on the worker thread: unload the previous preview, arm the watchdog, create the
        /// handler, initialize it, call SetWindow and DoPreview, then move ownership into the
        /// fields. Currency is rechecked after each slow step, because Unload or a newer Load can
        /// change pendingGeneration in the meantime.
        /// </summary>
        private void DoLoad(long expectedViewGeneration, long expectedGeneration, ShellPreviewItem item, IntPtr hostHwnd, RECT bounds)
        {
            if (!IsCurrent(expectedViewGeneration, expectedGeneration))
            {
                return;
            }

            // The worker holds only one preview at a time, so the old one is released first. A
            // hang here is blamed on the old loadedPath, not on this item.
            DoUnload(expectedViewGeneration);

            if (!IsCurrent(expectedViewGeneration, expectedGeneration))
            {
                return;
            }

            // This fails only when viewGeneration has moved on, meaning this thread has been
            // abandoned.
            if (!ArmWatchdog(expectedViewGeneration, item.Path))
            {
                return;
            }

            // These locals hold COM references until ownership moves into the fields. The finally
            // block releases whatever is still non-null.
            object instance = null;
            IPreviewHandler preview = null;
            IStream localStream = null;

            try
            {
                // 命中 OneDrive online-only 等占位文件时第三方 handler 大概率触发同步 I/O 卡住工作线程。
                if (IsReparsePoint(item.Path))
                {
                    Logger.Info("preview skipped: reparse point {0}", item.Path);
                    FailIfCurrent(expectedViewGeneration, expectedGeneration, item);
                    return;
                }

                // LOCAL_SERVER asks COM for an out-of-process server, and NO_CODE_DOWNLOAD forbids
                // fetching code to satisfy the request.
                CLSCTX context = CLSCTX.CLSCTX_LOCAL_SERVER
                                 | CLSCTX.CLSCTX_NO_CODE_DOWNLOAD;

                int hr = CoCreateInstance(item.Registration.Clsid, IntPtr.Zero, context, IID_IPreviewHandler, out instance);
                // Any result other than zero counts as failure here, including success codes above
                // zero.
                if (hr != 0 || instance is null)
                {
                    Logger.Warn("Preview handler {0} ({1}) failed to instantiate: 0x{2:X8}", item.Registration.Clsid, item.Registration.SourceDescription, hr);
                    FailIfCurrent(expectedViewGeneration, expectedGeneration, item);
                    return;
                }

                // 取消检查：创建后立刻确认，确保已 dispose 的 item 不会 SetWindow。
                if (!IsCurrent(expectedViewGeneration, expectedGeneration))
                {
                    return;
                }

                // The returned object is still checked, because a failed cast leaves preview null
                // rather than throwing.
                preview = instance as IPreviewHandler;
                if (preview is null)
                {
                    Logger.Warn("Preview handler {0} did not expose IPreviewHandler", item.Registration.Clsid);
                    FailIfCurrent(expectedViewGeneration, expectedGeneration, item);
                    return;
                }

                // localStream is passed by ref, so a stream opened during initialization is either
                // kept on success or released in finally on failure.
                if (!InitializeHandler(instance, item, ref localStream))
                {
                    FailIfCurrent(expectedViewGeneration, expectedGeneration, item);
                    return;
                }

                // 初始化（可能较慢）后再次确认仍然是当前请求。
                if (!IsCurrent(expectedViewGeneration, expectedGeneration))
                {
                    return;
                }

                hr = preview.SetWindow(hostHwnd, in bounds);
                // Only negative HRESULTs fail. Positive success codes are accepted.
                if (hr < 0)
                {
                    Logger.Warn("Preview handler {0} SetWindow failed: 0x{1:X8}", item.Registration.Clsid, hr);
                    FailIfCurrent(expectedViewGeneration, expectedGeneration, item);
                    return;
                }

                hr = preview.DoPreview();
                if (hr < 0)
                {
                    Logger.Warn("Preview handler {0} DoPreview failed: 0x{1:X8}", item.Registration.Clsid, hr);
                    FailIfCurrent(expectedViewGeneration, expectedGeneration, item);
                    return;
                }

                // 转移资源所有权，标记成功
                lock (syncRoot)
                {
                    if (expectedViewGeneration == viewGeneration && expectedGeneration == pendingGeneration)
                    {
                        handlerObject = instance;
                        previewHandler = preview;
                        previewStream = localStream;
                        loadedPath = item.Path;

                        // Nulling the locals stops the finally block from releasing objects that
                        // the fields now own.
                        instance = null;
                        preview = null;
                        localStream = null;
                        loadFinished = true;

                        SetState(item, pendingDispatcher, ShellPreviewState.Loaded);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Preview handler {0} threw while loading {1}", item.Registration.Clsid, item.Path);
                // An exception from any COM call fails the item, but only if it is still the
                // current request.
                FailIfCurrent(expectedViewGeneration, expectedGeneration, item);
            }
            finally
            {
                ReleaseComObject(ref preview);
                ReleaseComObject(ref instance);
                ReleaseComObject(ref localStream);

                // The timer is disarmed whether the load succeeded, failed or threw. The call is a
                // no-op if the watchdog already abandoned this thread.
                DisarmWatchdog(expectedViewGeneration);
            }
        }

        /// <summary>
        /// Returns true if Offline or either recall bit is set. For example, Archive|Offline gives
        /// true and Archive alone gives false. Any exception while reading attributes, such as a
        /// missing file, gives false.
        /// </summary>
        private static bool IsReparsePoint(string path)
        {
            try
            {
                FileAttributes attributes = File.GetAttributes(path);
                return (attributes & (FileAttributes.Offline | FileAttributeRecallOnOpen | FileAttributeRecallOnDataAccess)) != 0;
            }
            catch (Exception)
            {
                // 拿不到属性就保守放行——让 handler 自己尝试
                return false;
            }
        }

        /// <summary>
        /// Runs on the worker thread and releases the current preview. It returns early if nothing
        /// is loaded. The watchdog is armed with loadedPath, so a hanging Unload blacklists that
        /// file.
        /// </summary>
        private void DoUnload(long expectedViewGeneration)
        {
            string expectedPath;
            lock (syncRoot)
            {
                if (expectedViewGeneration != viewGeneration)
                {
                    return;
                }

                expectedPath = loadedPath;
            }

            if (previewHandler is null && handlerObject is null && previewStream is null)
            {
                return;
            }

            if (!ArmWatchdog(expectedViewGeneration, expectedPath))
            {
                return;
            }

            try
            {
                if (previewHandler is not null)
                {
                    try
                    {
                        // Calls the handler's own Unload before its references are dropped. A
                        // failure here is logged and teardown continues.
                        previewHandler.Unload();
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug(ex, "Preview handler unload failed");
                    }
                }

                // 看门狗若已触发，这些字段已属于新线程的预览，旧句柄由看门狗释放。
                object localHandler;
                IStream localStream;
                lock (syncRoot)
                {
                    if (expectedViewGeneration != viewGeneration)
                    {
                        return;
                    }

                    previewHandler = null;
                    localHandler = handlerObject;
                    localStream = previewStream;
                    handlerObject = null;
                    previewStream = null;
                    loadedPath = null;
                }

                // Released after leaving the lock, so other threads waiting on syncRoot are not
                // blocked during COM release.
                ReleaseComObject(ref localHandler);
                ReleaseComObject(ref localStream);
            }
            finally
            {
                DisarmWatchdog(expectedViewGeneration);
            }
        }

        /// <summary>
        /// Does nothing unless a handler is loaded. Exceptions from SetRect are logged at Debug and
        /// ignored, and the timer is always disarmed.
        /// </summary>
        private void DoResize(long expectedViewGeneration, RECT bounds)
        {
            string expectedPath;
            lock (syncRoot)
            {
                if (expectedViewGeneration != viewGeneration)
                {
                    return;
                }

                expectedPath = loadedPath;
            }

            if (previewHandler is null || !ArmWatchdog(expectedViewGeneration, expectedPath))
            {
                return;
            }

            try
            {
                previewHandler.SetRect(in bounds);
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "Preview handler resize failed");
            }
            finally
            {
                DisarmWatchdog(expectedViewGeneration);
            }
        }

        /// <summary>
        /// Tries the file path first, then a stream, then a shell item. The first interface whose
        /// Initialize succeeds wins, and each failure falls through to the next. If stream setup
        /// fails but item initialization then succeeds, outStream stays set and is kept as
        /// previewStream.
        /// </summary>
        private bool InitializeHandler(object handler, ShellPreviewItem item, ref IStream outStream)
        {
            if (handler is IInitializeWithFile withFile)
            {
                // Mode 0 is the same value as STGM_READ declared below.
                int hr = withFile.Initialize(item.Path, mode: 0);
                if (hr >= 0)
                {
                    return true;
                }

                Logger.Debug("Preview handler {0} IInitializeWithFile failed: 0x{1:X8}", item.Registration.Clsid, hr);
            }

            if (handler is IInitializeWithStream withStream)
            {
                const uint STGM_READ = 0x00000000;
                // Combined, these open the file read-only without denying other processes read or
                // write access.
                const uint STGM_SHARE_DENY_NONE = 0x00000040;

                int hr = SHCreateStreamOnFileEx(item.Path,
                    grfMode: STGM_READ | STGM_SHARE_DENY_NONE,
                    dwAttributes: 0,
                    fCreate: false,
                    pStatTemplate: IntPtr.Zero,
                    out outStream);

                if (hr >= 0 && outStream is not null)
                {
                    hr = withStream.Initialize(outStream, mode: 0);
                    if (hr >= 0)
                    {
                        return true;
                    }

                    Logger.Debug("Preview handler {0} IInitializeWithStream failed: 0x{1:X8}", item.Registration.Clsid, hr);
                }
                else
                {
                    Logger.Debug("SHCreateStreamOnFileEx failed: 0x{0:X8}", hr);
                }
            }

            if (handler is IInitializeWithItem withItem)
            {
                IShellItem shellItem = null;
                try
                {
                    int hr = SHCreateItemFromParsingName(item.Path, IntPtr.Zero, ShellItemInterfaceId, out shellItem);

                    if (hr >= 0 && shellItem is not null)
                    {
                        hr = withItem.Initialize(shellItem, 0);
                        if (hr >= 0)
                        {
                            return true;
                        }

                        Logger.Debug("Preview handler {0} IInitializeWithItem failed: 0x{1:X8}", item.Registration.Clsid, hr);
                    }
                    else
                    {
                        Logger.Debug("SHCreateItemFromParsingName failed: 0x{0:X8}", hr);
                    }
                }
                finally
                {
                    // The shell item is released whatever the outcome and is never stored in a
                    // field.
                    ReleaseComObject(ref shellItem);
                }
            }

            Logger.Warn("No supported initialization interface for {0} in preview handler {1}", item.Path, item.Registration.Clsid);
            return false;
        }

        /// <summary>
        /// Returns false only if this thread has been abandoned. Otherwise it replaces any running
        /// timer with a one-shot timer (period Infinite) carrying the generation, the new sequence
        /// and the path. For example, sequence 7 becomes token 8, and a later disarm moves it to 9,
        /// so a callback carrying 8 returns.
        /// </summary>
        private bool ArmWatchdog(long expectedViewGeneration, string path)
        {
            lock (syncRoot)
            {
                if (expectedViewGeneration != viewGeneration)
                {
                    return false;
                }

                watchdogSequence++;

                long token = watchdogSequence;
                PreviewTimerState info = new PreviewTimerState()
                {
                    Generation = expectedViewGeneration,
                    Sequence = token,
                    Path = path
                };

                // Disposing a Timer does not stop a callback that has already started, which is
                // why WatchdogFired also compares the sequence.
                watchdogTimer?.Dispose();
                watchdogTimer = new Timer(WatchdogFired, info, WatchdogTimeoutMilliseconds, Timeout.Infinite);
                return true;
            }
        }

        /// <summary>
        /// Raising the sequence cancels a callback that may already be running. The call is a no-op
        /// after the thread is abandoned, because WatchdogFired has already cleared the timer.
        /// </summary>
        private void DisarmWatchdog(long expectedViewGeneration)
        {
            lock (syncRoot)
            {
                if (expectedViewGeneration != viewGeneration)
                {
                    return;
                }

                watchdogSequence++;

                watchdogTimer?.Dispose();
                watchdogTimer = null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool timer thread while the worker thread may still be blocked inside a
        /// handler call. If the callback is still current, it takes ownership of the loaded
        /// objects, raises viewGeneration, and drops host so that EnsureDispatcher starts a new
        /// thread.
        /// </summary>
        private void WatchdogFired(object state)
        {
            PreviewTimerState info = (PreviewTimerState)state;
            ShellPreviewItem item = null;
            Dispatcher dispatcher = null;

            ShellPreviewItem nextItem = null;
            Dispatcher nextDispatcher = null;
            long nextGeneration = 0;

            long nextExpectedGeneration = -1;
            IntPtr nextHwnd = IntPtr.Zero;
            RECT nextBounds = new RECT();

            Dispatcher disposeDispatcher;

            IPreviewHandler localPreview;
            object localHandler;
            IStream localStream;

            lock (syncRoot)
            {
                if (info.Generation != viewGeneration || info.Sequence != watchdogSequence)
                {
                    return;
                }

                if (info.Path is not null)
                {
                    failedPaths.Add(info.Path);
                }

                disposeDispatcher = host?.Dispatcher;

                localPreview = previewHandler;
                localHandler = handlerObject;
                localStream = previewStream;
                previewHandler = null;
                handlerObject = null;
                previewStream = null;
                loadedPath = null;

                // From here on, every IsCurrent, ArmWatchdog, DoUnload and DoResize captured with
                // the old value returns without acting.
                viewGeneration++;

                host = null;

                watchdogSequence++;
                watchdogTimer?.Dispose();
                watchdogTimer = null;

                // Example: DoLoad for b.docx hangs while unloading a.pdf, so info.Path is a.pdf
                // and the pending item is b.docx. b.docx is then replayed on a new thread. If
                // b.docx itself had hung, isRequestedPath would be true and it fails instead.
                if (pendingItem is not null)
                {
                    bool isRequestedPath = info.Path is not null && string.Equals(pendingItem.Path, info.Path, StringComparison.OrdinalIgnoreCase);
                    if (!loadFinished && !isRequestedPath)
                    {
                        // host is null here, so this starts a new thread. It blocks while holding
                        // the lock until that thread's dispatcher exists.
                        nextDispatcher = EnsureDispatcher();
                        nextGeneration = viewGeneration;

                        if (nextDispatcher is not null)
                        {
                            nextItem = pendingItem;
                            nextExpectedGeneration = pendingGeneration;
                            nextHwnd = pendingHwnd;
                            nextBounds = pendingBounds;
                        }
                    }

                    // Also covers EnsureDispatcher returning null. The request is then failed and
                    // cleared.
                    if (nextItem is null)
                    {
                        item = pendingItem;
                        dispatcher = pendingDispatcher;
                        loadFinished = true;
                        pendingItem = null;
                        pendingGeneration = -1;
                    }
                }
            }

            Logger.Warn("Preview watchdog fired for {0} (next: {1}, old: {2})", info.Path ?? "<unknown>", nextItem is not null ? ("Loading " + nextItem.Path) : string.Empty, item is not null ? ("Fail " + item.Path) : string.Empty);

            // Cleanup is posted to the old thread at Send priority and runs only after its blocked
            // call returns. It then shuts down that dispatcher, which ends Dispatcher.Run and the
            // thread.
            if (disposeDispatcher is not null && !disposeDispatcher.HasShutdownStarted)
            {
                try
                {
                    disposeDispatcher.BeginInvoke(new Action(() =>
                    {
                        if (localPreview is not null)
                        {
                            try
                            {
                                localPreview.Unload();
                            }
                            catch (Exception unloadEx)
                            {
                                Logger.Debug(unloadEx, "Watchdog Unload raised");
                            }
                        }

                        ReleaseComObject(ref localHandler);
                        ReleaseComObject(ref localStream);

                        Dispatcher.CurrentDispatcher.InvokeShutdown();
                    }), DispatcherPriority.Send);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "Failed to post watchdog Unload to preview thread");
                }
            }

            if (item is not null)
            {
                SetState(item, dispatcher, ShellPreviewState.Failed);
            }

            if (nextItem is not null)
            {
                // The replay captures the new viewGeneration, so it is current on the new thread.
                nextDispatcher.BeginInvoke(new Action(() => DoLoad(nextGeneration, nextExpectedGeneration, nextItem, nextHwnd, nextBounds)), DispatcherPriority.Background);
            }
        }

        private bool IsCurrent(long expectedViewGeneration, long expectedGeneration)
        {
            lock (syncRoot)
            {
                return expectedViewGeneration == viewGeneration && expectedGeneration == pendingGeneration;
            }
        }

        /// <summary>
        /// Sets loadFinished so the watchdog won't replay the request, but leaves pendingGeneration
        /// as it is so a later Unload with this generation still takes effect.
        /// </summary>
        private void FailIfCurrent(long expectedViewGeneration, long expectedGeneration, ShellPreviewItem item)
        {
            Dispatcher dispatcher = null;
            lock (syncRoot)
            {
                if (expectedViewGeneration == viewGeneration && expectedGeneration == pendingGeneration)
                {
                    loadFinished = true;
                    dispatcher = pendingDispatcher;
                }
            }

            if (dispatcher is not null)
            {
                SetState(item, dispatcher, ShellPreviewState.Failed);
            }
        }

        /// <summary>
        /// Assigns State on the item's own UI dispatcher at DataBind priority. It is a no-op when
        /// the dispatcher is null or shutting down, and an InvalidOperationException from
        /// BeginInvoke is swallowed.
        /// </summary>
        private static void SetState(ShellPreviewItem item, Dispatcher dispatcher, ShellPreviewState state)
        {
            if (dispatcher is null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            {
                return;
            }

            try
            {
                dispatcher.BeginInvoke(new Action(() => item.State = state), DispatcherPriority.DataBind);
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Repeats ReleaseComObject until the count reaches zero, dropping every reference held by
        /// the runtime wrapper. Non-COM objects are not released. The ref is always set to null, so
        /// calling this twice is harmless.
        /// </summary>
        private static void ReleaseComObject<T>(ref T instance) where T : class
        {
            if (instance is null)
            {
                return;
            }

            try
            {
                if (Marshal.IsComObject(instance))
                {
                    while (Marshal.ReleaseComObject(instance) > 0) { }
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "ReleaseComObject failed");
            }
            finally
            {
                instance = null;
            }
        }

        /// <summary>
        /// Both callers hold syncRoot. A host whose dispatcher has started or finished shutdown is
        /// replaced.
        /// </summary>
        private Dispatcher EnsureDispatcher()
        {
            if (host is not null && host.Dispatcher is not null && !host.Dispatcher.HasShutdownStarted && !host.Dispatcher.HasShutdownFinished)
            {
                return host.Dispatcher;
            }

            host = DispatcherHost.CreateHost();
            return host?.Dispatcher;
        }

        /// <summary>
        /// Snapshot handed to the timer, so a firing callback can tell whether its arming is still
        /// current.
        /// </summary>
        private sealed class PreviewTimerState
        {
            public long Generation;
            public long Sequence;
            public string Path;
        }

        private sealed class DispatcherHost
        {
            public Dispatcher Dispatcher { get; private set; }

            /// <summary>
            /// Starts a background STA thread, which does not keep the process alive, and waits
            /// until it has captured its Dispatcher. The returned host therefore always has
            /// Dispatcher set.
            /// </summary>
            public static DispatcherHost CreateHost()
            {
                DispatcherHost host = new();
                var ready = new ManualResetEventSlim(initialState: false);

                var thread = new Thread(() =>
                {
                    host.Dispatcher = Dispatcher.CurrentDispatcher;
                    ready.Set();
                    Dispatcher.Run();
                })
                {
                    IsBackground = true,
                    Name = "Zenmevel preview"
                };

                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.Wait();

                return host;
            }
        }
    }
}
