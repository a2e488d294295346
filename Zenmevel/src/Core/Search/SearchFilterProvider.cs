/*
 * Offers folder completions for enabled search filters. Each filter whose keyword starts with the
 * typed query, compared by case and culture, produces one AutoCompletionSearchItem for the first
 * folder in its semicolon-separated folder list. An empty query matches every filter that has a
 * keyword. When the filter's name differs from that folder path, the name is appended in
 * parentheses to the display name. The finished list is returned as a completed task.
 */
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.StringMatcher;
using Zenmevel.Core.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Search
{
    class SearchFilterProvider : ISearchProvider
    {
        public SearchFilterProvider(FileSearchSettings settings)
        {
            _filters = settings.EnabledSearchFilters;
        }

        private readonly IEnumerable<SearchFilter> _filters;

        public Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancelToken, ISearchSession session)
        {
            var items = new List<ISearchItem>();

            foreach (var keywordedWorkingDir in _filters)
            {
                if (string.IsNullOrEmpty(keywordedWorkingDir.Keyword) ||
                    !keywordedWorkingDir.Keyword.StartsWith(query.Query))
                    continue;

                // Only the first entry is used, so a list such as ";D:\x" yields an empty entry
                // and the filter is skipped.
                var pathItem = keywordedWorkingDir.SearchInFolders?.Split(';')
                    .Select(s => s.Trim()).FirstOrDefault();

                if (string.IsNullOrEmpty(pathItem)) continue;

                var displayName = PathUtils.GetDisplayFileName(pathItem);
                string usedKeywordDisplayName;
                // The comparison ignores case, so a name equal to the path apart from case adds
                // nothing. A name Reports gives "<display name> (Reports)".
                if (!string.IsNullOrEmpty(keywordedWorkingDir.Name) &&
                    !keywordedWorkingDir.Name.Equals(pathItem, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    usedKeywordDisplayName = displayName + " (" + keywordedWorkingDir.Name + ")";
                }
                else
                {
                    usedKeywordDisplayName = displayName;
                }

                items.Add(new AutoCompletionSearchItem(
                    pathItem,
                    usedKeywordDisplayName,
                    query.Query,
                    keywordedWorkingDir.Keyword));
            }

            return Task.FromResult(items);
        }
    }
}
