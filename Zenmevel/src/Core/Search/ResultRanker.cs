/*
 * Reorders and trims a combined result list using access history and match quality. Action items
 * stay ahead of all others in input order, while file-system items are first merged through
 * PathItemMerger. History is then loaded for the merged items plus all other items. Each history
 * entry goes into one bucket by its record and rank, and each bucket is sorted on its own. The
 * buckets are joined in a fixed order, and the list is cut to the maximum size given at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Common;
using Zenmevel.Common.StringMatcher;
using Zenmevel.Core.Extension;
using Zenmevel.Core.History;

namespace Zenmevel.Core.Search
{
    internal class ResultRanker : ISearchFilter
    {
        /// <summary>
        /// How many unranked entries, best sort score first, are lifted above the weak buckets; the
        /// rest go last.
        /// </summary>
        private const int TopUnrankedCount = 10;
        private readonly IHistoryAccessStore historyStore;
        private readonly int maxResults;

        public ResultRanker(IHistoryAccessStore historyStore, int maxResults)
        {
            this.historyStore = historyStore;
            this.maxResults = maxResults;
        }

        public async Task<List<ISearchItem>> FilterAsync(List<ISearchItem> results, CancellationToken cancellationToken)
        {
            var leadingItems = new List<ISearchItem>();
            var extensionItems = new List<ISearchItem>();
            var merger = new PathItemMerger();
            var otherItems = new List<ISearchItem>();

            foreach (var searchItem in results)
            {
                if (searchItem is ActionSearchItem)
                {
                    extensionItems.Add(searchItem);
                    continue;
                }

                if (searchItem is FileSystemSearchItem pathItem)
                {
                    merger.Register(pathItem);
                }
                else
                {
                    otherItems.Add(searchItem);
                }
            }

            var entries = await new HistorySearcher(historyStore).LoadHistoryAsync(otherItems.Concat(merger.Items));

            var lastOpened = new List<HistorySearcher.HistoryEntry>();
            var lastUsed = new List<HistorySearcher.HistoryEntry>();
            var created = new List<HistorySearcher.HistoryEntry>();
            var unranked = new List<HistorySearcher.HistoryEntry>();
            var weakCreated = new List<HistorySearcher.HistoryEntry>();
            var weakRanked = new List<HistorySearcher.HistoryEntry>();
            var goodRanked = new List<HistorySearcher.HistoryEntry>();
            foreach (var item in entries)
            {
                var record = item.Record;
                // Items with a non-empty key always get a record. A missing record is created and
                // stored in RecordTask, which the later sorts read, and a missing edited time
                // becomes DateTime.MinValue. Unless opened, such items land in the recently used
                // bucket, after every entry with a real edited time.
                if (item.Item is IKeyedSearchItem keyedItem && !string.IsNullOrEmpty(keyedItem.Key))
                {
                    if (record == null)
                    {
                        record = new HistoryRecord();
                        item.RecordTask = Task.FromResult(record);
                    }
                    if (!record.EditedTime.HasValue)
                    {
                        record.EditedTime = DateTime.MinValue;
                    }
                }
                // History decides first: opened time outranks edited time, and edited time
                // outranks created time. An entry with any history never reaches the rank buckets.
                if (record != null && (record.OpenedTime != null || record.EditedTime != null || record.CreatedTime != null))
                {
                    if (record.OpenedTime != null)
                    {
                        lastOpened.Add(item);
                    }
                    else if (record.EditedTime != null)
                    {
                        lastUsed.Add(item);
                    }
                    else if (record.CreatedTime != null)
                    {
                        // Created entries whose item has a rank that is not a good match are moved
                        // down to the weaker tier.
                        if (IsWeakMatch(item.Item))
                        {
                            weakCreated.Add(item);
                        }
                        else
                        {
                            created.Add(item);
                        }
                    }
                    continue;
                }

                // Entries with no history are split by whether their RankedItem rank is a good
                // match. Items that are not a RankedItem go to unranked.
                if (item.Item is RankedItem rankedItem)
                {
                    if (StringMatchScoreRules.IsGoodMatch(rankedItem.Rank))
                    {
                        goodRanked.Add(item);
                    }
                    else
                    {
                        weakRanked.Add(item);
                    }
                }
                else
                {
                    unranked.Add(item);
                }
            }
            // Both history buckets are sorted newest first; the bucket rules above ensure the
            // compared times are set.
            lastOpened.Sort((a, b) => b.RecordTask.Result.OpenedTime.Value.CompareTo(a.RecordTask.Result.OpenedTime.Value));
            lastUsed.Sort((a, b) => b.RecordTask.Result.EditedTime.Value.CompareTo(a.RecordTask.Result.EditedTime.Value));
            SortByMatchScore(created);
            SortByCreated(weakCreated);
            SortByMatchScore(goodRanked);
            SortByMatchScore(weakRanked);
            SortBySortScore(unranked);

            // Final order: opened, used, created, good ranked, the first ten unranked, weak
            // created, weak ranked, then the remaining unranked. With 25 unranked entries, ten sit
            // in the middle and fifteen at the end.
            var topUnranked = unranked.Take(TopUnrankedCount).ToList();
            unranked = unranked.Skip(TopUnrankedCount).ToList();

            var rankedItems = lastOpened.Concat(lastUsed).Concat(created)
                .Concat(goodRanked).Concat(topUnranked)
                .Concat(weakCreated).Concat(weakRanked).Concat(unranked)
                .Select(entry => entry.Item);

            var finalResults = leadingItems.Concat(extensionItems).Concat(rankedItems).ToList();

            // With maxResults 50 and 70 items, only the first 50 are kept, so the lowest buckets
            // are dropped first.
            if (finalResults.Count > maxResults)
            {
                finalResults = finalResults.Take(maxResults).ToList();
            }

            return finalResults;
        }

        private static bool IsWeakMatch(ISearchItem item)
        {
            // Items without a rank are never weak, so a created entry lacking one stays in the
            // created bucket.
            return item is IRankedSearchItem actionSearchItem && !StringMatchScoreRules.IsGoodMatch(actionSearchItem.Rank);
        }

        private void SortByMatchScore(List<HistorySearcher.HistoryEntry> items)
        {
            items.Sort((HistorySearcher.HistoryEntry a, HistorySearcher.HistoryEntry b) =>
            {
                var score_a = (a.Item as IRankedSearchItem)?.Rank ?? 0;
                var score_b = (b.Item as IRankedSearchItem)?.Rank ?? 0;
                return score_b.CompareTo(score_a);
            });
        }

        private void SortBySortScore(List<HistorySearcher.HistoryEntry> items)
        {
            items.Sort((a, b) => GetSortScore(b).CompareTo(GetSortScore(a)));
        }

        private void SortByCreated(List<HistorySearcher.HistoryEntry> items)
        {
            items.Sort((a, b) => b.RecordTask.Result.CreatedTime.Value.CompareTo(a.RecordTask.Result.CreatedTime.Value));
        }

        /// <summary>
        /// A file-system item's nonzero combined score takes precedence; otherwise the rank is
        /// used, or zero when the item has none.
        /// </summary>
        internal static ulong GetSortScore(HistorySearcher.HistoryEntry item)
        {
            if (item.Item is FileSystemSearchItem pathSearchItem && pathSearchItem.CombinedScore != 0)
            {
                return pathSearchItem.CombinedScore;
            }

            return (ulong)((item.Item as IRankedSearchItem)?.Rank ?? 0);
        }
    }
}
