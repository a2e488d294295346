/*
 * Turns a query into web search items for one website by asking a suggestion provider for keywords
 * and wrapping each keyword in an enabled item that carries the website's title, URL and icon. A
 * null or empty query returns an empty list without calling the provider.
 */
using Zenmevel.Core.Search;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace Zenmevel.Core.WebSearch
{
    internal class WebsiteSearchProvider : ISearchProvider
    {
        private readonly WebsiteItem _website;
        private readonly ISuggestionProvider _suggestionProvider;

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public WebsiteSearchProvider(WebsiteItem website, ISuggestionProvider suggestionProvider)
        {
            _website = website;
            _suggestionProvider = suggestionProvider;
        }

        public async Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
        {
            if (string.IsNullOrEmpty(query.Query))
            {
                return new List<ISearchItem>();
            }

            _logger.Debug($"Searching {query.Query} in website");

            // The cancellation token is passed through, and the returned list keeps the order in
            // which the provider gave its keywords.
            var keywords = await _suggestionProvider.GetSuggestionsAsync(query.Query, cancellationToken);

            _logger.Debug(
                $"Got {keywords.Count} results, the first one is {keywords.FirstOrDefault()}");

            return keywords.Select(CreateWebSearchItem).ToList<ISearchItem>();
        }

        /// <summary>
        /// Example: the suggestions "cat" and "car" yield two items with the same website title,
        /// URL and icon, differing only in keyword.
        /// </summary>
        private ISearchItem CreateWebSearchItem(string keyword)
        {
            return new WebSearchItem(_website.Title, _website.Url, null, keyword, null, _website.Icon)
            {
                IsEnabled = true
            };
        }
    }
}
