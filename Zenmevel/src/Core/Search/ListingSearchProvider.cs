/*
 * Finds alias entries whose names match the query's words and returns at most maxResults of them,
 * with names that start with the query placed first. The constructor starts loading the alias list
 * once, and every Search awaits that same task, so the list is fetched a single time and reused.
 */
using Zenmevel.Core.HookedLists;
using Zenmevel.Core.StringMatcher;
using Zenmevel.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Search
{
    class ListingSearchProvider : ISearchProvider
    {
        Task<List<IHookedListItem>> _aliasListTask;
        readonly int maxAliasResults;

        public ListingSearchProvider(HookedListBase aliasList, int maxResults)
        {
            maxAliasResults = maxResults;
            _aliasListTask = aliasList.GetItemsAsync();
        }

        public async Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancelToken,
                                                    ISearchSession session)
        {
            var firstMatchResults = new List<ISearchItem>();
            var nonFirstMatchResults = new List<ISearchItem>();

            var stringMatcher = new WordStringMatcher(query.Query);

            var aliasItems = await _aliasListTask;

            foreach (var aliasItem in aliasItems)
            {
                if (!stringMatcher.Match(new StringStringPiece(aliasItem.Name))) continue;

                // A case-insensitive prefix test; such items are pinned and ranked ahead of other
                // matches.
                var isFirstMatch = aliasItem.Name.StartsWith(query.Query, StringComparison.InvariantCultureIgnoreCase);

                var searchItem = new PathSearchItem(aliasItem)
                {
                    IsPinned = isFirstMatch,
                    StringMatcher = stringMatcher
                };

                if (isFirstMatch)
                    firstMatchResults.Add(searchItem);
                else
                    nonFirstMatchResults.Add(searchItem);

                // Once enough prefix matches exist, later items cannot make the cut. With a limit
                // of 3 and query "ab", the names "ab", "xab", "abc" and "abd" stop the loop after
                // "abd" and yield ab, abc, abd.
                if (firstMatchResults.Count >= maxAliasResults)
                    break;
            }

            // Concat keeps prefix matches ahead of other matches before Take trims the list to the
            // limit.
            var results = firstMatchResults.Concat(nonFirstMatchResults).Take(maxAliasResults).ToList();

            return results;
        }

    }
}
