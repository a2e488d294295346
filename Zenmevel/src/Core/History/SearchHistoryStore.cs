using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Zenmevel.Core.History
{
    [Serializable]
    class SearchHistoryEntry
    {
        [JsonProperty("HistoryKey")]
        public HistoryKey HistoryKey { get; set; }

        [JsonProperty("Time")]
        public DateTime Time { get; set; }
    }

    /// <summary>
    /// The legacy search history: the items chosen from results and the keywords typed for them,
    /// kept in one JSON file (used when the ledger is turned off).
    /// </summary>
    class SearchHistoryStore : DatabaseBase<SearchHistoryEntry>, IHistoryAccessStore, IRecentNameLoader
    {
        public const int MaxCount = 1000;

        readonly object _lock = new object();

        public SearchHistoryStore(string path) : base(path)
        {
        }

        public Task<HistoryRecord> GetEntryAsync(HistoryKey key)
        {
            lock (_lock)
            {
                var last = Data.Where(e => e.HistoryKey != null && e.HistoryKey.IsSameItem(key))
                    .OrderByDescending(e => e.Time)
                    .FirstOrDefault();
                return Task.FromResult(last == null ? null : new HistoryRecord { OpenedTime = last.Time });
            }
        }

        public void SetLastAccess(HistoryKey key, DateTime now)
        {
            lock (_lock)
            {
                Data.Add(new SearchHistoryEntry { HistoryKey = key, Time = now });
                var organized = HistoryUtils.OrganizeHistoryList(Data, MaxCount, 0, e => e.Time,
                    e => e.HistoryKey?.Type + "|" + e.HistoryKey?.Id + "|" + e.HistoryKey?.UsedKeyword);
                Data.Clear();
                Data.AddRange(organized);
                Flush();
            }
        }

        public void ClearAll()
        {
            lock (_lock)
            {
                Data.Clear();
                Flush();
            }
        }

        public Task<IList<string>> LoadNamesAsync(int limit)
        {
            lock (_lock)
            {
                IList<string> names = Data.Where(e => !string.IsNullOrEmpty(e.HistoryKey?.UsedKeyword))
                    .OrderByDescending(e => e.Time)
                    .Select(e => e.HistoryKey.UsedKeyword)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .Take(limit)
                    .ToList();
                return Task.FromResult(names);
            }
        }
    }
}
