/*
 * Two-step search contract: SearchAsync runs a query tied to a session token and returns a
 * summary, then GetSearchResults reads a window of that token's results by offset and limit.
 */
using Zenmevel.Common;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.Search;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zenmevel.Core.ExternalApi
{
    using System.Collections.Generic;

    interface ISearchResultsSource
    {
        Task<SearchResultsSummary> SearchAsync(PathDbSearchParam param, SearchSessionToken token);
        Task<List<PathDbSearchResult>> GetSearchResults(SearchSessionToken token, int offset, int limit);
    }
}
