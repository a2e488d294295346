using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Search;

namespace Zenmevel.Core.WebSearch
{
    /// <summary>
    /// Orders a website mode's results: the typed text's item (it has the website's keyword) first,
    /// then the suggestions, each text once.
    /// </summary>
    internal class WebSuggestHistoryService : ISearchFilter
    {
        public Task<List<ISearchItem>> FilterAsync(List<ISearchItem> items, CancellationToken cancellationToken)
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var ordered = items.OfType<WebSearchItem>().Where(i => i.Keyword != null)
                .Concat(items.OfType<WebSearchItem>().Where(i => i.Keyword == null));
            return Task.FromResult(ordered.Where(i => seen.Add(i.Query ?? "")).ToList<ISearchItem>());
        }
    }
}
