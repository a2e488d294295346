/*
 * Scores a list of history items against a PathDbSearchParam and returns the best results. Search
 * first builds a SearchContext once: lowercase extension suffix lists, lowered prior-folder
 * prefixes, exact and negated token lists, and a match-all flag. It then runs SearchRange serially
 * or, through SearchParallel, over contiguous slices that share that read-only context.
 * SearchRange applies the filters in a fixed order, scores the survivors and gives each a sortKey,
 * and Search orders by that key and maps the top MaxResults to PathDbSearchResult. If cancellation
 * is seen in any slice, the result is empty. Items must already have FileName and
 * LowerCaseFolderWithBackslash set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zenmevel.Common;
using Zenmevel.Common.StringMatcher;
using Zenmevel.Core.StringMatcher;

namespace Zenmevel.Core.History
{
    /// <summary>
    /// Fast search for the history path DB. Exclusion, extension, query-token,
    /// scope and folder filters are applied inline while each item is scored,
    /// and results are returned with Path/IsFolder/FileName already filled in.
    /// </summary>
    static class HistorySearcher
    {
        // Below this DB size the items are scored serially. Above it each worker
        // scores a contiguous slice and the results are concatenated afterwards.
        internal const int ParallelThreshold = 1024;

        // Half the logical processors, bounded to 1..4.
        static readonly int ParallelWorkers = Math.Min(4, Math.Max(1, Environment.ProcessorCount / 2));

        public static List<PathDbSearchResult> Search(
            IEnumerable<HistoryPathDBItem> source,
            PathDbSearchParam param,
            Func<HistoryPathDBItem, bool> preExclude = null)
        {
            // Short-circuits before any list copy or context setup.
            if (param.MatchesNothing)
                return new List<PathDbSearchResult>();

            // Avoid a list copy when the caller already passes a materialised collection.
            var items = source as IReadOnlyList<HistoryPathDBItem>
                        ?? source.ToList();

            var context = new SearchContext
            {
                searchParam = param,
                excludePredicate = preExclude,
                fileExtensions = ExtensionLength(param.FileExtensions),
                excludeExtensions = ExtensionLength(param.ExcludeExtensions)
            };

            context.priorFolders = param.PriorFolders?
                .Where(static f => f.Length > 0)
                .Select(static f =>
                {
                    var lowered = f.ToLowerInvariant();
                    if (lowered[lowered.Length - 1] != '\\') lowered += @"\";
                    return lowered;
                })
                .ToList();

            // With no query every remaining item matches.
            context.matchAll = string.IsNullOrEmpty(param.StringMatcher?.Query);

            // Negated exact tokens become excluded substrings and other negated tokens become word
            // matchers; positive exact tokens become required substrings, and positive tokens of
            // other kinds add nothing here.
            if (param.QueryTokens != null)
            {
                foreach (var token in param.QueryTokens)
                {
                    if (token.Negated)
                    {
                        if (token.Kind == SearchQueryTokenKind.Exact)
                            (context.excludedTerms ??= new List<string>()).Add(NormalizeTerm(token.Text));
                        else
                            (context.negatedMatchers ??= new List<IStringMatcher>()).Add(new WordStringMatcher(token.Text));
                    }
                    else if (token.Kind == SearchQueryTokenKind.Exact)
                    {
                        (context.requiredTerms ??= new List<string>()).Add(NormalizeTerm(token.Text));
                    }
                }
            }

            // Parallel only from 1024 items and with more than one worker; on a two-core machine
            // ParallelWorkers is 1, so the search stays serial.
            var allHits = items.Count >= ParallelThreshold && ParallelWorkers > 1
                ? SearchParallel(items, context)
                : SearchRange(items, 0, items.Count, context);

            if (allHits == null)
                return new List<PathDbSearchResult>();

            // The sort is stable, so equal keys keep slice order; MatchScore is reported as 0
            // unless UseMatchScore is set.
            return allHits
                .OrderByDescending(static h => h.sortKey)
                .Take(param.MaxResults)
                .Select(h => new PathDbSearchResult
                {
                    Path = h.Item.Path,
                    IsFolder = h.Item.IsFolder,
                    FileName = h.Item.FileName.GetString(),
                    DateModified = h.Item.AccessTime,
                    MatchScore = param.UseMatchScore ? h.score : 0,
                    InPriorFolder = h.inPriorFolder,
                })
                .ToList();
        }

        static List<ScoredItem> SearchParallel(
            IReadOnlyList<HistoryPathDBItem> items,
            SearchContext context)
        {
            var workers = ParallelWorkers;
            // Ceiling division, e.g. 1025 items over 4 workers gives slices of 257, with the last
            // slice holding 254.
            var chunkSize = (items.Count + workers - 1) / workers;
            var results = new List<ScoredItem>[workers];

            Parallel.For(0, workers, new ParallelOptions
            {
                MaxDegreeOfParallelism = workers
            }, w =>
            {
                var start = w * chunkSize;
                var end = Math.Min(start + chunkSize, items.Count);
                // Each worker writes only its own slot, so the array needs no locking.
                results[w] = SearchRange(items, start, end, context);
            });

            // A null means a worker observed cancellation — return null so the
            // outer Search returns empty without producing partial results.
            if (results.Any(static r => r == null))
                return null;

            // Capacity is the exact total, so concatenation never regrows the list.
            var combined = new List<ScoredItem>(results.Sum(static r => r.Count));
            foreach (var r in results)
                combined.AddRange(r);

            return combined;
        }

        // Per-item scoring loop, called serially or once per worker over a
        // contiguous slice. Returns null if cancellation is observed.
        static List<ScoredItem> SearchRange(
            IReadOnlyList<HistoryPathDBItem> items,
            int start,
            int end,
            SearchContext context)
        {
            var param = context.searchParam;
            var hits = new List<ScoredItem>();

            for (var i = start; i < end; i++)
            {
                // Checked before every item, so cancellation stops a slice mid-way.
                if (param.CancellationToken.IsCancellationRequested)
                    return null;

                var item = items[i];

                if (context.excludePredicate != null && context.excludePredicate(item))
                    continue;

                // With an include list, folders are always dropped and files must end in one of
                // the suffixes.
                if (context.fileExtensions != null && (item.IsFolder || !MatchExtensionLength(item.FileName, context.fileExtensions)))
                    continue;
                // The exclude list applies to files only; folders pass it.
                if (context.excludeExtensions != null && !item.IsFolder && MatchExtensionLength(item.FileName, context.excludeExtensions))
                    continue;

                if (!MatchesQueryTokens(item, context))
                    continue;

                if (item.IsFolder && !param.SearchFolders)
                    continue;
                if (!item.IsFolder && !param.SearchFiles)
                    continue;

                // Drive root is a case-insensitive prefix test on the full path.
                if (!string.IsNullOrEmpty(param.DriveRoot) && !item.Path.StartsWith(param.DriveRoot, StringComparison.InvariantCultureIgnoreCase))
                    continue;

                if (param.FolderPartMatchers != null && !MatchesFolderParts(item, param))
                    continue;

                var hit = new ScoredItem { Item = item };

                var fileName = item.FileName;
                // With OnlyMatchBaseName the matcher sees the shortened form from GetBaseFileName
                // instead of the full name.
                if (param.OnlyMatchBaseName)
                    fileName = fileName.GetBaseFileName();

                if (context.matchAll)
                {
                    hit.score = 1;
                }
                else if (param.UseMatchScore)
                {
                    hit.score = param.StringMatcher.GetMatchScore(fileName);
                }
                else
                {
                    hit.score = param.StringMatcher.Match(fileName) ? 1 : 0;
                }

                // Items with a zero or negative score are dropped.
                if (hit.score <= 0)
                    continue;

                if (context.priorFolders != null)
                {
                    hit.inPriorFolder = IsInPriorFolders(item.LowerCaseFolderWithBackslash, context.priorFolders);
                    // Prior folders only flag hits unless OnlySearchInPriorFolders turns the flag
                    // into a filter.
                    if (param.OnlySearchInPriorFolders && !hit.inPriorFolder)
                        continue;
                }

                if (param.UseMatchScore)
                {
                    hit.sortKey = hit.score;
                }
                else
                {
                    if (hit.inPriorFolder)
                        hit.sortKey = 1L << 40;
                    hit.sortKey |= new DateTimeOffset(item.AccessTime).ToUnixTimeSeconds();
                }

                hits.Add(hit);
            }

            return hits;
        }

        // Negated word tokens reject on the file name; exact tokens are compared
        // against the lower-case, diacritic-free file name.
        static bool MatchesQueryTokens(HistoryPathDBItem item, SearchContext context)
        {
            // Negated word matchers test the raw FileName, before any lowercasing or diacritic
            // removal.
            if (context.negatedMatchers != null)
            {
                foreach (var matcher in context.negatedMatchers)
                {
                    if (matcher.Match(item.FileName))
                        return false;
                }
            }

            // Skips building the normalized name when there are no exact terms.
            if (context.requiredTerms == null && context.excludedTerms == null)
                return true;

            var name = NormalizeTerm(item.FileName.GetString());

            if (context.excludedTerms != null)
            {
                foreach (var term in context.excludedTerms)
                {
                    // Ordinal substring search on the normalized name; the terms were normalized
                    // the same way when the context was built.
                    if (name.IndexOf(term, StringComparison.Ordinal) >= 0)
                        return false;
                }
            }

            if (context.requiredTerms != null)
            {
                foreach (var term in context.requiredTerms)
                {
                    if (name.IndexOf(term, StringComparison.Ordinal) < 0)
                        return false;
                }
            }

            return true;
        }

        static string NormalizeTerm(string text)
        {
            // Lowercases first, then strips diacritics, so "Café" and "CAFE" both become "cafe".
            return StringUtils.RemoveDiacritics(text.ToLowerInvariant());
        }

        // Turns a ';'-separated extension list into lowercase dotted suffixes.
        static List<string> ExtensionLength(string extensions)
        {
            if (string.IsNullOrWhiteSpace(extensions))
                return null;

            // For example " .TXT; md;;txt" yields ".txt" and ".md": blanks are dropped, dots
            // stripped and duplicates removed before the dot is added back.
            var lengths = extensions.Split(';')
                .Select(static e => e.Trim().TrimStart('.').ToLowerInvariant())
                .Where(static e => e.Length > 0)
                .Distinct()
                .Select(static e => @"." + e)
                .ToList();

            // A null list means no extension filter, which SearchRange checks before calling
            // MatchExtensionLength.
            return lengths.Count > 0 ? lengths : null;
        }

        // True if the file name ends with one of the lowercase dotted suffixes.
        static bool MatchExtensionLength(IStringPiece fileName, List<string> extensionLength)
        {
            foreach (var extension in extensionLength)
            {
                if (fileName.Length < extension.Length)
                    continue;

                // Compares only the tail, e.g. for "Report.TXT" and ".txt" the check starts at
                // index 6 and lowers each character.
                var tail = fileName.Length - extension.Length;
                var matched = true;
                for (var i = 0; i < extension.Length; i++)
                {
                    if (char.ToLowerInvariant(fileName[tail + i]) != extension[i])
                    {
                        matched = false;
                        break;
                    }
                }
                if (matched)
                    return true;
            }

            return false;
        }

        // Each folder-part matcher must match the item's folder portion (the
        // lower-case path up to and including its last backslash).
        static bool MatchesFolderParts(HistoryPathDBItem item, PathDbSearchParam param)
        {
            // Every matcher in every group must match, so the groups combine with AND.
            foreach (var partMatchers in param.FolderPartMatchers)
            {
                foreach (var matcher in partMatchers)
                {
                    // A new piece wrapping the same folder string is built for each matcher call.
                    if (!matcher.Match(new StringStringPiece(item.LowerCaseFolderWithBackslash)))
                        return false;
                }
            }

            return true;
        }

        // A candidate matches when its folder portion starts with one of the prior
        // folder prefixes.
        static bool IsInPriorFolders(string folderWithBackslash, List<string> priorFolders)
        {
            foreach (var prior in priorFolders)
            {
                // Because prefixes end in a backslash, "c:\data\" does not match a folder under
                // "c:\database\".
                if (folderWithBackslash.StartsWith(prior))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Built once per Search and only read afterwards, so parallel workers share it without
        /// copying.
        /// </summary>
        sealed class SearchContext
        {
            public PathDbSearchParam searchParam;
            public Func<HistoryPathDBItem, bool> excludePredicate;
            public List<string> fileExtensions;
            public List<string> excludeExtensions;
            public List<IStringMatcher> negatedMatchers;
            public List<string> requiredTerms;
            public List<string> excludedTerms;
            public List<string> priorFolders;
            public bool matchAll;
        }

        struct ScoredItem
        {
            public HistoryPathDBItem Item;
            public int score;
            public bool inPriorFolder;
            /// <summary>
            /// Raw score when UseMatchScore is set; otherwise the prior-folder bit combined with
            /// access time in Unix seconds.
            /// </summary>
            public long sortKey;
        }
    }
}
