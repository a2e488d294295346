/*
 * Finds launchable programs for a query by matching the query text against file base names in the
 * file index. Only .exe, .lnk, .bat and .cmd files inside a fixed list of desktop, Start Menu and
 * Quick Launch folders are searched. The constructor builds that folder list once. Each Search
 * call then builds a new matcher and index request, awaits the index, and merges hits that share a
 * file name into keyword search items.
 */
using Zenmevel.Common;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.StringMatcher;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Search
{
    internal class FolderSearchProvider : ISearchProvider
    {
        private SearchFilterOptions filterOptions;
        private readonly FileSearchEngine file_indexer;
        private List<string> priority_folder_paths = new List<string>();

        public FolderSearchProvider(SearchFilterOptions filterOptions, FileSearchEngine file_indexer)
        {
            this.filterOptions = filterOptions;
            this.file_indexer = file_indexer;

            priority_folder_paths.Add(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));
            priority_folder_paths.Add(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDesktopDirectory));
            priority_folder_paths.Add(System.Environment.GetFolderPath(System.Environment.SpecialFolder.StartMenu));
            priority_folder_paths.Add(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonStartMenu));
            // The Quick Launch folder is built under the roaming application data folder as
            // Microsoft\Internet Explorer\Quick Launch.
            var quickLaunchPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            quickLaunchPath = Path.Combine(quickLaunchPath, "Microsoft");
            quickLaunchPath = Path.Combine(quickLaunchPath, "Internet Explorer");
            quickLaunchPath = Path.Combine(quickLaunchPath, "Quick Launch");
            priority_folder_paths.Add(quickLaunchPath);
        }

        public async Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
        {
            // A query that starts with a dot yields an empty list without querying the index.
            if (query.Query.StartsWith("."))
            {
                return new List<ISearchItem>();
            }

            var matcher = new PinyinStringMatcher(query.Query);
            var param = new PathDbSearchParam
            {
                StringMatcher = matcher,
                UseMatchScore = true,
                OnlyMatchBaseName = true,
                FileExtensions = "exe;lnk;bat;cmd",
                PriorFolders = priority_folder_paths,
                OnlySearchInPriorFolders = true,
                CancellationToken = cancellationToken,
                SearchFolders = false
            };
            param.MaxResults = 100;
            // The token passed with the request comes from the session for this provider instance.
            var results = await file_indexer.SearchPathDb(param, session.GetTokenFor(this));
            // Hits are grouped by full file name, so Foo.lnk on both the desktop and the Start
            // Menu becomes one item titled Foo. It takes the first hit's path and match score and
            // lists every hit's path.
            return results.GroupBy(result => result.FileName).Select(group =>
            {
                var first = group.First();
                return new KeywordSearchItem(first.Path, Path.GetFileNameWithoutExtension(first.FileName), query.Query, group.Select(result => result.Path))
                {
                    MatchScore = first.MatchScore,
                    StringMatcher = matcher
                };
            }).ToList<ISearchItem>();
        }
    }
}
