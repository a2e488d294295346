using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Search;

namespace Zenmevel.Core.WebSearch
{
    /// <summary>
    /// In a website's own search mode: the item that searches the website for the typed text.
    /// </summary>
    internal class WebSuggestSearchProvider : ISearchProvider
    {
        private readonly WebsiteItem _website;

        public WebSuggestSearchProvider(WebsiteItem website)
        {
            _website = website;
        }

        public Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
        {
            var items = new List<ISearchItem>();
            if (!string.IsNullOrEmpty(query.Query))
                items.Add(new WebSearchItem(_website.Title, _website.Url, _website.Keyword, query.Query, null, _website.Icon));
            return Task.FromResult(items);
        }
    }
}
