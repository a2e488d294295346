/*
 * Implements a read-only, fixed-size list of Count rows whose items are fetched on demand from an
 * async range provider, showing a placeholder for each row not yet loaded. Rows are fetched in
 * pages of PageSize and stored in separate lazily allocated chunks of 4096 slots, while a set of
 * loaded indices records which rows are really present. One lock guards all state. A version
 * number, bumped by ResetProvider, makes results from an older provider be dropped, and pages used
 * least recently are evicted once more rows are loaded than the cache cap. Loaded rows near the
 * visible range raise Replace notifications, and BecameFullyLoaded fires once per provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Common;
using NLog;

namespace Zenmevel.Views.HighPerformanceList
{
    public class AsyncVirtualizingList<T> : IList<T>, IList, INotifyCollectionChanged, INotifyPropertyChanged, IAsyncRangeLoadable, ILoadedItemStore<T> where T : class
    {
        /// <summary>
        /// Storage chunks hold 4096 slots each and do not depend on PageSize: index &gt;&gt;
        /// PageShift selects the chunk and index &amp; PageMask the slot within it.
        /// </summary>
        private const int PageShift = 12;
        private const int StorageChunkSize = 1 << PageShift;
        private const int PageMask = StorageChunkSize - 1;

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Source of truth for which rows hold real items. Slots outside this set read as the
        /// placeholder.
        /// </summary>
        private readonly HashSet<int> _loadedIndices = new HashSet<int>();
        /// <summary>
        /// Keyed by page start, so concurrent requests for the same page share one task.
        /// </summary>
        private readonly Dictionary<int, Task> _pendingPageFetches = new Dictionary<int, Task>();
        private readonly object _stateLock = new object();
        /// <summary>
        /// Page start mapped to the last _pageAccessCounter value it was touched with. Eviction
        /// removes the lowest values first.
        /// </summary>
        private readonly Dictionary<int, long> _pageAccessOrder = new Dictionary<int, long>();

        private IAsyncRangeItemsProvider<T> _provider;
        private T[][] _pages;
        private int[] _pageLoadedCounts;
        /// <summary>
        /// Incremented on every ResetProvider. Fetches capture it and discard their results if it
        /// has changed.
        /// </summary>
        private int _providerVersion;

        private const int DefaultMaxCachedRows = 30000;
        /// <summary>
        /// Never below pageSize; the constructor raises smaller values.
        /// </summary>
        private readonly int _maxCachedRows;

        private int _visibleStart;
        private bool _hasVisibleHint;
        private bool _fullyLoadedNotified;
        private long _pageAccessCounter;
        /// <summary>
        /// Stays at int.MaxValue until UpdateVisibleRangeHint, so before a hint the visible window
        /// covers every row.
        /// </summary>
        private int _visibleCount = int.MaxValue;
        private readonly int _pageSize;
        private readonly T _placeholderItem;

        public AsyncVirtualizingList(IAsyncRangeItemsProvider<T> provider, T placeholderItem, int pageSize, int maxCachedRows = DefaultMaxCachedRows)
        {
            _provider = provider ?? throw new ArgumentNullException(nameof(provider));
            if (pageSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(pageSize));
            }

            if (provider.Count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(provider), provider.Count, "Count must be greater than or equal to 0.");
            }

            _pageSize = pageSize;
            _placeholderItem = placeholderItem;
            _maxCachedRows = Math.Max(pageSize, maxCachedRows);

            // Rounds up in long arithmetic so a count near int.MaxValue cannot overflow; e.g.
            // 10000 rows gives (10000 + 4095) >> 12 = 3 chunks. Chunk arrays themselves are
            // allocated only when a row in them is stored.
            int pageCount = (int)((provider.Count + StorageChunkSize - 1L) >> PageShift);
            _pages = new T[pageCount][];
            _pageLoadedCounts = new int[pageCount];
        }

        public AsyncVirtualizingList(int count, T placeholderItem, int pageSize, Func<int, int, CancellationToken, Task<IReadOnlyList<T>>> fetchRange, int maxCachedRows = DefaultMaxCachedRows)
            : this(new DelegateAsyncRangeItemsProvider<T>(count, fetchRange), placeholderItem, pageSize, maxCachedRows)
        {
        }

        /// <summary>
        /// Replaces the data source and discards every loaded row, pending fetch and access entry
        /// under the lock. Notifications are raised only after the lock is released.
        /// </summary>
        public void ResetProvider(int count, Func<int, int, CancellationToken, Task<IReadOnlyList<T>>> fetchRange, IReadOnlyList<T> preloadedFirstPage = null)
        {
            var provider = new DelegateAsyncRangeItemsProvider<T>(count, fetchRange);

            bool shouldBecameFullyLoaded;
            lock (_stateLock)
            {
                _providerVersion++;
                _provider = provider;

                int pageCount = (int)((count + StorageChunkSize - 1L) >> PageShift);
                _pages = new T[pageCount][];
                _pageLoadedCounts = new int[pageCount];
                _loadedIndices.Clear();
                _pendingPageFetches.Clear();
                _pageAccessOrder.Clear();
                _fullyLoadedNotified = false;

                if (preloadedFirstPage != null)
                {
                    var preloadCount = Math.Min(preloadedFirstPage.Count, count);
                    for (var i = 0; i < preloadCount; i++)
                    {
                        // Null entries in the preloaded page stay unloaded and show the
                        // placeholder.
                        if (preloadedFirstPage[i] == null)
                        {
                            continue;
                        }

                        SetLoadedItem(i, preloadedFirstPage[i]);
                        _loadedIndices.Add(i);
                    }

                    if (preloadCount > 0)
                    {
                        _pageAccessOrder[GetPageStart(0)] = ++_pageAccessCounter;
                    }
                }

                // With count 0 the empty set already matches, so BecameFullyLoaded fires right
                // away.
                shouldBecameFullyLoaded = !_fullyLoadedNotified && _loadedIndices.Count == count;
                if (shouldBecameFullyLoaded)
                {
                    _fullyLoadedNotified = true;
                }
            }

            RaisePropertyChanged(nameof(Count));
            RaisePropertyChanged("Item[]");
            if (UiPerfLog.Enabled)
            {
                UiPerfLog.Stamp($"ResetProviderSync raising view Reset notifications totalCount={count}");
            }
            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            if (UiPerfLog.Enabled)
            {
                UiPerfLog.Stamp($"ResetProviderSync returned after view Reset notifications totalCount={count}");
            }

            // Pending fetches from the old provider may still finish, but their version check
            // stops them from storing anything.
            if (shouldBecameFullyLoaded)
            {
                BecameFullyLoaded?.Invoke(this, EventArgs.Empty);
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event EventHandler BecameFullyLoaded;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Count => _provider.Count;

        public int PageSize => _pageSize;

        public T Placeholder => _placeholderItem;

        object IAsyncRangeLoadable.PlaceholderItem => Placeholder;

        public object SyncRoot => _stateLock;

        public bool IsSynchronized => false;

        public bool IsReadOnly => true;

        public bool IsFixedSize => true;

        public bool IsFullyLoaded
        {
            get
            {
                lock (_stateLock)
                {
                    // Compares against the current Count, so this turns false again after eviction
                    // drops rows.
                    return _loadedIndices.Count == Count;
                }
            }
        }

        public int AllocatedChunkCount
        {
            get
            {
                lock (_stateLock)
                {
                    var count = 0;
                    foreach (var page in _pages)
                    {
                        if (page != null)
                        {
                            count++;
                        }
                    }

                    return count;
                }
            }
        }

        private T GetStoredItem(int index)
        {
            var pageIndex = index >> PageShift;
            var page = _pages[pageIndex];
            // Returns the placeholder both for an unallocated chunk and for an empty slot in an
            // allocated one.
            return (page?[index & PageMask]) ?? Placeholder;
        }

        private void SetLoadedItem(int index, T item)
        {
            var pageIndex = index >> PageShift;
            var page = _pages[pageIndex];
            if (page == null)
            {
                // The last chunk is sized to the rows left; e.g. Count 10000 and chunk 2 gives
                // 10000 - 8192 = 1808 slots.
                var expectedCount = Math.Min(StorageChunkSize, Count - (pageIndex << PageShift));
                page = new T[expectedCount];
                _pages[pageIndex] = page;
            }

            // The per-chunk counter grows only when an empty slot is filled, so replacing an item
            // does not count it twice.
            if (page[index & PageMask] == null)
            {
                _pageLoadedCounts[pageIndex]++;
            }

            page[index & PageMask] = item;
        }

        private void ClearLoadedItem(int index)
        {
            var pageIndex = index >> PageShift;
            var page = _pages[pageIndex];
            if (page == null || page[index & PageMask] == null)
            {
                return;
            }

            page[index & PageMask] = null;
            // A chunk whose last stored item is cleared is released whole.
            if (--_pageLoadedCounts[pageIndex] == 0)
            {
                _pages[pageIndex] = null;
            }
        }

        /// <summary>
        /// Walks the list in chunkSize steps, one after another, and re-reads Count on each step.
        /// Eviction after each fetch can drop earlier rows again when Count exceeds the cache cap.
        /// </summary>
        public async Task LoadAllAsync(int chunkSize, CancellationToken cancellationToken = default)
        {
            if (chunkSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(chunkSize));
            }

            for (var start = 0; start < Count; start += chunkSize)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var itemsToFetch = Math.Min(chunkSize, Count - start);
                // Waiting for page fetches already in flight first keeps their rows from being
                // requested a second time.
                await WaitForPendingFetchesAsync(start, itemsToFetch, cancellationToken);

                foreach (var (rangeStart, rangeLength) in GetMissingRanges(start, itemsToFetch))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await FetchAndStoreRangeAsync(rangeStart, rangeLength, cancellationToken);
                }
            }
        }

        private async Task WaitForPendingFetchesAsync(int start, int length, CancellationToken cancellationToken)
        {
            Task[] pendingTasks;
            lock (_stateLock)
            {
                var end = (long)start + length;
                pendingTasks = _pendingPageFetches
                    .Where(pair => pair.Key < end && (long)pair.Key + PageSize > start)
                    .Select(pair => pair.Value)
                    .Distinct()
                    .ToArray();
            }

            if (pendingTasks.Length == 0)
            {
                return;
            }

            try
            {
                await Task.WhenAll(pendingTasks);
            }
            catch (OperationCanceledException)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
            catch
            {
            }

            cancellationToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Splits the window into runs of unloaded rows; e.g. loaded {0, 1, 4} with start 0 and
        /// length 6 gives (2, 2) and (5, 1).
        /// </summary>
        private IReadOnlyList<(int Start, int Length)> GetMissingRanges(int start, int length)
        {
            var ranges = new List<(int Start, int Length)>();
            lock (_stateLock)
            {
                var end = Math.Min(Count, start + length);
                var i = Math.Max(0, start);
                while (i < end)
                {
                    while (i < end && _loadedIndices.Contains(i))
                    {
                        i++;
                    }

                    var rangeStart = i;
                    while (i < end && !_loadedIndices.Contains(i))
                    {
                        i++;
                    }

                    if (i > rangeStart)
                    {
                        ranges.Add((rangeStart, i - rangeStart));
                    }
                }
            }

            return ranges;
        }

        private async Task FetchAndStoreRangeAsync(int start, int itemsToFetch, CancellationToken cancellationToken)
        {
            Logger.Trace($"Fetch range start={start}, count={itemsToFetch}");

            // Provider and version are read together under the lock so a concurrent reset cannot
            // pair one provider with the other's version.
            IAsyncRangeItemsProvider<T> requestProvider;
            int requestVersion;
            lock (_stateLock)
            {
                requestProvider = _provider;
                requestVersion = _providerVersion;
            }

            var fetched = await requestProvider.FetchRangeAsync(start, itemsToFetch, cancellationToken);
            if (fetched == null)
            {
                return;
            }

            long visibleStart;
            long visibleEnd;
            lock (_stateLock)
            {
                if (_providerVersion != requestVersion)
                {
                    return;
                }

                // Notifications go to the visible range widened by one page on each side. Before
                // any hint this covers every row.
                visibleStart = (long)_visibleStart - PageSize;
                visibleEnd = (long)_visibleStart + _visibleCount + PageSize;
            }

            var materialized = 0;
            if (UiPerfLog.Enabled)
            {
                UiPerfLog.Stamp($"FetchRange returned pageStart={start} requestedCount={itemsToFetch}");
            }
            // Extra items past itemsToFetch are ignored, and a short result leaves the remaining
            // rows unloaded.
            for (var i = 0; i < fetched.Count && i < itemsToFetch; i++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var item = fetched[i];
                var index = start + i;
                if (item == null || index < 0 || index >= Count)
                {
                    continue;
                }

                T oldItem;
                // The lock is taken per item so readers can run between stores. If cancellation
                // stops the loop, rows already stored stay loaded.
                lock (_stateLock)
                {
                    if (_providerVersion != requestVersion)
                    {
                        return;
                    }

                    // A row that is already loaded is never overwritten here. Only
                    // TryReplaceLoadedItem changes it.
                    if (_loadedIndices.Contains(index))
                    {
                        continue;
                    }

                    oldItem = GetStoredItem(index);
                    SetLoadedItem(index, item);
                    _loadedIndices.Add(index);
                    _pageAccessOrder[GetPageStart(index)] = ++_pageAccessCounter;
                }

                // Rows outside the window are stored silently, and a view sees them only when it
                // reads them again.
                if (index >= visibleStart && index < visibleEnd)
                {
                    materialized++;
                    RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
                }
            }

            if (UiPerfLog.Enabled)
            {
                UiPerfLog.Stamp($"FetchRange stored pageStart={start} requestedCount={itemsToFetch} materialized={materialized}");
            }

            EvictStaleCachedPages();

            bool shouldBecameFullyLoaded;
            lock (_stateLock)
            {
                // The version check stops a fetch from the replaced provider from reporting full
                // load for the new one.
                shouldBecameFullyLoaded = _providerVersion == requestVersion && !_fullyLoadedNotified && _loadedIndices.Count == Count;
                if (shouldBecameFullyLoaded)
                {
                    _fullyLoadedNotified = true;
                }
            }

            if (shouldBecameFullyLoaded)
            {
                BecameFullyLoaded?.Invoke(this, EventArgs.Empty);
            }
        }

        public T GetItemWithoutFetching(int index)
        {
            EnsureIndexInRange(index);
            lock (_stateLock)
            {
                return GetStoredItem(index);
            }
        }

        /// <summary>
        /// Unlike GetItemWithoutFetching, this does not throw for an out-of-range index, and it
        /// reports an unloaded row as false instead of returning the placeholder.
        /// </summary>
        public bool TryGetLoadedItem(int index, out T item)
        {
            item = null;
            if (index < 0 || index >= Count)
            {
                return false;
            }

            lock (_stateLock)
            {
                if (!_loadedIndices.Contains(index))
                {
                    return false;
                }

                item = GetStoredItem(index);
                return true;
            }
        }

        public IEnumerable<(int Index, T Item)> EnumerateLoadedItems()
        {
            List<(int Index, T Item)> entries;
            lock (_stateLock)
            {
                // The iterator is deferred, so this snapshot is taken on the first MoveNext. It is
                // then yielded after the lock is released, so consumers may call back into the
                // list.
                entries = _loadedIndices
                    .OrderBy(index => index)
                    .Select(index => (index, GetStoredItem(index)))
                    .ToList();
            }

            foreach (var entry in entries)
            {
                yield return entry;
            }
        }

        /// <summary>
        /// Only loaded rows can be replaced, and the page's access order is left unchanged.
        /// </summary>
        public bool TryReplaceLoadedItem(int index, T newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException(nameof(newItem));
            }

            T oldItem;
            lock (_stateLock)
            {
                if (index < 0 || index >= Count || !_loadedIndices.Contains(index))
                {
                    return false;
                }

                oldItem = GetStoredItem(index);
                SetLoadedItem(index, newItem);
            }

            RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newItem, oldItem, index));
            return true;
        }

        /// <summary>
        /// The range starts at startOffset itself, not at a page boundary, and skips pending-fetch
        /// sharing and the resident check.
        /// </summary>
        public async Task FetchManually(int startOffset, CancellationToken cancellationToken = default)
        {
            if (Count == 0 || startOffset >= Count) return;

            startOffset = Math.Max(0, startOffset);
            var itemsToFetch = Math.Min(PageSize, Count - startOffset);

            await FetchAndStoreRangeAsync(startOffset, itemsToFetch, cancellationToken);
        }

        public Task EnsureRangeFetchedAsync(int startOffset, int count, CancellationToken cancellationToken = default)
        {
            if (Count == 0 || count <= 0)
            {
                return Task.CompletedTask;
            }

            var start = Math.Max(0, startOffset);
            if (start >= Count)
            {
                return Task.CompletedTask;
            }

            // Example with PageSize 100: start 250 and count 100 give end 350, first page 200 and
            // last page 300, so pages 200 and 300 are requested.
            var end = (int)Math.Min(Count, (long)start + count);
            var pageStarts = new List<int>();
            var firstPage = GetPageStart(start);
            var lastPage = GetPageStart(end - 1);
            for (var pageStart = firstPage; pageStart <= lastPage; pageStart += PageSize)
            {
                pageStarts.Add(pageStart);
            }

            return PrefetchPagesAsync(pageStarts, cancellationToken);
        }

        public Task PrefetchPagesAsync(IEnumerable<int> pageStarts, CancellationToken cancellationToken = default)
        {
            if (pageStarts == null)
            {
                return Task.CompletedTask;
            }

            // Pages that are already loaded complete at once, and pages in flight reuse their
            // pending task. The combined task faults if any page fetch fails.
            var tasks = pageStarts
                .Distinct()
                .Select(pageStart => EnsurePageFetchedAsync(pageStart, cancellationToken))
                .ToArray();

            return tasks.Length == 0 ? Task.CompletedTask : Task.WhenAll(tasks);
        }

        /// <summary>
        /// Once a hint has been set, the indexer stops starting fetches for unloaded rows. Callers
        /// then load rows through EnsureRangeFetchedAsync or PrefetchPagesAsync.
        /// </summary>
        public void UpdateVisibleRangeHint(int startIndex, int count)
        {
            lock (_stateLock)
            {
                _visibleStart = Math.Max(0, startIndex);
                _visibleCount = Math.Max(0, count);
                _hasVisibleHint = true;
            }
        }

        public bool IsRangeLoaded(int startOffset, int count)
        {
            if (count <= 0)
            {
                return true;
            }

            if (!TryClampRange(startOffset, count, out var start, out var end))
            {
                return false;
            }

            lock (_stateLock)
            {
                for (var i = start; i < end; i++)
                {
                    if (!_loadedIndices.Contains(i))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Fraction of loaded rows in the clamped range; e.g. 30 loaded of 120 gives 0.25. A range
        /// wholly outside the list gives 0.
        /// </summary>
        public double GetLoadedRatioInRange(int startOffset, int count)
        {
            if (count <= 0)
            {
                return 1d;
            }

            if (!TryClampRange(startOffset, count, out var start, out var end))
            {
                return 0d;
            }

            var length = end - start;
            if (length <= 0)
            {
                return 1d;
            }

            var loadedCount = 0;
            lock (_stateLock)
            {
                for (var i = start; i < end; i++)
                {
                    if (_loadedIndices.Contains(i))
                    {
                        loadedCount++;
                    }
                }
            }

            return (double)loadedCount / length;
        }

        #region IList<T> & IList Implementation

        public IEnumerator<T> GetEnumerator()
        {
            // Like CopyTo: stored items, the placeholder where a row is not loaded; nothing is fetched.
            for (var i = 0; i < Count; i++)
            {
                T item;
                lock (_stateLock)
                {
                    // Count is checked again under the lock because ResetProvider can shrink the
                    // list between the loop test and this read.
                    item = i < Count ? GetStoredItem(i) : Placeholder;
                }

                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public int IndexOf(T item) => IndexOfCore(item);

        public bool Contains(T item) => IndexOfCore(item) >= 0;

        public int IndexOf(object value) => value is T item ? IndexOfCore(item) : -1;

        public bool Contains(object value) => value is T item && Contains(item);

        public T this[int index]
        {
            get
            {
                EnsureIndexInRange(index);
                bool hasHint;
                lock (_stateLock)
                {
                    // A hit on a loaded row also marks its page as recently used, which protects
                    // it from eviction.
                    if (_loadedIndices.Contains(index))
                    {
                        _pageAccessOrder[GetPageStart(index)] = ++_pageAccessCounter;
                        return GetStoredItem(index);
                    }

                    hasHint = _hasVisibleHint;
                }

                if (!hasHint)
                {
                    // Started without waiting. Errors are logged inside LoadDataPageAsync.
                    _ = LoadDataPageAsync(index);
                }

                // If the provider completed synchronously, the page is already stored and the real
                // item is returned. Otherwise the placeholder is returned and a Replace
                // notification follows later.
                lock (_stateLock)
                {
                    return GetStoredItem(index);
                }
            }
            set => throw new NotSupportedException();
        }

        object IList.this[int index]
        {
            get => this[index];
            set => throw new NotSupportedException();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            ValidateCopyTarget(array, arrayIndex);
            lock (_stateLock)
            {
                for (var i = 0; i < Count; i++)
                {
                    // Unloaded rows are copied as the placeholder.
                    array[arrayIndex + i] = GetStoredItem(i);
                }
            }
        }

        public void CopyTo(Array array, int index)
        {
            ValidateCopyTarget(array, index);
            lock (_stateLock)
            {
                for (var i = 0; i < Count; i++)
                {
                    array.SetValue(GetStoredItem(i), index + i);
                }
            }
        }

        private void ValidateCopyTarget(Array array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }

            if (array.Rank != 1)
            {
                throw new ArgumentException("Multi-dimensional array is not supported.", nameof(array));
            }

            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            if (array.Length - index < Count)
            {
                throw new ArgumentException("Destination array is not long enough to copy all exist number of items.", nameof(array));
            }
        }

        public void Add(T item) => throw new NotSupportedException();

        public int Add(object value) => throw new NotSupportedException();

        public void Clear() => throw new NotSupportedException();

        public void Insert(int index, T item) => throw new NotSupportedException();

        public void Insert(int index, object value) => throw new NotSupportedException();

        public bool Remove(T item) => throw new NotSupportedException();

        public void Remove(object value) => throw new NotSupportedException();

        public void RemoveAt(int index) => throw new NotSupportedException();

        /// <summary>
        /// The placeholder never matches. The scan follows set enumeration order, which is not
        /// guaranteed to find the lowest index when an item appears more than once.
        /// </summary>
        private int IndexOfCore(T item)
        {
            if (item == null || ReferenceEquals(item, Placeholder))
            {
                return -1;
            }

            lock (_stateLock)
            {
                foreach (var index in _loadedIndices)
                {
                    if (EqualityComparer<T>.Default.Equals(GetStoredItem(index), item))
                    {
                        return index;
                    }
                }
            }

            return -1;
        }

        private async Task LoadDataPageAsync(int index)
        {
            try
            {
                await EnsurePageFetchedAsync(GetPageStart(index), CancellationToken.None);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "LoadDataPageAsync failed.");
            }
        }

        /// <summary>
        /// Turns any index into its page start and returns an already completed task when every row
        /// of that page is loaded.
        /// </summary>
        private Task EnsurePageFetchedAsync(int start, CancellationToken cancellationToken)
        {
            if (Count == 0)
            {
                return Task.CompletedTask;
            }

            var pageStart = GetPageStart(Math.Max(0, start));
            if (pageStart >= Count)
            {
                return Task.CompletedTask;
            }

            TaskCompletionSource<object> pageTcs;
            lock (_stateLock)
            {
                if (IsPageResident(pageStart))
                {
                    return Task.CompletedTask;
                }

                if (_pendingPageFetches.TryGetValue(pageStart, out var pendingTask))
                {
                    return pendingTask;
                }

                // The task is registered before the fetch starts, so a fetch that finishes
                // synchronously still finds and removes its own entry.
                pageTcs = new TaskCompletionSource<object>();
                _pendingPageFetches[pageStart] = pageTcs.Task;
            }

            // The fetch uses the first caller's token. Later callers of the same page share its
            // outcome, including a cancellation.
            _ = FetchPageAndStoreAsync(pageStart, cancellationToken, pageTcs);
            return pageTcs.Task;
        }

        private async Task FetchPageAndStoreAsync(int start, CancellationToken cancellationToken, TaskCompletionSource<object> pageTcs)
        {
            try
            {
                // The last page is shortened to the rows left; e.g. Count 250, PageSize 100 and
                // start 200 give 50.
                var itemsToFetch = Math.Min(PageSize, Count - start);
                await FetchAndStoreRangeAsync(start, itemsToFetch, cancellationToken);
                pageTcs.TrySetResult(null);
            }
            catch (Exception ex)
            {
                if (ex is not OperationCanceledException)
                {
                    Logger.Error(ex, "Page fetch failed");
                }

                pageTcs.TrySetException(ex);
            }
            finally
            {
                lock (_stateLock)
                {
                    // The entry is removed only if it is still this fetch's task, because
                    // ResetProvider may have cleared the map and a new fetch may have registered
                    // the same page start.
                    if (_pendingPageFetches.TryGetValue(start, out var existingTask) && ReferenceEquals(existingTask, pageTcs.Task))
                    {
                        _pendingPageFetches.Remove(start);
                    }
                }
            }
        }

        private void EvictStaleCachedPages()
        {
            lock (_stateLock)
            {
                // Nothing is evicted while the whole list fits in the cap or the loaded rows do
                // not exceed it.
                if (Count <= _maxCachedRows || _loadedIndices.Count <= _maxCachedRows)
                {
                    return;
                }

                // Pages within two pages of the visible range are kept. Before any hint,
                // _visibleCount is int.MaxValue, so every page is protected and nothing is
                // evicted.
                var protectedStart = _visibleStart - (long)2 * PageSize;
                var protectedEnd = (long)_visibleStart + _visibleCount + (long)2 * PageSize;

                var candidateStarts = _pageAccessOrder
                    .OrderBy(pair => pair.Value)
                    .Select(pair => pair.Key)
                    .ToList();

                // Oldest pages go first until the loaded count is at or under the cap; e.g. cap
                // 30000 and 30100 loaded rows with PageSize 100 evict one unprotected page.
                foreach (var pageStart in candidateStarts)
                {
                    if (_loadedIndices.Count <= _maxCachedRows)
                    {
                        break;
                    }

                    if (pageStart >= protectedStart && pageStart < protectedEnd)
                    {
                        continue;
                    }

                    var pageEnd = Math.Min(pageStart + PageSize, Count);
                    for (var i = pageStart; i < pageEnd; i++)
                    {
                        if (_loadedIndices.Remove(i))
                        {
                            ClearLoadedItem(i);
                        }
                    }

                    _pageAccessOrder.Remove(pageStart);
                }
            }
        }

        /// <summary>
        /// Returns false and an empty range when the clamped start lies at or past Count. A count
        /// that reaches past the end is cut to Count.
        /// </summary>
        private bool TryClampRange(int startOffset, int count, out int start, out int end)
        {
            start = Math.Max(0, startOffset);
            if (Count == 0 || start >= Count)
            {
                end = start;
                return false;
            }

            end = (int)Math.Min(Count, (long)start + count);
            return end > start;
        }

        /// <summary>
        /// Expects a page start. Rows past Count are not checked, so a short last page counts as
        /// resident once its existing rows are loaded.
        /// </summary>
        private bool IsPageResident(int start)
        {
            var end = Math.Min(start + PageSize, Count);
            for (var i = start; i < end; i++)
            {
                if (!_loadedIndices.Contains(i))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fetch pages follow PageSize, not the 4096-slot storage chunks; e.g. PageSize 100 maps
        /// index 257 to 200.
        /// </summary>
        private int GetPageStart(int index) => (index / PageSize) * PageSize;

        private void EnsureIndexInRange(int index)
        {
            if (index < 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        /// <summary>
        /// Called outside the lock, on whichever thread runs the fetch continuation or the calling
        /// method.
        /// </summary>
        protected virtual void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
