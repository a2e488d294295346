/*
 * Streams the path and size of selected search results by grouping selected indices into windows
 * and fetching one result page per window. EnumerateWindowsAsync walks the selection snapshot and
 * closes a window once an index lies MaxFetchGap or more past the window's first index.
 * BuildWindowAsync fetches the span of each window. EnumerateAsync maps indices to page offsets,
 * skips deleted or missing entries and stops after maxCount yields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Common;

namespace Zenmevel.Core.FileSearchWindow
{
    public sealed class SelectedFileSet : ISelectedFileSet
    {
        /// <summary>
        /// For rising indices, a window's fetch asks for at most this many results.
        /// </summary>
        private const int MaxFetchGap = 512;
        private readonly SelectionSnapshot _selectedIndices;
        private readonly SearchResultPageFetcher _fetchPage;

        internal SelectedFileSet(SelectionSnapshot selectedIndices, SearchResultPageFetcher fetchPage)
        {
            _selectedIndices = selectedIndices ?? throw new ArgumentNullException(nameof(selectedIndices));
            _fetchPage = fetchPage ?? throw new ArgumentNullException(nameof(fetchPage));
        }

        public int Count => _selectedIndices.Count;

        public IAsyncEnumerable<SelectedFileEntry> EnumerateAsync(CancellationToken cancellationToken)
            => EnumerateAsync(int.MaxValue, cancellationToken);

        public async Task<IReadOnlyList<SelectedFileEntry>> MaterializeAsync(int maxCount, CancellationToken cancellationToken)
        {
            if (maxCount < 0)
                throw new ArgumentOutOfRangeException(nameof(maxCount));

            // Capacity is capped so that a large maxCount, such as int.MaxValue, does not
            // preallocate a huge list.
            var entries = new List<SelectedFileEntry>(Math.Min(maxCount, 1024));
            // Returning here avoids any page fetch, since the limit check in EnumerateAsync runs
            // only after the first entry is yielded.
            if (maxCount == 0)
                return entries;

            await foreach (var entry in EnumerateAsync(maxCount, cancellationToken).ConfigureAwait(false))
                entries.Add(entry);

            return entries;
        }

        private async IAsyncEnumerable<SelectedFileEntry> EnumerateAsync(
            int maxCount,
            [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
        {
            var yielded = 0;
            await foreach (var window in EnumerateWindowsAsync(cancellationToken).ConfigureAwait(false))
            {
                var page = window.Results;
                foreach (var selectedIndex in window.Ids)
                {
                    var offset = selectedIndex - window.Start;
                    // A fetcher may return fewer results than requested, and an index below the
                    // window start gives a negative offset; both are skipped rather than indexed.
                    if (offset < 0 || offset >= page.Count)
                        continue;

                    var pageEntry = page[offset];
                    if (pageEntry.IsDeleted)
                        continue;

                    yield return new SelectedFileEntry(pageEntry.Path, pageEntry.Size.HasValue ? (long?)ClampUIntToInt64(pageEntry.Size.Value) : null);

                    yielded++;
                    // Only yielded entries count toward maxCount, so deleted or missing entries do
                    // not use up the limit.
                    if (yielded >= maxCount)
                        yield break;
                }
            }
        }

        private async IAsyncEnumerable<FetchedPage> EnumerateWindowsAsync(
            [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
        {
            int windowFirstIndex = -1;
            List<int> windowIndexes = null;

            foreach (var selected in _selectedIndices.EnumerateSelected())
            {
                // Cancellation is checked per selected index, so a long selection stops before any
                // further page fetch.
                cancellationToken.ThrowIfCancellationRequested();
                if (windowIndexes == null)
                {
                    windowFirstIndex = selected;
                    windowIndexes = [selected];
                    continue;
                }

                // Example: indices 10, 20 and 600 form a window at 10 holding 10 and 20, fetched
                // as 11 results, and a second window at 600 fetching 1 result.
                if (selected - windowFirstIndex < MaxFetchGap)
                {
                    windowIndexes.Add(selected);
                    continue;
                }

                // The finished window is fetched and yielded before the index that exceeded the
                // gap starts a new window.
                yield return await BuildWindowAsync(windowFirstIndex, windowIndexes, cancellationToken).ConfigureAwait(false);
                windowFirstIndex = selected;
                windowIndexes = [selected];
            }

            // Flushes the last open window; an empty selection leaves windowIndexes null and
            // fetches nothing.
            if (windowIndexes != null && windowIndexes.Count > 0)
                yield return await BuildWindowAsync(windowFirstIndex, windowIndexes, cancellationToken).ConfigureAwait(false);
        }

        private async Task<FetchedPage> BuildWindowAsync(
            int firstIndex,
            List<int> selectedIndexes,
            CancellationToken cancellationToken)
        {
            // The page runs from the window's first index through its last, so unselected indices
            // in between are fetched too.
            var pageCount = selectedIndexes[selectedIndexes.Count - 1] - firstIndex + 1;
            var page = await _fetchPage(firstIndex, pageCount, cancellationToken).ConfigureAwait(false);
            return new FetchedPage(page, selectedIndexes.ToArray(), firstIndex);
        }

        private readonly struct FetchedPage
        {
            public FetchedPage(List<PathDbSearchResult> results, IReadOnlyList<int> ids, int start)
            {
                Results = results;
                Ids = ids;
                Start = start;
            }

            public List<PathDbSearchResult> Results { get; }

            public IReadOnlyList<int> Ids { get; }

            public int Start { get; }
        }

        private static long ClampUIntToInt64(ulong value)
        {
            // Sizes above long.MaxValue saturate instead of wrapping to negative values on the
            // cast.
            return value > long.MaxValue ? long.MaxValue : (long)value;
        }
    }
}
