using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Views.HighPerformanceList;
using Xunit;

namespace Zenmevel.Tests
{
    public class AsyncVirtualizingListTests
    {
        private sealed class Row
        {
            public Row(int index) => Index = index;

            public int Index { get; }
        }

        private sealed class Source
        {
            public readonly List<(int Start, int Count)> Requests = new List<(int, int)>();
            public TaskCompletionSource<bool> Gate;

            public async Task<IReadOnlyList<Row>> Fetch(int start, int count, CancellationToken token)
            {
                lock (Requests)
                {
                    Requests.Add((start, count));
                }

                if (Gate != null)
                {
                    await Gate.Task;
                }

                return Enumerable.Range(start, count).Select(i => new Row(i)).ToList();
            }
        }

        private static readonly Row Placeholder = new Row(-1);

        [Fact]
        public async Task RowsArePlaceholdersUntilTheirPageIsFetched_ThenReplaced()
        {
            var source = new Source();
            var list = new AsyncVirtualizingList<Row>(250, Placeholder, 100, source.Fetch);
            var replaced = new List<int>();
            list.CollectionChanged += (_, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Replace)
                    replaced.Add(e.NewStartingIndex);
            };
            list.UpdateVisibleRangeHint(100, 10);

            Assert.Same(Placeholder, list[150]);
            await list.EnsureRangeFetchedAsync(150, 60);

            Assert.Equal(new[] { (100, 100), (200, 50) }, source.Requests);
            Assert.Equal(150, list[150].Index);
            Assert.Equal(249, list[249].Index);
            Assert.Same(Placeholder, list[99]);
            Assert.Equal(0.5, list.GetLoadedRatioInRange(50, 100));
            Assert.False(list.IsRangeLoaded(99, 2));
            // Replace events only for rows near the visible range (one page either side).
            Assert.Equal(Enumerable.Range(100, 110), replaced);
            Assert.Equal(250, list.Count());
            Assert.Equal(150, list.Skip(150).First().Index);
        }

        [Fact]
        public async Task ConcurrentRequestsForOnePage_FetchItOnce()
        {
            var source = new Source { Gate = new TaskCompletionSource<bool>() };
            var list = new AsyncVirtualizingList<Row>(1000, Placeholder, 100, source.Fetch);

            Task first = list.EnsureRangeFetchedAsync(10, 5);
            Task second = list.PrefetchPagesAsync(new[] { 0, 0 });
            Task third = list.EnsureRangeFetchedAsync(90, 20);
            source.Gate.SetResult(true);
            await Task.WhenAll(first, second, third);

            Assert.Equal(new[] { (0, 100), (100, 100) }, source.Requests.OrderBy(r => r.Start));
            await list.EnsureRangeFetchedAsync(0, 200);
            Assert.Equal(2, source.Requests.Count);
        }

        [Fact]
        public async Task AboveTheCacheLimit_LeastRecentPagesAwayFromTheViewAreEvicted()
        {
            var source = new Source();
            var list = new AsyncVirtualizingList<Row>(10_000, Placeholder, 100, source.Fetch, maxCachedRows: 300);
            list.UpdateVisibleRangeHint(5000, 50);

            await list.EnsureRangeFetchedAsync(0, 100);
            await list.EnsureRangeFetchedAsync(5000, 100);
            await list.EnsureRangeFetchedAsync(9000, 100);
            await list.EnsureRangeFetchedAsync(9500, 100);

            Assert.False(list.TryGetLoadedItem(0, out _));
            Assert.True(list.TryGetLoadedItem(5000, out Row visible));
            Assert.Equal(5000, visible.Index);
            Assert.True(list.IsRangeLoaded(9000, 100));
            Assert.True(list.IsRangeLoaded(9500, 100));
            Assert.Equal(new[] { 5000, 9000, 9500 }, list.EnumerateLoadedItems().Where(e => e.Index % 100 == 0).Select(e => e.Index));

            await list.EnsureRangeFetchedAsync(0, 1);
            Assert.Equal(5, source.Requests.Count);
        }

        [Fact]
        public async Task ResetProvider_DropsLateResultsOfTheOldQuery_AndReportsFullyLoaded()
        {
            var old = new Source { Gate = new TaskCompletionSource<bool>() };
            var list = new AsyncVirtualizingList<Row>(300, Placeholder, 100, old.Fetch);
            Task pending = list.EnsureRangeFetchedAsync(0, 10);

            var fullyLoaded = 0;
            list.BecameFullyLoaded += (_, _) => fullyLoaded++;
            var fresh = new Source();
            list.ResetProvider(150, fresh.Fetch, new[] { new Row(1000), null });
            old.Gate.SetResult(true);
            await pending;

            Assert.Equal(150, list.Count);
            Assert.Equal(1000, list[0].Index);
            Assert.False(list.TryGetLoadedItem(1, out _));

            await list.LoadAllAsync(64);
            Assert.True(list.IsFullyLoaded);
            Assert.Equal(1, fullyLoaded);
            Assert.Equal(new[] { (1, 63), (64, 64), (128, 22) }, fresh.Requests);
            Assert.Equal(1000, list[0].Index);
        }

        [Fact]
        public void ReplacingALoadedRow_RaisesReplace_AndUnloadedRowsCannotBeReplaced()
        {
            var list = new AsyncVirtualizingList<Row>(10, Placeholder, 5, new Source().Fetch);
            list.ResetProvider(10, new Source().Fetch, Enumerable.Range(0, 5).Select(i => new Row(i)).ToList());
            NotifyCollectionChangedEventArgs change = null;
            list.CollectionChanged += (_, e) => change = e;

            var deleted = new Row(42);
            Assert.True(list.TryReplaceLoadedItem(3, deleted));
            Assert.False(list.TryReplaceLoadedItem(7, new Row(7)));
            Assert.Equal(NotifyCollectionChangedAction.Replace, change.Action);
            Assert.Equal(3, list.IndexOf(deleted));
            Assert.Equal(-1, list.IndexOf(Placeholder));
            Assert.Throws<ArgumentOutOfRangeException>(() => list[10]);
            Assert.Throws<NotSupportedException>(() => list.Add(new Row(0)));
        }
    }
}
