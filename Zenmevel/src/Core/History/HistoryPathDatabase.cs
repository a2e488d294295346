/*
 * Keeps a list of visited file and folder paths, loaded through the base class from the given
 * path, and answers recency and search queries over it while hiding entries that the path rules'
 * history cache excludes. One ReaderWriterLockSlim guards the list: reads run under the reader
 * lock and changes under the writer lock, and each change ends with Flush. AddPath either
 * refreshes an entry whose normalized path matches or appends a new one, then trims the list
 * through HistoryUtils to MaxCount. The searcher reads the cached FileName and folder fields
 * directly, so UpdateProperties must run whenever an item is created or loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmevel.Common;
using Zenmevel.Core.PathRules;
using Zenmevel.Core.Utils;

namespace Zenmevel.Core.History
{
    class HistoryPathDatabase : DatabaseBase<HistoryPathDBItem>, IHistoryPathDatabase, IDeadPathReporter, IDisposable
    {
        /// <summary>
        /// May be null, in which case rules are null on every query and IsExcluded hides nothing.
        /// </summary>
        readonly PathRuleService _pathRuleManager;

        List<HistoryPathDBItem> Pathes => Data;

        System.Threading.ReaderWriterLockSlim _operationLock
            = new System.Threading.ReaderWriterLockSlim();
        /// <summary>
        /// Default cap applied when AddPath trims the list.
        /// </summary>
        int _maxItem = 2000;

        public HistoryPathDatabase(string path, PathRuleService pathRuleManager = null) : base(path)
        {
            _pathRuleManager = pathRuleManager;

            // FileName and LowerCaseFolderWithBackslash are JsonIgnore, so items loaded from
            // storage have them unset until rebuilt here.
            foreach (var item in Pathes)
            {
                item.UpdateProperties();
            }
        }

        private bool IsExcluded(PathRuleMatcher pathRuleGroup, HistoryPathDBItem item)
        {
            return pathRuleGroup != null && pathRuleGroup.IsPathExcluded(item.Path, item.IsFolder);
        }

        /// <summary>
        /// Maximum number of Entries to be recorded.
        /// </summary>
        public int MaxCount
        {
            get => _maxItem;
            // Changing the cap does not trim at once; the new limit takes effect on the next
            // AddPath.
            set => _maxItem = value;
        }

        #region interface

        public void AddPath(string path, bool isFolder, DateTime date, string source = null)
        {
            _operationLock.EnterWriteLock();
            try
            {
                // Trailing backslashes are dropped so "C:\a\" and "C:\a" land on the same entry;
                // note that "C:\" becomes "C:".
                path = path.TrimEnd('\\');
                var normalizedPath = PathStringHelpers.NormalizePath(path);
                
                // Linear scan that normalizes every stored path on each add; a match updates only
                // AccessTime and, when one is given, Source, and keeps the stored IsFolder.
                foreach (var ori in Pathes) {
                    if (PathStringHelpers.NormalizePath(ori.Path) == normalizedPath) {
                        ori.AccessTime = date;
                        if (source != null) {
                            ori.Source = source;
                        }
                        Flush();
                        return;
                    }
                }
                
                // The stored path is the trimmed input, not the normalized form used for
                // comparison.
                var finalAdd = new HistoryPathDBItem
                {
                    Path = path, IsFolder = isFolder, AccessTime = date, Source = source
                };
            
                finalAdd.UpdateProperties();
            
                Pathes.Add(finalAdd);
            
                var sorted = HistoryUtils.OrganizeHistoryList<HistoryPathDBItem>(
                    Pathes, MaxCount, 0, h => h.AccessTime, h => h.Path);
                // A shorter result means the trim dropped entries.
                if (sorted.Count < Pathes.Count)
                {
                    //说明排序之后，有的Item被删掉了
                    //备份一个没删时的副本，防止出现异常可以挽回
                    HistoryUtils.TryCreatePretrimBackup(Path);
                
                    // Contents are replaced in place, so the list held by the base class keeps the
                    // same instance.
                    Pathes.Clear();
                    Pathes.AddRange(sorted);
                }
            
                Flush();
            }
            finally
            {
                _operationLock.ExitWriteLock();
            }
        }

        public List<PathDbSearchResult> SearchPathDb(PathDbSearchParam param)
        {
            _operationLock.EnterReadLock();
            try
            {
                // Rules are read once per call and handed to the searcher as a predicate, which
                // applies it per item inside its scoring loop.
                var rules = _pathRuleManager?.HistoryCache;
                return HistorySearcher.Search(
                    Pathes,
                    param,
                    item => IsExcluded(rules, item));
            }
            finally
            {
                _operationLock.ExitReadLock();
            }
        }

        public List<string> GetRecentNames(int maxItems)
        {
            _operationLock.EnterReadLock();
            try
            {
                var rules = _pathRuleManager?.HistoryCache;
                // Only folders, newest first, returned as full paths.
                return Pathes
                    .Where(h => h.IsFolder && !IsExcluded(rules, h))
                    .OrderByDescending(h => h.AccessTime)
                    .Take(maxItems)
                    .Select(h => h.Path)
                    .ToList();
            }
            finally
            {
                _operationLock.ExitReadLock();
            }
        }

        public List<string> GetRecentFilePaths(string itemUsedKeyword, int maxItems)
        {
            _operationLock.EnterReadLock();
            try
            {
                var rules = _pathRuleManager?.HistoryCache;
                // Files whose Source equals the keyword exactly; a null keyword selects entries
                // with no Source.
                return Pathes
                    .Where(h =>
                        !h.IsFolder &&
                        h.Source == itemUsedKeyword &&
                        !IsExcluded(rules, h))
                    .OrderByDescending(h => h.AccessTime)
                    .Take(maxItems)
                    .Select(h => h.Path)
                    .ToList();
            }
            finally
            {
                _operationLock.ExitReadLock();
            }
        }

        public List<string> GetPaths(string likePath, int limit)
        {
            // Visible takes a filtered snapshot under the read lock, so HistoryUtils works on a
            // copy without holding the lock.
            return HistoryUtils.GetPaths(Visible(), likePath, limit);
        }

        public List<HistoryPathDBItem> GetMostUsedFolders(int limit)
        {
            return HistoryUtils.GetMostUsedFolders(Visible(), limit);
        }

        List<HistoryPathDBItem> Visible()
        {
            _operationLock.EnterReadLock();
            try
            {
                var rules = _pathRuleManager?.HistoryCache;
                return Pathes.Where(h => !IsExcluded(rules, h)).ToList();
            }
            finally
            {
                _operationLock.ExitReadLock();
            }
        }

        public List<HistoryPathDBItem> GetAllPaths(int count)
        {
            // Only files with an empty or null Source.
            return Query(h => string.IsNullOrEmpty(h.Source), count);
        }

        public List<HistoryPathDBItem> GetDeletedItems(int count)
        {
            // Only files that carry a Source.
            return Query(h => !string.IsNullOrEmpty(h.Source), count);
        }

        public void Dispose()
        {
            _operationLock.Dispose();
        }

        /// <summary>
        /// Removes the first matching entry only and calls Flush only when something was removed.
        /// </summary>
        public void ReportDeadPath(string path)
        {
            _operationLock.EnterWriteLock();

            try
            {
                for (var i = 0; i < Pathes.Count; i++)
                {
                    if (PathStringHelpers.PathsEqual(Pathes[i].Path, path))
                    {
                        Pathes.RemoveAt(i);
                        Flush();
                        return;
                    }
                }
            }
            finally
            {
                _operationLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Files only, filtered by the predicate and path rules, newest first, limited to count.
        /// </summary>
        private List<HistoryPathDBItem> Query(Func<HistoryPathDBItem, bool> predFunc, int count)
        {
            _operationLock.EnterReadLock();
            try
            {
                var rules = _pathRuleManager?.HistoryCache;
                // Items are cloned so callers cannot change stored entries through the returned
                // list.
                return Pathes
                    .Where(h => !h.IsFolder && predFunc(h) && !IsExcluded(rules, h))
                    .OrderByDescending(h => h.AccessTime)
                    .Take(count)
                    .Select(Clone)
                    .ToList();
            }
            finally
            {
                _operationLock.ExitReadLock();
            }
        }

        private static HistoryPathDBItem Clone(HistoryPathDBItem item) {
            var result = new HistoryPathDBItem
            {
                Path = item.Path, IsFolder = item.IsFolder, AccessTime = item.AccessTime, Source = item.Source
            };
            // Clones need their cached FileName and folder fields rebuilt just like new entries.
            result.UpdateProperties();
            return result;
        }

        #endregion
    }
}
