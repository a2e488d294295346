/*
 * Holds one search's query and its growing result list, along with a cancellation token that fires
 * when the search is disposed. Result batches added after disposal are dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Zenmevel.Core.Search
{
	class ActiveSearch : IDisposable
	{
		private readonly SearchQuery query;
		private readonly List<ISearchItem> results;
		private readonly CancellationTokenSource cancellationSource = new CancellationTokenSource();
		private bool disposed;

		public SearchQuery Query => query;

		public List<ISearchItem> Results => results;

		public CancellationToken SearchCancellation => cancellationSource.Token;

		public event EventHandler ResultsAdded;

		public ActiveSearch(SearchQuery query)
		{
			this.query = query;
			results = new List<ISearchItem>();
		}

		public void Dispose()
		{
			// The flag is set before cancelling, so any later AddResults call returns early
			// instead of touching the list.
			disposed = true;
			cancellationSource.Cancel();
			cancellationSource.Dispose();
		}

		public void AddResults(List<ISearchItem> items)
		{
			if(disposed)
				return;
			// Each new batch goes to the front, so the most recent batch appears first.
			// ResultsAdded is raised with null event args.
			Results.InsertRange(0, items);
			ResultsAdded?.Invoke(this, null);
		}
	}
}
