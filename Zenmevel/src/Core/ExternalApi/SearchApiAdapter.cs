/*
 * Exposes a FileSearchEngine through ISearchResultsSource by passing each call straight to the
 * engine: SearchAsync runs a scored search and GetSearchResults reads a slice of results for the
 * same session token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.Search;
using Zenmevel.Common;

namespace Zenmevel.Core.ExternalApi;

internal class SearchApiAdapter : ISearchResultsSource
{
	private readonly FileSearchEngine searchEngine;

	public SearchApiAdapter(FileSearchEngine fileSearchCore)
	{
		searchEngine = fileSearchCore;
	}

	public Task<SearchResultsSummary?> SearchAsync(PathDbSearchParam searchParam, SearchSessionToken searchSessionToken)
	{
		return searchEngine.SearchByScore(searchParam, searchSessionToken);
	}

	public Task<List<PathDbSearchResult>> GetSearchResults(SearchSessionToken searchSessionToken, int Offset, int Count)
	{
		// The fourth argument is always false here, so callers of this adapter cannot change it.
		return searchEngine.GetSearchResults(searchSessionToken, Offset, Count, false);
	}
}
