/*
 * Adapts a fixed item count and a caller-supplied fetch function to IAsyncRangeItemsProvider, so
 * paged data can be served without a dedicated provider class; each range request goes straight to
 * the delegate along with its cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Views.HighPerformanceList
{
	public sealed class DelegateAsyncRangeItemsProvider<T> : IAsyncRangeItemsProvider<T>
		where T : class
	{
		private readonly Func<int, int, CancellationToken, Task<IReadOnlyList<T>>> fetchRange;
		private readonly int count;

		public DelegateAsyncRangeItemsProvider(int count, Func<int, int, CancellationToken, Task<IReadOnlyList<T>>> fetchRange)
		{
			// Zero is accepted and means an empty list; the count is fixed for the provider's
			// lifetime.
			if (count < 0) throw new ArgumentOutOfRangeException(nameof(count));
			this.count = count;
			this.fetchRange = fetchRange ?? throw new ArgumentNullException(nameof(fetchRange));
		}

		public int Count => count;

		public Task<IReadOnlyList<T>> FetchRangeAsync(int startIndex, int count, CancellationToken cancellationToken)
		{
			return this.fetchRange(startIndex, count, cancellationToken);
		}
	}
}
