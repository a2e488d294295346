/*
 * Random-access source of T items. It gives a total Count and an async fetch of count items
 * starting at startIndex.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Views.HighPerformanceList
{
    public interface IAsyncRangeItemsProvider<T> where T : class
    {
        int Count { get; }

        Task<IReadOnlyList<T>> FetchRangeAsync(int startIndex, int count, CancellationToken cancellationToken);
    }
}
