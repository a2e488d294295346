/*
 * Contract for a list that loads its items in pages. Callers can ensure or prefetch ranges and ask
 * whether a range is loaded or what fraction of it is loaded. They can also pass a visible-range
 * hint, read a PageSize and a PlaceholderItem object, and get an event when the list becomes fully
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Views.HighPerformanceList
{
    public interface IAsyncRangeLoadable
    {
        int Count { get; }

        int PageSize { get; }

        object PlaceholderItem { get; }

        Task EnsureRangeFetchedAsync(int startOffset, int count, CancellationToken cancellationToken = default);

        Task PrefetchPagesAsync(IEnumerable<int> pageStarts, CancellationToken cancellationToken = default);

        bool IsRangeLoaded(int startOffset, int count);

        double GetLoadedRatioInRange(int startOffset, int count);

        void UpdateVisibleRangeHint(int startIndex, int count);

        bool IsFullyLoaded { get; }

        event EventHandler BecameFullyLoaded;
    }
}
