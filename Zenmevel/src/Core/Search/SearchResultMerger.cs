/*
 * Reorders a mixed list of search results and trims it to a fixed length. Items are sorted into
 * pinned path items, other path items, keyed items, file-system items and everything else.
 * File-system items whose path matches a resolved path item, ignoring case, are dropped. The keyed
 * and file-system groups are reordered by history, and the file-system group is also tiered by its
 * relation to the current folder. The output order is pinned, keyed, path, other, then
 * file-system.
 */
using Zenmevel.Core.History;
using Zenmevel.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Search
{
    internal class SearchResultMerger : ISearchFilter
    {
        private readonly HistorySearcher historySearcher;
        /// <summary>
        /// May be null; it is awaited only in PartitionByCurrentFolder, after the history lookups
        /// for keyed items, so resolving it can overlap that work.
        /// </summary>
        private readonly Task<string?> currentFolder;
        /// <summary>
        /// Applied once with Take at the end; a zero or negative value gives an empty list.
        /// </summary>
        private readonly int maxResultCount;

        public SearchResultMerger(IHistoryAccessStore historyStore, Task<string?> currentFolder,
            int maxResultCount)
        {
            this.currentFolder = currentFolder;
            this.maxResultCount = maxResultCount;

            historySearcher = new HistorySearcher(historyStore);
        }

        public async Task<List<ISearchItem>> FilterAsync(List<ISearchItem> results,
            CancellationToken token)
        {
            List<PathSearchItem> pinnedResults = new List<PathSearchItem>();
            List<PathSearchItem> pathResults = new List<PathSearchItem>();
            List<ISearchItem> keyedItems = new List<ISearchItem>();
            List<ISearchItem> otherItems = new List<ISearchItem>();
            PathItemMerger merger = new PathItemMerger();

            // The checks run in order, so a PathSearchItem is classified first whatever else it
            // implements, and a FileSystemSearchItem that is also keyed goes to the merger, not to
            // keyedItems.
            foreach (ISearchItem item in results)
            {
                if (item is PathSearchItem pathItem)
                {
                    if (pathItem.IsPinned)
                        pinnedResults.Add(pathItem);
                    else
                        pathResults.Add(pathItem);
                }
                else if (item is IKeyedSearchItem && !(item is FileSystemSearchItem))
                    keyedItems.Add(item);
                else if (item is FileSystemSearchItem mergeable)
                    merger.Register(mergeable);
                else
                    otherItems.Add(item);
            }

            // For example, a path item resolving to "C:\Docs" removes a file-system item at
            // "c:\docs", since both lowercase to "c:\docs".
            HashSet<string> hashSet = await QueryExistingPathStrings(pinnedResults.Concat(pathResults));

            // The Where is deferred and is only evaluated when PartitionByCurrentFolder enumerates
            // it.
            IEnumerable<FileSystemSearchItem> items =
                merger.Items.Where((FileSystemSearchItem t) => !hashSet.Contains(t.Path.ToLowerInvariant()));

            IEnumerable<ISearchItem> pinned = pinnedResults;

            IEnumerable<ISearchItem> collection = await ConvertToSearchResultItems(keyedItems);

            IEnumerable<ISearchItem> leadingItems = pinned.Concat(collection).Concat(pathResults).Concat(otherItems);

            IEnumerable<ISearchItem> fileSystemItems = await PartitionByCurrentFolder(items);

            // For example, with maxResultCount 10 and 4 pinned, 3 keyed, 2 path and 0 other items,
            // only one file-system item survives.
            return leadingItems.Concat(fileSystemItems).Take(maxResultCount).ToList();
        }

        private async Task<HashSet<string>> QueryExistingPathStrings(IEnumerable<PathSearchItem> results)
        {
            var list = (from re in results
                select re.HookedItem.GetPath()).ToList();

            // All path lookups run concurrently; if any of them faults, this await throws and the
            // whole filter fails. Afterwards, reading Result does not block.
            await Task.WhenAll(list);
            HashSet<string> hashSet = new HashSet<string>(list.Where((Task<string?> t) => t.Result != null)
                .Select((Task<string?> t) => t.Result!.ToLowerInvariant()));

            return hashSet;
        }

        private async Task<IEnumerable<ISearchItem>> ConvertToSearchResultItems(IEnumerable<ISearchItem> results)
        {
            List<HistorySearcher.HistoryEntry> entries = await historySearcher.LoadHistoryAsync(results);
            HistorySearcher.GroupedEntries groups = historySearcher.GroupByLastTime(entries);

            // Groups are emitted opened, then edited, then created, then the rest.
            IEnumerable<HistorySearcher.HistoryEntry> concat = groups.OpenedGroup
                .Concat(groups.EditedGroup)
                .Concat(groups.CreatedGroup)
                .Concat(groups.OtherGroup);

            return concat.Select((HistorySearcher.HistoryEntry tran) => tran.Item);
        }

        private async Task<IEnumerable<ISearchItem>> PartitionByCurrentFolder(IEnumerable<FileSystemSearchItem> results)
        {
            string? folder = null;
            // If the task is null or yields null, no item reaches equalCurrentFolder, and every
            // prior-folder item lands in priorFolder.
            if (currentFolder != null)
                folder = await currentFolder;

            List<FileSystemSearchItem> equalCurrentFolder = new List<FileSystemSearchItem>();
            List<FileSystemSearchItem> priorFolder = new List<FileSystemSearchItem>();
            List<FileSystemSearchItem> other = new List<FileSystemSearchItem>();

            foreach (FileSystemSearchItem item in results)
            {
                // Only items flagged InPriorFolder are ever compared with the current folder; all
                // others go to the last tier.
                if (item.InPriorFolder)
                {
                    if (folder != null)
                    {
                        string parent = PathUtils.GetParentFolder(item.Path);
                        // For example, current folder "c:\work" matches an item whose parent is
                        // "C:\Work", because the comparison ignores case.
                        if (folder.Equals(parent, StringComparison.InvariantCultureIgnoreCase))
                        {
                            equalCurrentFolder.Add(item);
                            continue;
                        }
                    }
                    priorFolder.Add(item);
                }
                else
                {
                    other.Add(item);
                }
            }

            // Each tier is ranked by history on its own, so tier order outranks recency: a
            // current-folder item in the other group still precedes a recently opened prior-folder
            // item.
            IEnumerable<ISearchItem> current = await ConvertToSearchResultItems(equalCurrentFolder);
            IEnumerable<ISearchItem> withPrior = current.Concat(await ConvertToSearchResultItems(priorFolder));
            return withPrior.Concat(await ConvertToSearchResultItems(other));
        }
    }
}
