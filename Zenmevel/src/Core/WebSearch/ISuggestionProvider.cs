/*
 * Fetches web search suggestion strings for the typed keywords and can be cancelled.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.WebSearch
{
    interface ISuggestionProvider
    {
        Task<List<string>> GetSuggestionsAsync(string keywords, CancellationToken cancellationToken);
    }
}
