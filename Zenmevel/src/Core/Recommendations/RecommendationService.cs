/*
 * Fetches recommendation candidates from the file search engine: files modified within a time
 * window, only in the given folders, newest first. A search session token ties the sorted search
 * to the later page fetch and is always released in the finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Common;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.Search;

namespace Zenmevel.Core.Recommendations
{
    internal sealed class RecommendationService : IRecommendationRanker
    {
        private readonly FileSearchEngine _pathDb;

        public RecommendationService(FileSearchEngine pathDb)
        {
            _pathDb = pathDb;
        }

        public async Task<IReadOnlyList<IndexedFile>> QueryRecentFilesAsync(
            IReadOnlyList<string> folders,
            TimeSpan maxAge,
            string fileExtensionFilter,
            int maxResults,
            DateTime now,
            CancellationToken cancellationToken)
        {
            // No folders or a non-positive limit returns an empty list without starting a search.
            if (folders == null || folders.Count == 0 || maxResults <= 0)
                return new List<IndexedFile>();

            var token = new SearchSessionToken();
            try
            {
                // The window ends at now and starts maxAge earlier; with now at 12:00 and maxAge
                // of two hours, files modified from 10:00 to 12:00 qualify.
                var end = new DateTimeOffset(now);
                var searchParam = new PathDbSearchParam
                {
                    MaxResults = maxResults,
                    PriorFolders = folders.ToList(),
                    OnlySearchInPriorFolders = true,
                    SearchFiles = true,
                    SearchFolders = false,
                    DateModifiedRange = (end - maxAge, end),
                    FileExtensions = fileExtensionFilter,
                    CancellationToken = cancellationToken
                };

                // The sorted search must finish before GetSearchResults, which pages from the same
                // token's session.
                SearchResultsSummary summary = await _pathDb.SearchSorted(
                    searchParam,
                    token,
                    SortBy.DateModified,
                    ListSortDirection.Descending).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                // At most maxResults items are requested, even if the engine reports more.
                int count = Math.Min(summary.TotalCount, maxResults);
                if (count <= 0)
                    return new List<IndexedFile>();

                var results = await _pathDb.GetSearchResults(token, 0, count, true).ConfigureAwait(false);
                // The engine's time is taken as UTC whatever its Kind, then converted to local
                // time.
                return results
                    .Select(result => new IndexedFile
                    {
                        Path = result.Path,
                        IsFolder = result.IsFolder,
                        IsDeleted = result.IsDeleted,
                        Size = result.Size,
                        DateModified = DateTime.SpecifyKind(result.DateModified, DateTimeKind.Utc).ToLocalTime()
                    })
                    .ToList();
            }
            finally
            {
                token.NotifySessionDisposed();
            }
        }
    }
}
