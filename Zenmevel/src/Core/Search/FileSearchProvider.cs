/*
 * Searches a history path database for file paths that match a query, for one search session.
 * Search parses the query with the enabled filters and returns no items when the query uses
 * date-modified or size filters, or when it matches nothing. Otherwise it swaps in a pinyin-aware
 * matcher, caps the result count and awaits the shared prior-folder task. It then wraps each
 * database result in a FileSystemSearchItem.
 */
using Zenmevel.Common;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.History;
using Zenmevel.Core.StringMatcher;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Search
{
    internal class FileSearchProvider : ISearchProvider
    {
        private readonly IHistoryPathDatabase historyPathDatabase;
        private readonly Task<string> prior_folder_task;
        private readonly int max_results_total;
        private readonly FileSearchSettings file_search_settings;

        public FileSearchProvider(IHistoryPathDatabase historyPathDatabase, Task<string> prior_folder_task, int max_results_total, FileSearchSettings file_search_settings)
        {
            this.historyPathDatabase = historyPathDatabase;
            this.prior_folder_task = prior_folder_task;
            this.max_results_total = max_results_total;
            this.file_search_settings = file_search_settings;
        }

        public async Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
        {
            var searchParam = FileSearchPlanner.CreateSearchParam(query.Query, file_search_settings.EnabledSearchFilters, null, null);
            // Returns an empty list for date or size bounds as well as for queries the planner
            // marks as matching nothing.
            if (searchParam.MatchesNothing || searchParam.DateModifiedRange.HasValue || searchParam.SizeMin.HasValue || searchParam.SizeMax.HasValue)
            {
                return new List<ISearchItem>();
            }

            // The matcher is rebuilt from the parsed query text, and the same instance is given to
            // every result item.
            var matcher = new PinyinStringMatcher(searchParam.StringMatcher.Query);
            searchParam.StringMatcher = matcher;
            searchParam.CancellationToken = cancellationToken;
            searchParam.MaxResults = max_results_total;
            // Match scoring is used only when there is query text; an empty or null query gets no
            // scoring.
            searchParam.UseMatchScore = !string.IsNullOrEmpty(matcher.Query);

            // The same task is awaited on every search, so once it has completed each later call
            // gets its result at once.
            var priorFolder = await prior_folder_task;
            // The prior folder fills in only when the query set no prior folders of its own.
            if (searchParam.PriorFolders == null && priorFolder != null)
            {
                searchParam.PriorFolders = new List<string> { priorFolder };
            }
            var results = historyPathDatabase.SearchPathDb(searchParam);
            return results.Select(result =>
                        new FileSystemSearchItem(result, query.Query)
                        {
                            SecondaryText = priorFolder,
                            StringMatcher = matcher
                        }).ToList<ISearchItem>();
        }
    }
}
