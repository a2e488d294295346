using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Zenmevel.Common;
using Zenmevel.Core.History.Ledger;
using Zenmevel.Core.History.Migration;
using Zenmevel.Core.PathRules;
using Zenmevel.Core.Utils;

namespace Zenmevel.Core.History
{
    /// <summary>
    /// The history kept in the ledger. Initialize folds the legacy JSON files into it once, then
    /// reads every entry back into memory; each later entry updates that view as it is written.
    /// Serves the search history (items opened, keywords typed) and the path history.
    /// </summary>
    sealed class HistoryManager : IHistoryAccessStore, IRecentNameLoader, IHistoryPathDatabase, IDeadPathReporter
    {
        public const int MaxPaths = 2000;

        readonly string _historyFolder;
        readonly string _searchHistoryPath;
        readonly string _pathHistoryPath;
        readonly PathRuleService _pathRules;
        readonly object _lock = new object();
        readonly Dictionary<string, HistoryPathDBItem> _paths = new Dictionary<string, HistoryPathDBItem>(StringComparer.Ordinal);
        readonly Dictionary<string, DateTime> _opened = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        readonly List<(string Query, DateTime Time)> _queries = new List<(string, DateTime)>();

        public HistoryManager(string historyFolder, string searchHistoryPath, string pathHistoryPath, PathRuleService pathRules)
        {
            _historyFolder = historyFolder;
            _searchHistoryPath = searchHistoryPath;
            _pathHistoryPath = pathHistoryPath;
            _pathRules = pathRules;
        }

        public HistoryLedger Ledger { get; private set; }

        public void Initialize()
        {
            new HistoryMigrator(_historyFolder, _searchHistoryPath, _pathHistoryPath).Migrate(DateTime.Now);
            Ledger = new HistoryLedger(Path.Combine(_historyFolder, LedgerFileNames.FolderName));
            lock (_lock)
            {
                foreach (var entry in Ledger.ReadAll())
                    Apply(entry);
            }
            Ledger.Appended += entry =>
            {
                lock (_lock)
                    Apply(entry);
            };
        }

        void Apply(LedgerEntry entry)
        {
            var item = entry.Item;
            if (entry.Kind == LedgerOperations.DeadMark)
            {
                if (item?.Id != null)
                    _paths.Remove(PathStringHelpers.NormalizePath(item.Id));
                return;
            }

            var time = entry.LocalTime;
            if (!string.IsNullOrEmpty(entry.Query))
                _queries.Add((entry.Query, time));
            if (string.IsNullOrEmpty(item?.Id))
                return;

            if (!_opened.TryGetValue(item.Id, out var opened) || opened < time)
                _opened[item.Id] = time;

            if (!IsPathType(item.Type, out var isFolder))
                return;

            var key = PathStringHelpers.NormalizePath(item.Id);
            if (_paths.TryGetValue(key, out var known))
            {
                if (known.AccessTime > time)
                    return;
                _paths.Remove(key);
            }

            var path = new HistoryPathDBItem
            {
                Path = item.Id.TrimEnd('\\'), IsFolder = isFolder, AccessTime = time, Source = GetSource(entry.Surface)
            };
            path.UpdateProperties();
            _paths[key] = path;

            if (_paths.Count > MaxPaths)
                _paths.Remove(_paths.OrderBy(p => p.Value.AccessTime).First().Key);
        }

        // The recorders and the migrator name file and folder items and path sources each their own way.
        static bool IsPathType(string type, out bool isFolder)
        {
            isFolder = type == LedgerEntryKinds.Folder || type == StringResources.GetString(58866) || type == StringResources.GetString(51634);
            return isFolder || type == LedgerEntryKinds.File || type == StringResources.GetString(58879) || type == StringResources.GetString(51275);
        }

        static string GetSource(string surface)
        {
            foreach (var prefix in new[] { StringResources.GetString(51211), "path:" })
            {
                if (surface != null && surface.StartsWith(prefix, StringComparison.Ordinal) && surface.Length > prefix.Length)
                    return surface.Substring(prefix.Length);
            }

            return null;
        }

        List<HistoryPathDBItem> Paths(Func<HistoryPathDBItem, bool> where = null)
        {
            var rules = _pathRules?.HistoryCache;
            lock (_lock)
            {
                return _paths.Values
                    .Where(h => (where == null || where(h)) && (rules == null || !rules.IsPathExcluded(h.Path, h.IsFolder)))
                    .OrderByDescending(h => h.AccessTime)
                    .ToList();
            }
        }

        #region IHistoryAccessStore, IRecentNameLoader

        public Task<HistoryRecord> GetEntryAsync(HistoryKey key)
        {
            lock (_lock)
            {
                return Task.FromResult(key?.Id != null && _opened.TryGetValue(key.Id, out var time)
                    ? new HistoryRecord { OpenedTime = time }
                    : null);
            }
        }

        public void SetLastAccess(HistoryKey key, DateTime now)
        {
            Ledger.Append(new LedgerEntry
            {
                UnixTime = LedgerEntry.ToUnixMilliseconds(now),
                Kind = LedgerOperations.Select,
                Item = new LedgerItem { Type = key.Type, Id = key.Id },
                Query = key.UsedKeyword,
                Parameters = key.UsedParameters,
                Session = HistoryLedger.CurrentSession
            });
        }

        public void ClearAll()
        {
            lock (_lock)
            {
                Ledger.Clear();
                _paths.Clear();
                _opened.Clear();
                _queries.Clear();
            }
        }

        public Task<IList<string>> LoadNamesAsync(int limit)
        {
            lock (_lock)
            {
                IList<string> names = _queries.OrderByDescending(q => q.Time)
                    .Select(q => q.Query)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .Take(limit)
                    .ToList();
                return Task.FromResult(names);
            }
        }

        #endregion

        #region IHistoryPathDatabase, IDeadPathReporter

        public List<PathDbSearchResult> SearchPathDb(PathDbSearchParam p)
        {
            return HistorySearcher.Search(Paths(), p);
        }

        public List<string> GetRecentNames(int limit)
        {
            return Paths(h => h.IsFolder).Take(limit).Select(h => h.Path).ToList();
        }

        public List<string> GetPaths(string likePath, int limit)
        {
            return HistoryUtils.GetPaths(Paths(), likePath, limit);
        }

        public List<HistoryPathDBItem> GetMostUsedFolders(int limit)
        {
            return HistoryUtils.GetMostUsedFolders(Paths(), limit);
        }

        public List<HistoryPathDBItem> GetAllPaths(int limit)
        {
            return Paths(h => !h.IsFolder && string.IsNullOrEmpty(h.Source)).Take(limit).ToList();
        }

        public List<HistoryPathDBItem> GetDeletedItems(int limit)
        {
            return Paths(h => !h.IsFolder && !string.IsNullOrEmpty(h.Source)).Take(limit).ToList();
        }

        public void ReportDeadPath(string path)
        {
            Ledger.Append(new LedgerEntry
            {
                UnixTime = LedgerEntry.ToUnixMilliseconds(DateTime.Now),
                Kind = LedgerOperations.DeadMark,
                Item = new LedgerItem { Id = path },
                Session = HistoryLedger.CurrentSession
            });
        }

        #endregion
    }
}
