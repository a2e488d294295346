/*
 * Matches the query synchronously against a list of keyword items and hands each match to a
 * subclass through CreateKeywordItem, which may still return null to drop it. Disabled items and
 * items with no keyword are skipped, and nulls are removed before the list is returned.
 */
using Zenmevel.Core.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Search
{
    internal abstract class KeywordSearchProvider : ISearchProvider
    {
        private readonly List<IKeywordItem> keywordItems;

        protected abstract ISearchItem CreateKeywordItem(IKeywordItem keywordItem, string keyword, string argument);

        protected KeywordSearchProvider(List<IKeywordItem> keywordItems)
        {
            this.keywordItems = keywordItems;
        }

        public Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
        {
            var queryText = query.Query;
            return Task.FromResult(keywordItems
                .Select(keywordItem =>
                {
                    if (!keywordItem.Enabled)
                    {
                        return null;
                    }

                    if (string.IsNullOrEmpty(keywordItem.Keyword))
                    {
                        return null;
                    }

                    // Prefix case: a query that begins the keyword, such as "go" for keyword
                    // "google", is passed as the keyword with no argument. An empty query matches
                    // every enabled keyword.
                    if (keywordItem.Keyword.StartsWith(queryText, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        return CreateKeywordItem(keywordItem, queryText, null);
                    }
                    else if (queryText.StartsWith(keywordItem.Keyword, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        // For keyword "g", the query "g cats" yields the argument "cats", while
                        // "gx" is rejected because the keyword must be followed by a space.
                        if (queryText[keywordItem.Keyword.Length] != ' ')
                        {
                            return null;
                        }
                        var argument = queryText.Substring(keywordItem.Keyword.Length + 1);
                        return CreateKeywordItem(keywordItem, keywordItem.Keyword, argument);
                    }

                    return null;
                })
                .Where(item => item is object).ToList<ISearchItem>());
        }
    }
}
