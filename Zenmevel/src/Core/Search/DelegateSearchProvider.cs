/*
 * Wraps a single asynchronous function as a search provider. Each Search call passes its query,
 * cancellation token and session unchanged to that function and returns the function's task as it
 * is.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Search {
	internal class DelegateSearchProvider : ISearchProvider {
		/// <summary>
		/// Set only by the constructor; it is the provider's only state.
		/// </summary>
		private Func<SearchQuery, CancellationToken, ISearchSession, Task<List<ISearchItem>>> searchFunc;

		public DelegateSearchProvider(Func<SearchQuery, CancellationToken, ISearchSession, Task<List<ISearchItem>>> searchFunc) {
			this.searchFunc = searchFunc;
		}

		public Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session) {
			return searchFunc (query, cancellationToken, session);
		}
	}
}
