/*
 * Drives the native indexing engine for the service: it creates and shuts down the engine,
 * registers NTFS volumes and custom folders, applies index changes and runs paged, sorted searches
 * with facet summaries. The engine lives in one field that Shutdown swaps to null atomically. Most
 * methods copy it to a local and treat null or ObjectDisposedException as a stopped engine,
 * returning empty, null or false. Starts and index changes are serialized by a one-slot semaphore,
 * and session-bound engine calls run one at a time on an exclusive scheduler. A device watcher
 * re-registers volumes on arrival and calls the engine on removal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Common;
using Zenmevel.Common.FolderIndex;
using Zenmevel.Common.StringMatcher;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Search;
using Zenmevel.Core.Services;
using Zenmevel.Core.StringMatcher;
using Microsoft.Win32.SafeHandles;
using NLog;

namespace Zenmevel.Core.FileSearch;

/// <summary>
/// Implements IEngineTestService; its Test methods only log a warning and hand back a faulted task.
/// </summary>
internal class FileSearchEngine : IEngineTestService
{
  /// <summary>
  /// Upper bound in milliseconds for each single wait call in WaitUntilIdle; that loop repeats the
  /// call, so the total wait is not bounded by this value.
  /// </summary>
  private const ulong IndexerQueryTimeoutMs = 5000;
  /// <summary>
  /// File name, under appSupportDir, of the index database that DeleteLegacySqliteIndexes removes
  /// when a start is asked to clear existing data.
  /// </summary>
  private const string LegacySqliteIndexDbFileName = "disk-index.lydb";
  /// <summary>
  /// Current engine instance, or null while stopped. Long-running methods compare this field
  /// against their captured copy to notice that a restart or shutdown replaced it.
  /// </summary>
  private uniffi.zenmevel_engine.ObjectBase engine;
  private readonly CreateRemoteFileDelegate createRemoteFile;
  private readonly FileSearchSettings settings;
  private readonly string appSupportDir;
  /// <summary>
  /// Supplies the current NTFS volume list; it is invoked anew on every lookup, so results follow
  /// drives being mounted or removed.
  /// </summary>
  private readonly Func<IList<ListNtfsVolumes.Volume>> listNtfsVolumes;
  /// <summary>
  /// Watcher created by StartDisksMonitor at the end of subscription; null while no monitor is
  /// running.
  /// </summary>
  private DeviceNotificationWatcher disksMonitor;

  /// <summary>
  /// Public entry point: uses the real volume enumerator and no preset engine, so an engine exists
  /// only after Initialize or StartAsync.
  /// </summary>
  public FileSearchEngine(
    FileSearchSettings settings,
    CreateRemoteFileDelegate createRemoteFileDelegate,
    string appSupportDir)
    : this(settings, createRemoteFileDelegate, appSupportDir, ListNtfsVolumes.ListVolumes, null)
  {
  }

  private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
  /// <summary>
  /// Its exclusive scheduler runs search, facet, paging, volume-arrival, removal and
  /// session-removal engine calls one at a time, so a session's cursor is never read and written by
  /// two calls at once.
  /// </summary>
  private readonly ConcurrentExclusiveSchedulerPair schedulerPair = new ConcurrentExclusiveSchedulerPair();
  /// <summary>
  /// Held for the whole of StartEngine and ApplyIndexChanges; StartEngine only tries to take it
  /// without waiting, while ApplyIndexChanges waits for it.
  /// </summary>
  private readonly SemaphoreSlim serviceOperationLock = new SemaphoreSlim(1, 1);
  /// <summary>
  /// Maps caller tokens to engine session ids and cursors; every read and write goes through
  /// sessionsLock.
  /// </summary>
  private readonly Dictionary<SearchSessionToken, SearchSession> sessions = new Dictionary<SearchSessionToken, SearchSession>();
  private readonly object sessionsLock = new object();

  /// <summary>
  /// Only stores its arguments; a non-null engine lets the instance serve calls without Initialize
  /// being run first.
  /// </summary>
  internal FileSearchEngine(
    FileSearchSettings settings,
    CreateRemoteFileDelegate createRemoteFileDelegate,
    string appSupportDir,
    Func<IList<ListNtfsVolumes.Volume>> listNtfsVolumes,
    uniffi.zenmevel_engine.ObjectBase engine = null)
  {
    createRemoteFile = createRemoteFileDelegate;
    this.appSupportDir = appSupportDir;
    this.settings = settings;
    this.listNtfsVolumes = listNtfsVolumes;
    this.engine = engine;
  }

  /// <summary>
  /// Order matters: Shutdown first releases the old monitor, sessions and engine, then legacy data
  /// is deleted and a fresh engine is created and subscribed. Unlike StartEngine, this path does
  /// not take serviceOperationLock and does not wait for indexing to go idle.
  /// </summary>
  public async Task Initialize(bool clearExisting = false)
  {
    logger.Debug(StringResources.GetString(58606));
    await Shutdown();
    DeleteLegacyEngineDataDirectory();
    if (clearExisting)
      DeleteLegacySqliteIndexes();
    engine = CreateEngine();

    await SubscribeFoldersAndVolumesAsync();
  }

  /// <summary>
  /// Each call builds a new engine from the device user id, the engine log path and appSupportDir;
  /// the previous engine must already be shut down.
  /// </summary>
  private uniffi.zenmevel_engine.ObjectBase CreateEngine()
  {
    var userId = DeviceIdHelper.GetUserId();
    var logPath = PathService.Get(PathType.EngineLogFile);
    return new uniffi.zenmevel_engine.ZenmevelEngine(userId, logPath, appSupportDir);
  }

  /// <summary>
  /// Registers every enabled NTFS volume and every configured custom folder with the captured
  /// engine, then starts the device monitor for the volumes that registered.
  /// </summary>
  private async Task SubscribeFoldersAndVolumesAsync()
  {
    // Captured once so the whole subscription talks to one engine even if the field changes; a
    // disposed engine surfaces as ObjectDisposedException below.
    var engine = this.engine;
    if (engine == null)
    {
      return;
    }

    var handles = new List<VolumeHandle>();
    try
    {
      foreach (var volume in IterateVolumes())
      {
        logger.Debug(StringResources.GetString(55503) + volume.Name + StringResources.GetString(57773));
        foreach (var root in volume.Roots)
        {
          logger.Debug(root);
        }

        // A volume is skipped when any of its roots appears in DisabledNtfsVolumes, compared
        // case-insensitively, so "d:\" in the settings disables a volume whose root is "D:\".
        if (settings.DisabledNtfsVolumes.Intersect(volume.Roots, StringComparer.OrdinalIgnoreCase).Any())
        {
          logger.Debug(StringResources.GetString(57690));
          continue;
        }

        // A registration error only skips this volume; no handle is opened for it, so the monitor
        // never watches a volume the engine rejected.
        try
        {
          var snapshot = engine.AddNtfsSourceWithOptions(BuildVolumeRequest(volume));
          UpdateSourceState(StringResources.GetString(57676), snapshot);
        }
        catch (uniffi.zenmevel_engine.EngineError e)
        {
          logger.Error(e, StringResources.GetString(58034) + volume.Name);
          continue;
        }

        // The handle may be invalid at this point; StartDisksMonitor disposes invalid ones instead
        // of registering them. Only the first root of the volume is watched.
        handles.Add(new VolumeHandle
        {
          Root = volume.Roots[0],
          Handle = new SafeFileHandle(OpenVolumeHandle(volume.Name, false), true),
          VolumeName = volume.Name
        });
      }

      // Custom folder failures are logged and skipped; custom folders get no monitor handle.
      foreach (var custom in settings.CustomFolderIndexes)
      {
        try
        {
          var snapshot = engine.AddFolderSourceWithOptions(BuildCustomIndexRequest(custom));
          UpdateSourceState(StringResources.GetString(58002), snapshot);
        }
        catch (uniffi.zenmevel_engine.EngineError e)
        {
          logger.Error(e, StringResources.GetString(58163) + custom.Path);
        }
      }
    }
    catch (ObjectDisposedException)
    {
      // The engine was disposed during subscription, so the handles opened so far are released and
      // no monitor is started.
      logger.Debug(StringResources.GetString(58134));
      foreach (var handle in handles)
      {
        handle.Handle?.Dispose();
      }
      return;
    }

    StartDisksMonitor(handles);
  }

  /// <summary>
  /// Only sources reported in the Error state are logged; every other state passes silently.
  /// </summary>
  private void UpdateSourceState(string sourceName, uniffi.zenmevel_engine.SourceSnapshot state)
  {
    if (state.State == uniffi.zenmevel_engine.SourceState.Error)
      logger.Error(StringResources.GetString(54102) + sourceName + StringResources.GetString(56485) + state.Name + StringResources.GetString(57071) + state.LastError);
  }

  /// <summary>
  /// Logs a warning and always completes faulted with NotSupportedException.
  /// </summary>
  public async Task TestUnsupportedOperation()
  {
    logger.Warn(StringResources.GetString(60501));
    await Task.FromException(new NotSupportedException(StringResources.GetString(60501)));
  }

  public async Task<string> GetIndexerDiagnostics(string directoryOrDriveLetter)
  {
    try
    {
      // Blank or whitespace input is passed to GetIndexerDiagnostics as null; the result is null when no
      // engine runs, on engine errors, or after disposal.
      return engine?.GetIndexerDiagnostics(string.IsNullOrWhiteSpace(directoryOrDriveLetter) ? null : directoryOrDriveLetter);
    }
    catch (uniffi.zenmevel_engine.EngineError ex)
    {
      logger.Error(ex, "Failed to get indexer diagnostics.");
      return null;
    }
    catch (ObjectDisposedException)
    {
      return null;
    }
  }

  /// <summary>
  /// Normalizes each path, drops empty results and case-only duplicates, then calls RemoveSource once
  /// per remaining path; e.g. "d:" and "D:" yield a single call. An engine error on one path is
  /// logged and the rest still run; disposal ends the loop.
  /// </summary>
  private void RescanPaths(IEnumerable<string> paths)
  {
    var engine = this.engine;
    if (engine == null)
    {
      return;
    }

    foreach (var path in paths.Select(NormalizeSearchPath).Where(p => !string.IsNullOrEmpty(p)).Distinct(StringComparer.OrdinalIgnoreCase))
    {
      try
      {
        engine.RemoveSource(path);
      }
      catch (uniffi.zenmevel_engine.EngineError e)
      {
        logger.Error(e, StringResources.GetString(57068) + path);
      }
      catch (ObjectDisposedException)
      {
        return;
      }
    }
  }

  /// <summary>
  /// Returns the engine's PollSource answer for the given index path; false when no engine runs, on
  /// engine error or after disposal.
  /// </summary>
  private bool TryRemoveSource(string indexPath)
  {
    var engine = this.engine;
    if (engine == null)
    {
      return false;
    }

    try
    {
      return engine.PollSource(indexPath);
    }
    catch (uniffi.zenmevel_engine.EngineError e)
    {
      logger.Error(e, StringResources.GetString(56885) + indexPath);
      return false;
    }
    catch (ObjectDisposedException)
    {
      return false;
    }
  }

  #region Driver Monitor
  /// <summary>
  /// Registers each valid volume handle with a new watcher, handing the handle over to it, and
  /// disposes invalid handles at once. Events are hooked only after the initial registrations.
  /// </summary>
  private void StartDisksMonitor(IEnumerable<VolumeHandle> handles)
  {
    disksMonitor = new DeviceNotificationWatcher();
    foreach (var handle in handles)
    {
      if (!handle.Handle.IsInvalid)
      {
        disksMonitor.RegisterDevice(handle.Root, handle.Handle);
      }
      else
      {
        logger.Debug(StringResources.GetString(56841) + handle.VolumeName + StringResources.GetString(56937) + handle.Root + StringResources.GetString(57279));
        handle.Handle?.Dispose();
      }
    }

    disksMonitor.VolumeArrived += OnVolumeArrived;
    disksMonitor.DeviceRemoving += OnDeviceRemoving;
    disksMonitor.RemovalCancelled += OnRemovalCancelled;
  }

  /// <summary>
  /// Handlers are detached before Dispose so no device event reaches this instance after teardown;
  /// a second call does nothing because the field is nulled.
  /// </summary>
  private void DisposeCurrentDisksMonitor()
  {
    if (disksMonitor != null)
    {
      disksMonitor.VolumeArrived -= OnVolumeArrived;
      disksMonitor.DeviceRemoving -= OnDeviceRemoving;
      disksMonitor.RemovalCancelled -= OnRemovalCancelled;
      disksMonitor.Dispose();
      disksMonitor = null;
    }
  }

  private void OnDeviceRemoving(string root)
  {
    // The first character of root is taken as the drive letter; a drive with no matching NTFS
    // volume only logs a warning.
    var volume = ListNtfsVolumes.GetVolumeInfoByDriveLetter(root[0]);
    if (volume == null)
    {
      logger.Warn(StringResources.GetString(42407) + root + StringResources.GetString(42482));
      return;
    }

    var volumeRoot = NormalizeIndexPath(volume.Name, IndexerType.Ntfs);
    var stopwatch = Stopwatch.StartNew();
    // Runs RemoveSource for the volume root on the exclusive scheduler and blocks with Wait, so this
    // handler returns only after the engine call finished, and its duration can be logged.
    Task.Factory.StartNew(
      () => RescanPaths(new[] { volumeRoot }),
      CancellationToken.None,
      TaskCreationOptions.None,
      schedulerPair.ExclusiveScheduler).Wait();
    logger.Info(string.Format(StringResources.GetString(42453), volumeRoot, root, stopwatch.ElapsedMilliseconds));
  }

  /// <summary>
  /// A cancelled removal is treated as a fresh arrival, so the volume is registered with the engine
  /// again and its handle re-added to the monitor.
  /// </summary>
  private void OnRemovalCancelled(string root)
  {
    OnVolumeArrived(root[0]);
  }

  private void OnVolumeArrived(char driveLetter)
  {
    // This is an event handler: the outer catch logs any exception so nothing escapes into the
    // watcher.
    try
    {
      var volume = ListNtfsVolumes.GetVolumeInfoByDriveLetter(driveLetter);
      var engine = this.engine;
      if (volume == null || engine == null)
      {
        logger.Debug(string.Format(StringResources.GetString(42327), driveLetter, volume != null, engine != null));
        return;
      }

      logger.Info(string.Format(StringResources.GetString(42647), driveLetter, volume.Name));
      // Registration runs on the exclusive scheduler and .Result blocks until it is done.
      // LabelFailure counts as success so the handle is still opened; other engine errors and
      // disposal yield false and stop here.
      if (!Task.Factory.StartNew(() =>
        {
          try
          {
            engine.AddNtfsSourceWithOptions(BuildVolumeRequest(volume));
            return true;
          }
          catch (uniffi.zenmevel_engine.EngineError.LabelFailure)
          {
            logger.Debug(StringResources.GetString(56520) + volume.Name);
            return true;
          }
          catch (uniffi.zenmevel_engine.EngineError e)
          {
            logger.Error(e, StringResources.GetString(56344) + volume.Name);
            return false;
          }
          catch (ObjectDisposedException)
          {
            return false;
          }
        }, CancellationToken.None, TaskCreationOptions.None, schedulerPair.ExclusiveScheduler).Result)
      {
        return;
      }

      // A handle is opened and handed to the monitor only after the engine accepted the volume; an
      // invalid handle is disposed instead.
      var handle = new SafeFileHandle(OpenVolumeHandle(volume.Name, false), true);
      if (handle.IsInvalid)
      {
        logger.Debug(StringResources.GetString(87955) + volume.Name + StringResources.GetString(88051) + volume.Roots[0] + StringResources.GetString(88048));
        handle.Dispose();
        return;
      }

      disksMonitor.RegisterDevice(volume.Roots[0], handle);
      logger.Info(string.Format(StringResources.GetString(88054), driveLetter, volume.Roots[0]));
    }
    catch (Exception ex)
    {
      logger.Error(ex, string.Format(StringResources.GetString(87875), driveLetter));
    }
  }
  #endregion

  public async Task Shutdown()
  {
    // Order: the monitor goes first so no device event re-registers a volume, then sessions are
    // released while this.engine still points at the live engine, which ReleaseAllSessions reads.
    // The atomic swap then lets only one concurrent caller tear the engine down; the others return
    // at the null check.
    DisposeCurrentDisksMonitor();
    ReleaseAllSessions();
    var engine = Interlocked.Exchange(ref this.engine, null);
    if (engine == null)
    {
      return;
    }

    // An engine error from SaveSources is logged and shutdown continues; a disposed engine means it
    // is already gone, so the remaining steps are skipped.
    try
    {
      engine.SaveSources();
    }
    catch (uniffi.zenmevel_engine.EngineError e)
    {
      logger.Error(e, StringResources.GetString(60691));
    }
    catch (ObjectDisposedException)
    {
      return;
    }

    try
    {
      engine.Shutdown();
      (engine as IDisposable)?.Dispose();
    }
    catch (ObjectDisposedException)
    {
    }
  }

  private async Task StartEngine(bool deleteExisting)
  {
    // A zero-timeout WaitAsync makes a concurrent start or restart return at once instead of
    // queuing behind the running one.
    if (!await serviceOperationLock.WaitAsync(0))
    {
      logger.Debug((deleteExisting ? StringResources.GetString(55840) : StringResources.GetString(56016)) + StringResources.GetString(55813));
      return;
    }

    // Within the lock the old engine is shut down, legacy data optionally deleted, a new engine
    // created and subscribed, and the lock is held until every source reports idle, so
    // ApplyIndexChanges waits behind the initial indexing.
    try
    {
      await Shutdown();
      if (deleteExisting)
        DeleteLegacySqliteIndexes();
      engine = CreateEngine();
      await SubscribeFoldersAndVolumesAsync();
      await WaitForIdle(null);
    }
    finally
    {
      serviceOperationLock.Release();
    }
  }

  /// <summary>
  /// Starts without deleting the legacy index; returns immediately if another start holds the lock.
  /// </summary>
  public virtual async Task StartAsync()
  {
    await StartEngine(false);
  }

  /// <summary>
  /// Same as StartAsync, but the legacy index file is deleted before the new engine is created.
  /// </summary>
  public async Task RestartEngine()
  {
    await StartEngine(true);
  }

  public async Task<bool> AddIndexedPath(string directoryOrDriveLetter)
  {
    var engine = this.engine;
    if (engine == null)
    {
      return false;
    }

    // Resolves the input into a normalized path and a source type; inputs that match no engine
    // record, custom folder or mounted volume are rejected with a warning.
    if (!TryResolveLookupPath(directoryOrDriveLetter, out var normalizedPath, out var type))
    {
      logger.Warn(StringResources.GetString(55471) + directoryOrDriveLetter);
      return false;
    }

    try
    {
      // NTFS sources go through RebuildNtfsSource, all others through RebuildFolderSource.
      if (type == IndexerType.Ntfs)
        engine.RebuildNtfsSource(normalizedPath);
      else
        engine.RebuildFolderSource(normalizedPath);

      // True only when the wait for this path settled and no restart swapped the engine in the
      // meantime.
      return await WaitForEngineIdle(engine, new[] { normalizedPath }) && this.engine == engine;
    }
    catch (uniffi.zenmevel_engine.EngineError e)
    {
      logger.Error(e, StringResources.GetString(55522) + normalizedPath);
      return false;
    }
    catch (ObjectDisposedException)
    {
      logger.Debug(StringResources.GetString(55703) + normalizedPath);
      return false;
    }
  }

  internal virtual async Task ApplyIndexChanges(
    IEnumerable<CustomFolderIndex> addedCustomFolders,
    IEnumerable<string> indexPaths,
    IEnumerable<string> removePaths,
    IEnumerable<string> excludePaths,
    IEnumerable<CustomFolderIndex> removedCustomFolders,
    bool rebuildEngine)
  {
    // Inputs are copied to lists before the lock is taken, so each sequence is enumerated once and
    // null arguments become empty lists.
    var addedCustomFolderList = addedCustomFolders?.ToList() ?? new List<CustomFolderIndex>();
    var indexPathList = indexPaths?.ToList() ?? new List<string>();
    var removePathList = removePaths?.ToList() ?? new List<string>();
    var excludePathList = excludePaths?.ToList() ?? new List<string>();
    var removedCustomFolderList = removedCustomFolders?.ToList() ?? new List<CustomFolderIndex>();

    // Waits without a timeout for StartEngine or another ApplyIndexChanges to finish; everything
    // through the final SaveSources runs under this lock.
    await serviceOperationLock.WaitAsync();
    var engineMissing = false;
    try
    {
      var engine = this.engine;
      if (engine == null)
      {
        engineMissing = true;
      }
      else
      {
        // All open sessions are dropped before any index change is made.
        ReleaseAllSessions();
        // indexPaths are normalized as folder paths and excludePaths as NTFS roots, and both go to
        // RescanPaths together.
        var pathsToIndex = indexPathList.Select(p => NormalizeIndexPath(p, IndexerType.Other))
          .Concat(excludePathList.Select(p => NormalizeIndexPath(p, IndexerType.Ntfs)))
          .ToList();
        // Settings and default excludes are built only when rebuildEngine is set; null here skips
        // the UpdatePriorityRules step below.
        var indexerSettings = rebuildEngine ? BuildEngineSettings() : null;
        var excludedPaths = rebuildEngine ? GetDefaultExcludes() : null;
        var customIndexes = removedCustomFolderList.Select(BuildCustomIndexRequest).ToList();
        var customIndexRequests = addedCustomFolderList.Select(c => (Path: c.Path, Request: BuildCustomIndexRequest(c))).ToList();
        var volumeRequests = new List<(string Path, uniffi.zenmevel_engine.AddNtfsVolumePayload Request)>();
        // Each removePaths entry must resolve to a mounted NTFS volume; unresolved entries are
        // only warned about. All requests are built on the caller thread before the engine work
        // starts.
        foreach (var path in removePathList)
        {
          if (!TryFindVolume(path, out var volume))
          {
            logger.Warn(StringResources.GetString(56942) + path);
          }
          else
          {
            volumeRequests.Add((path, BuildVolumeRequest(volume)));
          }
        }

        // Engine calls run on the thread pool in a fixed order: RemoveSource pass, UpdatePriorityRules,
        // removed custom folders, volumes, added custom folders. Each step logs its own errors and
        // moves on; disposal ends the batch but keeps the paths collected so far.
        var addedPaths = await Task.Run(() =>
        {
          var results = new List<string>();
          try
          {
            if (pathsToIndex.Count > 0)
            {
              RescanPaths(pathsToIndex);
            }

            if (indexerSettings != null)
            {
              try
              {
                engine.UpdatePriorityRules(indexerSettings, excludedPaths);
              }
              catch (uniffi.zenmevel_engine.EngineError e)
              {
                logger.Error(e, StringResources.GetString(56779));
              }
            }

            foreach (var spec in customIndexes)
            {
              try
              {
                UpdateSourceState(StringResources.GetString(56592), engine.UpdateFolderSourceOptions(spec));
              }
              catch (uniffi.zenmevel_engine.EngineError e)
              {
                logger.Error(e, StringResources.GetString(56689) + spec.Path);
              }
            }

            foreach (var (path, request) in volumeRequests)
            {
              try
              {
                UpdateSourceState(StringResources.GetString(56991), engine.AddNtfsSourceWithOptions(request));
                // Only paths whose engine call succeeded are collected, so the wait below covers
                // just those sources; LabelFailure is logged at debug level and the path left out.
                results.Add(NormalizeIndexPath(path, IndexerType.Ntfs));
              }
              catch (uniffi.zenmevel_engine.EngineError.LabelFailure)
              {
                logger.Debug(StringResources.GetString(56975) + path);
              }
              catch (uniffi.zenmevel_engine.EngineError e)
              {
                logger.Error(e, StringResources.GetString(55917) + path);
              }
            }

            foreach (var (path, request) in customIndexRequests)
            {
              try
              {
                UpdateSourceState(StringResources.GetString(55881), engine.AddFolderSourceWithOptions(request));
                results.Add(NormalizeIndexPath(path, IndexerType.Other));
              }
              catch (uniffi.zenmevel_engine.EngineError.LabelFailure)
              {
                logger.Debug(StringResources.GetString(58574) + path);
              }
              catch (uniffi.zenmevel_engine.EngineError e)
              {
                logger.Error(e, StringResources.GetString(58400) + path);
              }
            }
          }
          catch (ObjectDisposedException)
          {
            logger.Debug(StringResources.GetString(58491));
          }

          return results;
        });

        // The wait result is not checked; an empty list returns true at once, so SaveSources then
        // follows without any wait.
        await WaitForEngineIdle(engine, addedPaths);
        await Task.Run(() =>
        {
          try
          {
            engine.SaveSources();
          }
          catch (uniffi.zenmevel_engine.EngineError e)
          {
            logger.Error(e, "Failed to trigger engine compact.");
          }
          catch (ObjectDisposedException)
          {
            logger.Debug("Engine was disposed while triggering compact.");
          }
        });
      }
    }
    finally
    {
      serviceOperationLock.Release();
    }

    // StartAsync runs only after the lock is released, because its zero-timeout WaitAsync would
    // otherwise find the lock held and skip the start.
    if (engineMissing)
    {
      await StartAsync();
    }
  }

  public async Task RemoveCustomFolderIndex(string path)
  {
    // Only the first configured custom folder whose path matches, ignoring case, is acted on.
    // PollSource runs on the thread pool and a false answer is logged as a warning; no match at
    // all is logged as an error.
    foreach (var custom in settings.CustomFolderIndexes)
    {
      if (!string.Equals(custom.Path, path, StringComparison.OrdinalIgnoreCase))
      {
        continue;
      }

      var indexPath = NormalizeIndexPath(path, IndexerType.Other);
      if (!await Task.Run(() => TryRemoveSource(indexPath)))
      {
        logger.Warn(StringResources.GetString(57217) + indexPath);
      }
      return;
    }

    logger.Error(StringResources.GetString(57121) + path);
  }

  /// <summary>
  /// Like the other Test methods, logs a warning and returns a task faulted with
  /// NotSupportedException.
  /// </summary>
  public Task TestEngineError()
  {
    logger.Warn(StringResources.GetString(86218));
    return Task.FromException(new NotSupportedException(StringResources.GetString(86218)));
  }

  public Task TestEnginePanic()
  {
    logger.Warn(StringResources.GetString(86019));
    return Task.FromException(new NotSupportedException(StringResources.GetString(86019)));
  }

  public Task TestEngineServerError()
  {
    logger.Warn(StringResources.GetString(86515));
    return Task.FromException(new NotSupportedException(StringResources.GetString(86515)));
  }

  /// <summary>
  /// Get all indexers and their diagnostic information.
  /// </summary>
  public async Task<AllIndexerInfo> GetAllIndexerInfo()
  {
    // Null when stopped, on engine error or after disposal; otherwise one IndexerInfo per engine
    // record, built through ToIndexerInfo.
    var engine = this.engine;
    if (engine == null)
    {
      return null;
    }

    try
    {
      var records = engine.GetSourceInfos();
      return new AllIndexerInfo
      {
        Indexers = records.Select(ToIndexerInfo).ToList()
      };
    }
    catch (uniffi.zenmevel_engine.EngineError e)
    {
      logger.Error(e, "Failed to list indexers.");
      return null;
    }
    catch (ObjectDisposedException)
    {
      return null;
    }
  }

  /// <summary>
  /// Wait until all the indexer are settled.
  /// </summary>
  public Task<bool> WaitForIdle(IEnumerable<string> directoriesOrDrivesToWaitOnly = null)
  {
    // Reads the current engine field; a stopped service yields false.
    return WaitForEngineIdle(engine, directoriesOrDrivesToWaitOnly);
  }

  internal async Task<bool> WaitForEngineIdle(uniffi.zenmevel_engine.ObjectBase engine, IEnumerable<string> directoriesOrDrivesToWaitOnly)
  {
    // A null list waits for every source. Otherwise the list is normalized and stripped of blanks
    // and case-only duplicates, and a list left empty returns true at once. The blocking wait runs
    // on the thread pool, and errors are reported only after a successful wait.
    if (engine == null)
    {
      return false;
    }

    if (directoriesOrDrivesToWaitOnly == null)
    {
      var idle = await Task.Run(() => WaitUntilIdle(engine, null));
      if (idle)
      {
        ReportIndexerErrors(engine, null);
      }
      return idle;
    }

    var filteredPaths = directoriesOrDrivesToWaitOnly
      .Select(NormalizeSearchPath)
      .Where(p => !string.IsNullOrEmpty(p))
      .Distinct(StringComparer.OrdinalIgnoreCase)
      .ToList();
    if (filteredPaths.Count == 0)
    {
      return true;
    }

    var settled = await Task.Run(() => WaitUntilIdle(engine, filteredPaths));
    if (settled)
    {
      ReportIndexerErrors(engine, filteredPaths);
    }
    return settled;
  }

  private bool WaitUntilIdle(uniffi.zenmevel_engine.ObjectBase engine, List<string> paths)
  {
    try
    {
      // Each WaitForSources or WaitForSourceIds call blocks for at most IndexerQueryTimeoutMs. A false
      // answer repeats the call, and between calls a replaced engine ends the wait with false.
      // There is no overall limit: this returns only when idle, replaced or disposed.
      while (paths == null
        ? !engine.WaitForSources(IndexerQueryTimeoutMs)
        : !engine.WaitForSourceIds(paths, IndexerQueryTimeoutMs))
      {
        if (this.engine != engine)
        {
          return false;
        }
      }

      return this.engine == engine;
    }
    catch (ObjectDisposedException)
    {
      return false;
    }
  }

  public async Task<bool> WaitForSettled(TimeSpan timeout)
  {
    var engine = this.engine;
    if (engine == null)
    {
      return false;
    }

    // Polls GetAllIndexerInfo every 250 ms until all sources are settled or the deadline passes;
    // e.g. a 2 s timeout allows about eight polls plus their own run time. A swapped engine or a
    // null info result returns false early.
    var deadline = DateTime.UtcNow + timeout;
    while (DateTime.UtcNow < deadline)
    {
      if (this.engine != engine)
      {
        return false;
      }

      var info = await GetAllIndexerInfo();
      if (info == null)
      {
        return false;
      }

      if (info.IsAllIndexFinished)
      {
        return true;
      }

      await Task.Delay(TimeSpan.FromMilliseconds(250));
    }

    logger.Warn(StringResources.GetString(60767));
    return false;
  }

  private void ReportIndexerErrors(uniffi.zenmevel_engine.ObjectBase engine, IEnumerable<string> paths = null)
  {
    if (engine == null)
    {
      return;
    }

    // With paths, records are matched by Name against the normalized set, and a set left empty
    // after dropping blanks logs nothing. Without paths, every source in the Error state is
    // logged, with a placeholder when LastError is missing.
    HashSet<string> filter = null;
    if (paths != null)
    {
      filter = new HashSet<string>(
        paths.Select(NormalizeSearchPath).Where(p => !string.IsNullOrWhiteSpace(p)),
        StringComparer.OrdinalIgnoreCase);
      if (filter.Count == 0)
      {
        return;
      }
    }

    List<uniffi.zenmevel_engine.SourceSnapshot> records;
    try
    {
      records = engine.GetSourceInfos();
    }
    catch (uniffi.zenmevel_engine.EngineError e)
    {
      logger.Error(e, StringResources.GetString(86273));
      return;
    }
    catch (ObjectDisposedException)
    {
      return;
    }

    foreach (var record in records)
    {
      if (filter != null && !filter.Contains(record.Name))
      {
        continue;
      }

      if (record.State == uniffi.zenmevel_engine.SourceState.Error)
      {
        logger.Error(string.Format(StringResources.GetString(86637), record.Name, record.Kind, record.Root, record.LastError ?? StringResources.GetString(86939)));
      }
    }
  }

  public async Task<uint> GetIndexedItemCount()
  {
    var info = await GetAllIndexerInfo();
    // Zero when no engine runs or the listing failed.
    return info?.IndexedItemCount ?? 0;
  }

  #region GetSearchResults

  public async Task<List<PathDbSearchResult>> SearchPathDb(PathDbSearchParam searchParams, SearchSessionToken sessionToken)
  {
    var summary = await SearchByScore(searchParams, sessionToken);
    searchParams.CancellationToken.ThrowIfCancellationRequested();
    // count is TotalCount when MaxResults is negative, else the smaller of the two; e.g. total 40
    // with MaxResults 100 gives 40. A cancelled token throws after the search and before paging.
    var count = searchParams.MaxResults < 0 ? summary.TotalCount : Math.Min(summary.TotalCount, searchParams.MaxResults);
    if (count <= 0)
    {
      return new List<PathDbSearchResult>();
    }

    // onlyPriorFolders marks every returned hit as InPriorFolder; it does not filter the hits.
    return await GetSearchResults(sessionToken, 0, count, searchParams.OnlySearchInPriorFolders);
  }

  public Task<SearchResultsSummary> SearchByScore(PathDbSearchParam searchParams, SearchSessionToken sessionToken)
  {
    // Score sort is always descending; MapSortBy decides which score field the engine uses.
    return SearchSorted(searchParams, sessionToken, SortBy.Score, ListSortDirection.Descending);
  }

  public Task<SearchResultsSummary> SearchSorted(PathDbSearchParam searchParams, SearchSessionToken sessionToken, SortBy sortBy, ListSortDirection sortDirection)
  {
    // MatchesNothing returns an empty summary without creating a session. Otherwise the session is
    // fetched or created under the lock, and the engine work runs on the exclusive scheduler.
    if (searchParams.MatchesNothing)
    {
      return Task.FromResult(new SearchResultsSummary());
    }

    var session = AcquireSessionHandle(sessionToken, out var canRetry);
    return Task.Factory.StartNew(() =>
    {
      var engine = this.engine;
      if (engine == null)
      {
        ReleaseSessionHandle(sessionToken);
        return new SearchResultsSummary();
      }

      try
      {
        // canRetry holds the isNew flag from AcquireSessionHandle, so OpenSession is called only
        // for a freshly created session id.
        if (canRetry)
        {
          engine.OpenSession(session.SessionId);
        }

        searchParams.CancellationToken.ThrowIfCancellationRequested();
        // A fresh id per search lets the cancellation callback name exactly this request in
        // CancelRequest; the registration is removed as soon as Search returns.
        var searchId = Guid.NewGuid().ToString();
        using (searchParams.CancellationToken.Register(() =>
          {
            try
            {
              engine.CancelRequest(searchId);
            }
            catch (uniffi.zenmevel_engine.EngineError e)
            {
              logger.Debug(e, StringResources.GetString(61314) + searchId);
            }
            catch (ObjectDisposedException)
            {
            }
          }))
        {
          var record = engine.Search(session.SessionId, BuildSearchRequest(searchParams, searchId, sortBy, sortDirection));
          // The record's Cursor becomes the session cursor for later paging and facet calls.
          // HitCount, the hit count, is capped to int.MaxValue, e.g. 5,000,000,000 becomes
          // 2,147,483,647.
          session.Cursor = record.Cursor;
          return new SearchResultsSummary
          {
            SessionId = record.SessionId,
            TotalCount = (int)Math.Min(record.HitCount, (ulong)int.MaxValue)
          };
        }
      }
      catch (uniffi.zenmevel_engine.EngineError.EmptyFailure)
      {
        // EmptyFailure is rethrown, so the returned task faults; every other failure ends in an
        // empty summary. UnitFailure and disposal also drop the session, so later paging finds
        // none.
        canRetry = false;
        throw;
      }
      catch (uniffi.zenmevel_engine.EngineError.UnitFailure)
      {
        ReleaseSessionHandle(sessionToken);
        return new SearchResultsSummary();
      }
      catch (uniffi.zenmevel_engine.EngineError e)
      {
        logger.Error(e, StringResources.GetString(61017));
        return new SearchResultsSummary();
      }
      catch (OperationCanceledException)
      {
        // A cancellation seen before the engine call returns an empty summary and keeps the
        // session.
        return new SearchResultsSummary();
      }
      catch (ObjectDisposedException)
      {
        ReleaseSessionHandle(sessionToken);
        return new SearchResultsSummary();
      }
    }, CancellationToken.None, TaskCreationOptions.None, schedulerPair.ExclusiveScheduler);
  }

  public Task<SearchStatistics> GetFacetSummary(
    SearchSessionToken sessionToken,
    List<KeyValuePair<string, List<string>>> facetGroups,
    FacetSearchFilters filters,
    CancellationToken cancellationToken)
  {
    // An unknown token yields null without touching the engine.
    var session = GetSessionHandle(sessionToken);
    if (session == null)
    {
      return Task.FromResult<SearchStatistics>(null);
    }

    return Task.Factory.StartNew<SearchStatistics>(() =>
    {
      var engine = this.engine;
      if (engine == null)
      {
        return null;
      }

      // Null facetGroups and null value lists are sent as empty lists.
      var engineFacetGroups = (facetGroups ?? new List<KeyValuePair<string, List<string>>>())
        .Select(group => new uniffi.zenmevel_engine.FacetGroup(group.Key, group.Value ?? new List<string>()))
        .ToList();

      // Captures the facet groups and converted filters so the retry below can rebuild the request
      // with a new cursor.
      uniffi.zenmevel_engine.FacetSummaryRequest BuildFacetRequest(ulong cursor, string requestId)
      {
        return new uniffi.zenmevel_engine.FacetSummaryRequest(cursor, requestId, engineFacetGroups, ConvertFacetFilters(filters), false);
      }

      try
      {
        if (cancellationToken.IsCancellationRequested)
        {
          return null;
        }

        var requestId = Guid.NewGuid().ToString();
        using (cancellationToken.Register(() =>
          {
            try
            {
              engine.CancelRequest(requestId);
            }
            catch (uniffi.zenmevel_engine.EngineError e)
            {
              logger.Debug(e, StringResources.GetString(64920) + requestId);
            }
            catch (ObjectDisposedException)
            {
            }
          }))
        {
          uniffi.zenmevel_engine.FacetSummary entry;
          try
          {
            // NumberFailure carries a replacement cursor in Value; it is stored on the session and
            // the call retried once, and a second failure goes to the outer handlers.
            entry = engine.GetFacetSummary(session.SessionId, BuildFacetRequest(session.Cursor, requestId));
          }
          catch (uniffi.zenmevel_engine.EngineError.NumberFailure e)
          {
            session.Cursor = e.Value;
            entry = engine.GetFacetSummary(session.SessionId, BuildFacetRequest(session.Cursor, requestId));
          }

          // Until IsReady is set no statistics are returned. Then the extension and folder count
          // pairs become dictionaries, keyed by Key with Count as the count.
          if (!entry.IsReady)
          {
            return null;
          }

          return new SearchStatistics
          {
            TotalSize = entry.IndexedSize,
            FileCount = entry.fileCount,
            ExtensionCounts = entry.ExtensionCounts.ToDictionary(pair => pair.Key, pair => pair.Count),
            FolderCounts = entry.FolderCounts.ToDictionary(pair => pair.Key, pair => pair.Count)
          };
        }
      }
      catch (uniffi.zenmevel_engine.EngineError.UnitFailure)
      {
        // UnitFailure and disposal drop the session; other engine errors are logged and the
        // session is kept.
        ReleaseSessionHandle(sessionToken);
        return null;
      }
      catch (uniffi.zenmevel_engine.EngineError e)
      {
        logger.Error(e, StringResources.GetString(64657));
        return null;
      }
      catch (ObjectDisposedException)
      {
        ReleaseSessionHandle(sessionToken);
        return null;
      }
    }, CancellationToken.None, TaskCreationOptions.None, schedulerPair.ExclusiveScheduler);
  }

  /// <returns>
  /// If the engine session is closed, it will return an empty list,
  /// because it must be a failure scenario from the client side.
  /// </returns>
  public Task<List<PathDbSearchResult>> GetSearchResults(SearchSessionToken sessionToken, int offset, int limit, bool onlyPriorFolders = false)
  {
    // An unknown token yields an empty list without touching the engine.
    var session = GetSessionHandle(sessionToken);
    if (session == null)
    {
      return Task.FromResult(new List<PathDbSearchResult>());
    }

    return Task.Factory.StartNew(() =>
    {
      var engine = this.engine;
      if (engine == null)
      {
        return new List<PathDbSearchResult>();
      }

      uniffi.zenmevel_engine.PageRequest BuildPaging(ulong cursor)
      {
        // Negative offset or limit is sent as 0; e.g. offset -5 with limit 20 is sent as 0 and 20.
        return new uniffi.zenmevel_engine.PageRequest(cursor, (ulong)Math.Max(offset, 0), (ulong)Math.Max(limit, 0));
      }

      try
      {
        uniffi.zenmevel_engine.SearchResultsPage page;
        try
        {
          // Same cursor recovery as GetFacetSummary: a NumberFailure supplies a new cursor and the
          // call is retried once.
          page = engine.GetSearchResults(session.SessionId, BuildPaging(session.Cursor));
        }
        catch (uniffi.zenmevel_engine.EngineError.NumberFailure e)
        {
          session.Cursor = e.Value;
          page = engine.GetSearchResults(session.SessionId, BuildPaging(session.Cursor));
        }

        // The page's Cursor is kept for the next page or facet call.
        session.Cursor = page.Cursor;
        return page.Hits.Select(hit => ToSearchResult(hit, onlyPriorFolders)).ToList();
      }
      catch (uniffi.zenmevel_engine.EngineError.UnitFailure)
      {
        ReleaseSessionHandle(sessionToken);
        return new List<PathDbSearchResult>();
      }
      catch (uniffi.zenmevel_engine.EngineError e)
      {
        logger.Error(e, StringResources.GetString(56641) + session.SessionId);
        return new List<PathDbSearchResult>();
      }
      catch (ObjectDisposedException)
      {
        ReleaseSessionHandle(sessionToken);
        return new List<PathDbSearchResult>();
      }
    }, CancellationToken.None, TaskCreationOptions.None, schedulerPair.ExclusiveScheduler);
  }

  /// <summary>
  /// Builds the scoring weights sent with every volume, folder and settings request. The last list
  /// passed to the engine is always empty.
  /// </summary>
  internal uniffi.zenmevel_engine.ScoringWeights BuildEngineSettings()
  {
    var ignored = new List<uniffi.zenmevel_engine.PriorityRank>();
    var knownFolders = new List<uniffi.zenmevel_engine.PriorityNote>();
    var knownExtensionDebuffs = new List<uniffi.zenmevel_engine.PriorityEntry>();

    if (settings.LowPriorityForSystemAndHiddenFiles)
    {
      // When enabled, the System and Hidden attribute bits each get their own Low entry.
      ignored.Add(new uniffi.zenmevel_engine.PriorityRank(uniffi.zenmevel_engine.Priority.Low, (uint)FileAttributes.System));
      ignored.Add(new uniffi.zenmevel_engine.PriorityRank(uniffi.zenmevel_engine.Priority.Low, (uint)FileAttributes.Hidden));
    }

    foreach (var fp in settings.FolderPriorities)
      knownFolders.Add(new uniffi.zenmevel_engine.PriorityNote(RustPriority(fp.Priority), Environment.ExpandEnvironmentVariables(fp.Folder)));

    foreach (var rp in settings.FileNamePriorities)
      knownExtensionDebuffs.Add(new uniffi.zenmevel_engine.PriorityEntry(RustPriority(rp.Priority), rp.Regex, rp.ApplyToFolders, rp.ApplyToFiles));

    return new uniffi.zenmevel_engine.ScoringWeights(
      knownFolders,
      ignored,
      knownExtensionDebuffs,
      new List<uniffi.zenmevel_engine.PriorityLabel>());
  }

  internal static List<string> GetDefaultExcludes()
  {
    // Read anew from ShellHelper on every call.
    return ShellHelper.GetFileExtensions().ToList();
  }

  /// <summary>
  /// Builds a volume payload from a drive root alone, with all three handle slots null.
  /// </summary>
  internal uniffi.zenmevel_engine.AddNtfsVolumePayload BuildPathRequest(string driveRoot)
  {
    return new uniffi.zenmevel_engine.AddNtfsVolumePayload(
      DriveRootToAbsolutePath(driveRoot),
      BuildEngineSettings(),
      GetDefaultExcludes(),
      null,
      null,
      null);
  }

  internal uniffi.zenmevel_engine.AddNtfsVolumePayload BuildVolumeRequest(ListNtfsVolumes.Volume volume)
  {
    // The three handles are probed first; missing ones are warned about, but the payload is still
    // built with null in their slots, using the first root as the path.
    var probe = ProbeVolume(volume.Name);
    var missingHandles = probe.GetMissingHandleNames().ToList();
    if (missingHandles.Count > 0)
    {
      logger.Warn(StringResources.GetString(86992) + volume.Name + StringResources.GetString(86900) + string.Join(StringResources.GetString(86889), volume.Roots) + StringResources.GetString(86894) + string.Join(StringResources.GetString(86889), missingHandles) + StringResources.GetString(130207));
    }

    return new uniffi.zenmevel_engine.AddNtfsVolumePayload(
      DriveRootToAbsolutePath(volume.Roots[0]),
      BuildEngineSettings(),
      GetDefaultExcludes(),
      probe.NtfsVolumeHandle,
      probe.RootDirectoryHandle,
      probe.JournalHandle);
  }

  internal uniffi.zenmevel_engine.CustomFolderSpec BuildCustomIndexRequest(CustomFolderIndex custom)
  {
    uniffi.zenmevel_engine.CustomIndexUpdateType updateType;
    var onlyUpdateWhenIdle = false;

    // Idle is sent as Never with onlyUpdateWhenIdle set; any unlisted update type or interval unit
    // throws ArgumentOutOfRangeException.
    switch (custom.UpdateType)
    {
      case CustomIndexUpdateType.Never:
        updateType = uniffi.zenmevel_engine.CustomIndexUpdateType.Never;
        break;
      case CustomIndexUpdateType.Interval:
        updateType = uniffi.zenmevel_engine.CustomIndexUpdateType.Interval;
        break;
      case CustomIndexUpdateType.Daily:
        updateType = uniffi.zenmevel_engine.CustomIndexUpdateType.Daily;
        break;
      case CustomIndexUpdateType.Weekly:
        updateType = uniffi.zenmevel_engine.CustomIndexUpdateType.Weekly;
        break;
      case CustomIndexUpdateType.Idle:
        updateType = uniffi.zenmevel_engine.CustomIndexUpdateType.Never;
        onlyUpdateWhenIdle = true;
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }

    uint updateIntervalSeconds;

    switch (custom.UpdateIntervalType)
    {
      case CustomIndexUpdateIntervalType.Minute:
        // e.g. 15 minutes gives 900 seconds and 2 hours gives 7200.
        updateIntervalSeconds = (uint)(custom.UpdateInterval * 60);
        break;
      case CustomIndexUpdateIntervalType.Hour:
        updateIntervalSeconds = (uint)(custom.UpdateInterval * 3600);
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }

    // Time of day defaults to 19:00, sent as 68400 seconds; the day shift maps Sunday (0) to 6,
    // Monday (1) to 0 and Saturday (6) to 5.
    var folder = DiskPathToAbsolutePath(custom.Path);
    return new uniffi.zenmevel_engine.CustomFolderSpec(
      folder,
      BuildEngineSettings(),
      GetDefaultExcludes(),
      updateType,
      updateIntervalSeconds,
      (uint)(custom.UpdateTimeOfDay ?? TimeSpan.FromHours(19)).TotalSeconds,
      (uint)((int)custom.UpdateDayOfWeek + 6) % 7u, // Our day is Sunday, but Rust's is Monday
      onlyUpdateWhenIdle);
  }

  internal uniffi.zenmevel_engine.SearchQuery BuildSearchRequest(PathDbSearchParam param, string searchId, SortBy sortBy, ListSortDirection direction)
  {
    var priorFolders = new List<string>();
    // Only DriveRoot gives just that drive root. PriorFolders are normalized and, when DriveRoot
    // is set, kept only if they start with it, with the drive root used alone if none remain. With
    // neither, the list stays empty.
    if (param.PriorFolders != null || param.DriveRoot != null)
    {
      var driveRoot = NormalizeDriveRoot(param.DriveRoot);
      if (param.PriorFolders == null && driveRoot != null)
      {
        priorFolders.Add(driveRoot);
      }
      else if (param.PriorFolders != null)
      {
        foreach (var path in param.PriorFolders)
        {
          var absolutePath = DiskPathToAbsolutePath(path);
          if (driveRoot == null || absolutePath.StartsWith(driveRoot, StringComparison.OrdinalIgnoreCase))
            priorFolders.Add(absolutePath);
        }

        if (driveRoot != null && priorFolders.Count == 0)
          priorFolders.Add(driveRoot);
      }
    }
    var folderLeafMatchers = new List<uniffi.zenmevel_engine.AttributeFilter>();
    if (param.FolderPartMatchers != null)
    {
      foreach (var matcherGroup in param.FolderPartMatchers)
      {
        // Each group becomes one AttributeFilter; PinyinStringMatcher entries are sent as Fuzzy
        // and all others as Keyword.
        var rustMatchers = matcherGroup.Select(m => new uniffi.zenmevel_engine.QueryMatcher(m.Query, RustStringMatcherType(m))).ToList();
        folderLeafMatchers.Add(new uniffi.zenmevel_engine.AttributeFilter(rustMatchers));
      }
    }

    var fileExts = ParseExtensions(param.FileExtensions);
    var excludeExts = ParseExtensions(param.ExcludeExtensions);

    var tokens = BuildQueryTokens(param);
    var matcherType = RustStringMatcherType(param.StringMatcher);

    // A negative MaxResults is sent as null, so no limit is passed.
    var maxResults = param.MaxResults >= 0 ? (ulong?)param.MaxResults : (ulong?)null;
    var priorFoldersK = priorFolders;
    var folderMatchersK = folderLeafMatchers;
    var searchFolders = param.SearchFolders;
    var searchFiles = param.SearchFiles;
    // A missing range or range end is sent as null.
    var timeMin = UnixSecondsFromDateTimeOffset(param.DateModifiedRange?.Item1);
    var timeMax = UnixSecondsFromDateTimeOffset(param.DateModifiedRange?.Item2);
    return new uniffi.zenmevel_engine.SearchQuery(
      requestId: searchId,
      queryTokens: tokens,
      matcherType: matcherType,
      maxResults: maxResults,
      priorFolders: priorFoldersK,
      folderMatchers: folderMatchersK,
      includeFiles: searchFiles,
      includeFolders: searchFolders,
      minSize: param.SizeMin,
      maxSize: param.SizeMax,
      fileExtensions: fileExts,
      excludeExtensions: excludeExts,
      modifiedAfter: timeMin,
      modifiedBefore: timeMax,
      onlyMatchBaseName: param.OnlyMatchBaseName,
      sortBy: MapSortBy(sortBy, param.UseMatchScore),
      sortDescending: direction == ListSortDirection.Descending,
      fullPathSearch: false,
      facetFilter: ConvertFacetFilters(param.FacetFilters));
  }

  private static uniffi.zenmevel_engine.FacetFilter ConvertFacetFilters(FacetSearchFilters filters)
  {
    // Null or no-op filters are sent as null; null extension lists become empty lists.
    if (filters == null || filters.IsNoop)
    {
      return null;
    }

    return new uniffi.zenmevel_engine.FacetFilter(
      includeFiles: filters.IncludeFiles,
      includeFolders: filters.IncludeFolders,
      extensions: filters.Extensions ?? new List<string>(),
      otherFilesExcluding: filters.OtherFilesExcluding ?? new List<string>(),
      timeFilter: ConvertTimeBucket(filters.TimeBucket));
  }

  private static uniffi.zenmevel_engine.TimeBucket? ConvertTimeBucket(FacetTimeBucket? bucket)
  {
    // Null and unlisted buckets both map to null.
    if (bucket == null)
    {
      return null;
    }

    switch (bucket.Value)
    {
      case FacetTimeBucket.Last24Hours:
        return uniffi.zenmevel_engine.TimeBucket.Last24Hours;
      case FacetTimeBucket.LastWeek:
        return uniffi.zenmevel_engine.TimeBucket.LastWeek;
      case FacetTimeBucket.LastMonth:
        return uniffi.zenmevel_engine.TimeBucket.LastMonth;
      case FacetTimeBucket.LastYear:
        return uniffi.zenmevel_engine.TimeBucket.LastYear;
      case FacetTimeBucket.Older:
        return uniffi.zenmevel_engine.TimeBucket.Older;
      default:
        return null;
    }
  }

  private static ulong? UnixSecondsFromDateTimeOffset(DateTimeOffset? value)
  {
    if (value == null)
    {
      return null;
    }

    // A time before 1970 gives a negative count and is clamped to 0.
    var seconds = value.Value.ToUnixTimeSeconds();
    return seconds < 0 ? 0UL : (ulong)seconds;
  }

  /// <summary>
  /// Splits on ';', trims and drops empty parts; e.g. " txt; .md;;pdf " gives txt, .md and pdf.
  /// Dots are kept as written.
  /// </summary>
  private static List<string> ParseExtensions(string raw)
  {
    var result = new List<string>();
    if (string.IsNullOrWhiteSpace(raw))
      return result;
    foreach (var part in raw.Split(';'))
    {
      var trimmed = part.Trim();
      if (string.IsNullOrEmpty(trimmed))
        continue;
      result.Add(trimmed);
    }
    return result;
  }

  internal static List<uniffi.zenmevel_engine.PathFilter> BuildQueryTokens(PathDbSearchParam param)
  {
    var result = new List<uniffi.zenmevel_engine.PathFilter>();
    // Explicit QueryTokens take precedence. Otherwise the matcher's Query becomes a single
    // non-negated keyword, and with neither the list is empty. Tokens of any kind other than
    // Filter are sent as Keyword.
    if (param.QueryTokens != null && param.QueryTokens.Count > 0)
    {
      foreach (var token in param.QueryTokens)
      {
        result.Add(new uniffi.zenmevel_engine.PathFilter(
            token.Text,
            token.Kind == SearchQueryTokenKind.Filter ? uniffi.zenmevel_engine.QueryTokenKind.Filter : uniffi.zenmevel_engine.QueryTokenKind.Keyword,
            token.Negated));
      }
      return result;
    }

    if (!string.IsNullOrEmpty(param.StringMatcher?.Query))
      result.Add(new uniffi.zenmevel_engine.PathFilter(param.StringMatcher.Query, uniffi.zenmevel_engine.QueryTokenKind.Keyword, false));

    return result;
  }

  private static uniffi.zenmevel_engine.SortBy MapSortBy(SortBy sortBy, bool useMatchScore)
  {
    // Score sorts by MatchScore alone when filename-match-only mode is on, CombinedScore otherwise.
    if (sortBy == SortBy.Score)
    {
      return useMatchScore
          ? uniffi.zenmevel_engine.SortBy.MatchScore
          : uniffi.zenmevel_engine.SortBy.CombinedScore;
    }
    // All other sort keys map through ToEngineSort.
    return ToEngineSort(sortBy);
  }

  internal PathDbSearchResult ToSearchResult(uniffi.zenmevel_engine.SearchHit r, bool inPriorFolder)
  {
    // DateModified comes from Unix milliseconds in DateModifiedMs; .DateTime keeps the UTC clock value
    // with Unspecified kind. Other fields map to the members of the same name.
    return new PathDbSearchResult
    {
      Path = r.Path,
      IsFolder = r.IsFolder,
      FileName = r.FileName,
      Size = r.Size,
      DateModified = DateTimeOffset.FromUnixTimeMilliseconds((long)r.DateModifiedMs).DateTime,
      MatchScore = r.MatchScore,
      CombinedScore = r.CombinedScore,
      InPriorFolder = inPriorFolder,
      IndexerType = ToIndexerType(r.Kind),
      IsDeleted = r.IsDeleted,
    };
  }

  #endregion GetSearchResults

  #region Diagnostics API
  internal IndexerInfo ToIndexerInfo(uniffi.zenmevel_engine.SourceSnapshot d)
  {
    var coreType = ToIndexerType(d.Kind);
    // NTFS roots are shown as the volume name when a mounted volume matches, otherwise unchanged;
    // other roots go through disk path cleanup.
    var path = coreType == IndexerType.Ntfs
        ? ToVolumeName(d.Root)
        : DiskPathToAbsolutePath(d.Root);
    return new IndexerInfo(d, coreType, path);
  }

  internal string NormalizeIndexPath(string directoryOrDriveLetter, IndexerType coreType)
  {
    // Ntfs resolves through known volumes to a drive root, Other only reformats the path text, and
    // any other type throws.
    switch (coreType)
    {
      case IndexerType.Ntfs:
        return DriveRootToAbsolutePath(directoryOrDriveLetter);
      case IndexerType.Other:
        return DiskPathToAbsolutePath(directoryOrDriveLetter);
      default:
        throw new ArgumentOutOfRangeException(nameof(coreType), coreType, null);
    }
  }
  #endregion

  #region Internal Utility
  internal static bool TryParseVolumePrefix(string sourceName, out string driveRoot)
  {
    // On a match the text after the prefix is returned as the drive root; the prefix comparison is
    // case-sensitive.
    if (!string.IsNullOrEmpty(sourceName) && sourceName.StartsWith(StringResources.GetString(130557), StringComparison.Ordinal))
    {
      driveRoot = sourceName.Substring(StringResources.GetString(130557).Length);
      return true;
    }

    driveRoot = null;
    return false;
  }

  internal static bool TryParseDrivePrefix(string sourceName, out string driveLetter)
  {
    if (!string.IsNullOrEmpty(sourceName) && sourceName.StartsWith(StringResources.GetString(130511), StringComparison.Ordinal))
    {
      driveLetter = sourceName.Substring(StringResources.GetString(130511).Length);
      // A remainder of two characters ending in ':' gets a suffix appended before it is returned.
      if (driveLetter.Length == 2 && driveLetter[1] == ':')
      {
        driveLetter = string.Concat(driveLetter, StringResources.GetString(130341));
      }

      return true;
    }

    driveLetter = null;
    return false;
  }

  internal static uniffi.zenmevel_engine.SortBy ToEngineSort(SortBy sortBy)
  {
    // Score maps to CombinedScore here; MapSortBy picks MatchScore instead when asked.
    switch (sortBy)
    {
      case SortBy.NoSort:
        return uniffi.zenmevel_engine.SortBy.Unsorted;
      case SortBy.Score:
        return uniffi.zenmevel_engine.SortBy.CombinedScore;
      case SortBy.FileName:
        return uniffi.zenmevel_engine.SortBy.FileName;
      case SortBy.DateModified:
        return uniffi.zenmevel_engine.SortBy.LastWriteTime;
      case SortBy.Size:
        return uniffi.zenmevel_engine.SortBy.Size;
      case SortBy.Path:
        return uniffi.zenmevel_engine.SortBy.Path;
      default:
        throw new ArgumentOutOfRangeException(nameof(sortBy), sortBy, null);
    }
  }

  /// <summary>
  /// Helper method that convert any UserInput absolute path to a standard path format.
  /// </summary>
  internal string NormalizeSearchPath(string directoryOrDriveLetter)
  {
    // Tried in order: volume prefix, drive prefix, a mounted NTFS volume by name or root, then
    // plain path cleanup. Blank input is returned unchanged.
    if (string.IsNullOrWhiteSpace(directoryOrDriveLetter))
    {
      return directoryOrDriveLetter;
    }

    if (TryParseVolumePrefix(directoryOrDriveLetter, out var legacyDriveRoot))
    {
      return DriveRootToAbsolutePath(legacyDriveRoot);
    }

    if (TryParseDrivePrefix(directoryOrDriveLetter, out var legacyPath))
    {
      return DiskPathToAbsolutePath(legacyPath);
    }

    if (TryFindVolume(directoryOrDriveLetter, out var volume))
    {
      return DriveRootToAbsolutePath(volume.Roots[0]);
    }

    return DiskPathToAbsolutePath(directoryOrDriveLetter);
  }
  #endregion

  /// <summary>
  /// Returns the existing session with isNew false, or creates one with a new GUID id and hooks the
  /// token's SessionDisposed event. That handler removes the entry and, if it was still present and
  /// an engine runs, queues ReleaseSession on the exclusive scheduler; a session already dropped
  /// elsewhere causes no engine call.
  /// </summary>
  private SearchSession AcquireSessionHandle(SearchSessionToken token, out bool isNew)
  {
    lock (sessionsLock)
    {
      if (sessions.TryGetValue(token, out var session))
      {
        isNew = false;
        return session;
      }

      session = new SearchSession(Guid.NewGuid().ToString());
      token.SessionDisposed += () =>
      {
        var archivedSession = ReleaseSessionHandle(token);
        var currentEngine = engine;
        if (archivedSession == null || currentEngine == null)
        {
          return;
        }

        Task.Factory.StartNew(
          () =>
          {
            try
            {
              currentEngine.ReleaseSession(archivedSession.SessionId);
            }
            catch (uniffi.zenmevel_engine.EngineError e)
            {
              logger.Error(e, StringResources.GetString(57032) + archivedSession.SessionId);
            }
            catch (ObjectDisposedException)
            {
            }
          },
          CancellationToken.None,
          TaskCreationOptions.None,
          schedulerPair.ExclusiveScheduler);
      };
      sessions[token] = session;
      isNew = true;
      return session;
    }
  }

  private SearchSession GetSessionHandle(SearchSessionToken token)
  {
    lock (sessionsLock)
    {
      // Lookup only; never creates a session.
      return sessions.TryGetValue(token, out var session) ? session : null;
    }
  }

  /// <summary>
  /// Removal happens under the lock, so only one caller gets a given session back; later callers
  /// get null.
  /// </summary>
  private SearchSession ReleaseSessionHandle(SearchSessionToken token)
  {
    lock (sessionsLock)
    {
      if (sessions.TryGetValue(token, out var archived))
      {
        sessions.Remove(token);
        return archived;
      }

      return null;
    }
  }

  /// <summary>
  /// Empties the map under the lock, then calls ReleaseSession outside it so no engine call runs while
  /// sessionsLock is held. It reads this.engine, so it must run before the engine is swapped out;
  /// disposal stops the loop.
  /// </summary>
  private void ReleaseAllSessions()
  {
    List<SearchSession> archivedList;
    lock (sessionsLock)
    {
      archivedList = sessions.Values.ToList();
      sessions.Clear();
    }

    var currentEngine = this.engine;
    if (currentEngine == null)
    {
      return;
    }

    foreach (var session in archivedList)
    {
      try
      {
        currentEngine.ReleaseSession(session.SessionId);
      }
      catch (uniffi.zenmevel_engine.EngineError ex)
      {
        logger.Error(ex, "Failed to archive session for " + session.SessionId);
      }
      catch (ObjectDisposedException)
      {
        return;
      }
    }
  }

  private VolumeProbeResult ProbeVolume(string volumeName)
  {
    // Opens three handles through the createRemoteFile delegate for the current process: the
    // volume, the volume as a directory, and, for JournalHandle, the volume name plus a suffix.
    // Each result becomes null when the open failed.
    var processId = Process.GetCurrentProcess().Id;
    var result = new VolumeProbeResult
    {
      NtfsVolumeHandle = ToHandleValue(OpenVolumeHandle(processId, volumeName, false)),
      RootDirectoryHandle = ToHandleValue(OpenVolumeHandle(processId, volumeName, true)),
      JournalHandle = ToHandleValue(createRemoteFile(processId, volumeName + StringResources.GetString(130676), 128u, 0u))
    };
    logger.Debug(StringResources.GetString(129944) + volumeName
      + StringResources.GetString(130043) + (result.NtfsVolumeHandle.HasValue ? StringResources.GetString(130025) : StringResources.GetString(130033))
      + StringResources.GetString(130030) + (result.RootDirectoryHandle.HasValue ? StringResources.GetString(130025) : StringResources.GetString(130033))
      + StringResources.GetString(130021) + (result.JournalHandle.HasValue ? StringResources.GetString(130025) : StringResources.GetString(130033)));
    return result;
  }

  private static ulong? ToHandleValue(IntPtr handle)
  {
    // Zero and INVALID_HANDLE_VALUE both count as failure and become null; other values pass
    // through as their 64-bit numeric value.
    if (handle == IntPtr.Zero || handle == Zenmevel.Interop.Win32.INVALID_HANDLE_VALUE)
    {
      return null;
    }

    return (ulong)handle.ToInt64();
  }

  private IntPtr OpenVolumeHandle(int processId, string path, bool directory)
  {
    // Trailing backslashes are removed from the path before the call; the directory flag only
    // changes the last argument.
    return createRemoteFile(processId, path.TrimEnd('\\'), 0xC0000000u, directory ? 0x40000000u : 0u);
  }

  private IntPtr OpenVolumeHandle(string path, bool directory)
  {
    return OpenVolumeHandle(Process.GetCurrentProcess().Id, path, directory);
  }

  private string GetLegacySqliteIndexDbPath()
  {
    return Path.Combine(appSupportDir, LegacySqliteIndexDbFileName);
  }

  /// <summary>
  /// Deletes the legacy database under appSupportDir if present; File.Delete errors are not caught
  /// here and reach the caller.
  /// </summary>
  private void DeleteLegacySqliteIndexes()
  {
    var legacyPath = GetLegacySqliteIndexDbPath();
    if (File.Exists(legacyPath))
      File.Delete(legacyPath);
  }

  /// <summary>
  /// Targets a sibling of appSupportDir with a fixed name and skips it when that equals
  /// appSupportDir, so the live data directory is never deleted. Any failure is logged at debug
  /// level and ignored.
  /// </summary>
  private void DeleteLegacyEngineDataDirectory()
  {
    try
    {
      var supportParentDir = Path.GetDirectoryName(appSupportDir);
      if (string.IsNullOrEmpty(supportParentDir))
        return;

      var legacyEngineDir = Path.Combine(supportParentDir, StringResources.GetString(129843));
      if (string.Equals(legacyEngineDir, appSupportDir, StringComparison.OrdinalIgnoreCase))
        return;

      if (Directory.Exists(legacyEngineDir))
      {
        logger.Info("Removing legacy engine data directory: " + legacyEngineDir);
        Directory.Delete(legacyEngineDir, true);
      }
    }
    catch (Exception e)
    {
      logger.Debug(e, "Failed to remove legacy engine data directory.");
    }
  }

  private uniffi.zenmevel_engine.Priority RustPriority(DiskSearchPriority priority)
  {
    // Maps one-to-one; unknown values throw.
    switch (priority)
    {
      case DiskSearchPriority.Ignored:
        return uniffi.zenmevel_engine.Priority.Ignored;
      case DiskSearchPriority.Low:
        return uniffi.zenmevel_engine.Priority.Low;
      case DiskSearchPriority.Normal:
        return uniffi.zenmevel_engine.Priority.Normal;
      case DiskSearchPriority.High:
        return uniffi.zenmevel_engine.Priority.High;
      default:
        throw new ArgumentOutOfRangeException(nameof(priority), priority, null);
    }
  }

  private IndexerType ToIndexerType(uniffi.zenmevel_engine.SourceKind kind)
  {
    // Folder sources become Other and NTFS sources Ntfs; any other kind throws
    // ArgumentOutOfRangeException.
    switch (kind)
    {
      case uniffi.zenmevel_engine.SourceKind.Folder:
        return IndexerType.Other;
      case uniffi.zenmevel_engine.SourceKind.Ntfs:
        return IndexerType.Ntfs;
      default:
        throw new ArgumentOutOfRangeException(nameof(kind), kind, null);
    }
  }

  private uniffi.zenmevel_engine.StringMatcherType RustStringMatcherType(IStringMatcher matcher) => matcher is PinyinStringMatcher
    ? uniffi.zenmevel_engine.StringMatcherType.Fuzzy
    : uniffi.zenmevel_engine.StringMatcherType.Keyword;

  private bool TryResolveLookupPath(
    string directoryOrDriveLetter,
    out string path,
    out IndexerType coreType)
  {
    // Resolution order: legacy volume prefix, legacy drive prefix, an engine record with the same
    // name, a configured custom folder, then a mounted NTFS volume. On failure path is null and
    // coreType Ntfs. Engine errors during the record lookup are logged and resolution continues.
    if (TryParseVolumePrefix(directoryOrDriveLetter, out var legacyDriveRoot))
    {
      path = DriveRootToAbsolutePath(legacyDriveRoot);
      coreType = IndexerType.Ntfs;
      return !string.IsNullOrEmpty(path);
    }

    if (TryParseDrivePrefix(directoryOrDriveLetter, out var legacyPath))
    {
      path = DiskPathToAbsolutePath(legacyPath);
      coreType = IndexerType.Other;
      return !string.IsNullOrEmpty(path);
    }

    path = NormalizeSearchPath(directoryOrDriveLetter);
    var targetName = path;
    var currentEngine = engine;
    if (currentEngine != null)
    {
      try
      {
        var matchingIndexer = currentEngine.GetSourceInfos().FirstOrDefault(indexer =>
          string.Equals(indexer.Name, targetName, StringComparison.OrdinalIgnoreCase));
        if (matchingIndexer != null)
        {
          coreType = ToIndexerType(matchingIndexer.Kind);
          return true;
        }
      }
      catch (uniffi.zenmevel_engine.EngineError ex)
      {
        logger.Error(ex, StringResources.GetString(99529) + directoryOrDriveLetter);
      }
      catch (ObjectDisposedException)
      {
      }
    }

    if (settings.CustomFolderIndexes.Any(index =>
      string.Equals(DiskPathToAbsolutePath(index.Path), targetName, StringComparison.OrdinalIgnoreCase)))
    {
      coreType = IndexerType.Other;
      return true;
    }

    if (TryFindVolume(path, out _))
    {
      coreType = IndexerType.Ntfs;
      return true;
    }

    coreType = IndexerType.Ntfs;
    path = null;
    return false;
  }

  private string ToVolumeName(string root)
  {
    // Returns root unchanged when no mounted volume matches.
    if (!TryFindVolume(root, out var volume))
    {
      return root;
    }

    return volume.Name;
  }

  /// <summary>
  /// Given an absolute path or a volume name, see if it belongs to an NTFS disk.
  /// </summary>
  private bool TryFindVolume(string absolutePath, out ListNtfsVolumes.Volume volume)
  {
    // Only two- and three-character drive forms are normalized, so "d:/" matches a root "D:\"
    // while "D:\Docs" matches only a volume whose Name equals it.
    var driveToTest = NormalizeDriveRoot(absolutePath);

    volume = IterateVolumes().FirstOrDefault(d =>
      string.Equals(d.Name, absolutePath, StringComparison.OrdinalIgnoreCase)
      || d.Roots.Any(root => string.Equals(NormalizeDriveRoot(root), driveToTest, StringComparison.OrdinalIgnoreCase)));
    return volume != null;
  }

  /// <summary>
  /// A null delegate yields no volumes.
  /// </summary>
  private IEnumerable<ListNtfsVolumes.Volume> IterateVolumes() => listNtfsVolumes?.Invoke() ?? Array.Empty<ListNtfsVolumes.Volume>();

  private static string DiskPathToAbsolutePath(string directoryOrDriveLetter)
  {
    if (string.IsNullOrWhiteSpace(directoryOrDriveLetter))
    {
      return directoryOrDriveLetter;
    }

    // Trims and turns '/' into '\'. "c:" gets a suffix without a case change, "c:\" becomes an
    // uppercase letter plus a suffix, and anything else loses trailing backslashes, e.g.
    // "C:/Users/Me/" becomes "C:\Users\Me".
    directoryOrDriveLetter = directoryOrDriveLetter.Trim().Replace('/', '\\');

    if (directoryOrDriveLetter.Length == 2 && directoryOrDriveLetter[1] == ':')
    {
      return directoryOrDriveLetter + StringResources.GetString(99427);
    }

    if (directoryOrDriveLetter.Length == 3 && directoryOrDriveLetter[1] == ':' && directoryOrDriveLetter[2] == '\\')
    {
      return string.Concat(char.ToUpperInvariant(directoryOrDriveLetter[0]).ToString(), StringResources.GetString(99775));
    }

    return directoryOrDriveLetter.TrimEnd('\\');
  }

  private string DriveRootToAbsolutePath(string absoluteRootPath)
  {
    if (string.IsNullOrWhiteSpace(absoluteRootPath))
    {
      return absoluteRootPath;
    }

    // A known volume name or root maps to that volume's first root; anything else is normalized as
    // text only.
    if (TryFindVolume(absoluteRootPath, out var volume))
    {
      return NormalizeDriveRoot(volume.Roots[0]);
    }

    return NormalizeDriveRoot(absoluteRootPath);
  }

  private static string NormalizeDriveRoot(string s)
  {
    if (string.IsNullOrWhiteSpace(s))
    {
      return s;
    }

    // Both "d:" and "d:\" give the same uppercase result; other strings are only trimmed and have
    // their slashes converted.
    s = s.Trim().Replace('/', '\\');

    if (s.Length == 2 && s[1] == ':')
    {
      return string.Concat(char.ToUpperInvariant(s[0]).ToString(), StringResources.GetString(99772));
    }

    if (s.Length == 3 && s[1] == ':' && s[2] == '\\')
    {
      return string.Concat(char.ToUpperInvariant(s[0]).ToString(), StringResources.GetString(99772));
    }

    return s;
  }

  /// <summary>
  /// Cursor is written by search, facet and paging calls, all of which run on the exclusive
  /// scheduler.
  /// </summary>
  private sealed class SearchSession
  {
    public SearchSession(string sessionId)
    {
      SessionId = sessionId;
    }

    public string SessionId { get; }

    public ulong Cursor { get; set; }
  }

  /// <summary>
  /// Pairs a monitored root with its opened handle; VolumeName is used only in log messages.
  /// </summary>
  public class VolumeHandle
  {
    public string Root { get; set; }

    public SafeFileHandle Handle { get; set; }

    public string VolumeName { get; set; }
  }

  /// <summary>
  /// Each slot stays null when the matching open failed.
  /// </summary>
  private sealed class VolumeProbeResult
  {
    public ulong? NtfsVolumeHandle { get; set; }

    public ulong? RootDirectoryHandle { get; set; }

    public ulong? JournalHandle { get; set; }

    /// <summary>
    /// Yields a name for each missing handle in a fixed order: volume, root directory, journal.
    /// </summary>
    public IEnumerable<string> GetMissingHandleNames()
    {
      if (!NtfsVolumeHandle.HasValue)
        yield return StringResources.GetString(54083);
      if (!RootDirectoryHandle.HasValue)
        yield return StringResources.GetString(56499);
      if (!JournalHandle.HasValue)
        yield return StringResources.GetString(56474);
    }
  }
}
