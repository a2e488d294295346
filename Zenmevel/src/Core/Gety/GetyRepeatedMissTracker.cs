/*
 * Detects a run of failed searches. Each settled search reports whether it found anything, and
 * consecutive misses on related queries are kept in a list that any hit or blank query clears.
 * IsRepeatedMiss then counts how many of those misses fall within the last two minutes. Both
 * methods lock the same object, so they can be called from different threads.
 */
using System;
using System.Collections.Generic;

namespace Zenmevel.Core.Gety
{
    public class GetyRepeatedMissTracker
    {
        private static readonly TimeSpan SessionWindow = TimeSpan.FromMinutes(2);
        private const int RequiredMisses = 3;

        private readonly object _syncRoot = new object();
        private readonly List<(DateTime At, string Query)> _misses = new List<(DateTime At, string Query)>();

        public void RecordSettledSearch(string query, bool hasResults, DateTime now)
        {
            lock (_syncRoot)
            {
                if (hasResults || string.IsNullOrWhiteSpace(query))
                {
                    _misses.Clear();
                    return;
                }

                query = query.Trim();

                // Repeating the last query, trimmed and compared ignoring case, only refreshes its
                // timestamp, so searching "foo" three times leaves one entry and never reports a
                // repeated miss.
                if (_misses.Count > 0 && string.Equals(_misses[_misses.Count - 1].Query, query, StringComparison.OrdinalIgnoreCase))
                {
                    _misses[_misses.Count - 1] = (now, query);
                    return;
                }

                // A query that AreSimilarQueries rejects starts a new chain; "tax report" after
                // "tax form" shares the term "tax", so it is appended instead.
                if (_misses.Count > 0 && !AreSimilarQueries(_misses[_misses.Count - 1].Query, query))
                {
                    _misses.Clear();
                }

                _misses.Add((now, query));
            }
        }

        public bool IsRepeatedMiss(DateTime now)
        {
            lock (_syncRoot)
            {
                // Old entries are skipped, not removed. With misses at 0s, 60s and 150s and now at
                // 170s, the cutoff is 50s, so only two count and the result is false.
                var cutoff = now - SessionWindow;
                var count = 0;
                foreach (var miss in _misses)
                {
                    if (miss.At >= cutoff)
                    {
                        count++;
                    }
                }

                return count >= RequiredMisses;
            }
        }

        /// <summary>
        /// Queries count as related if they share a whitespace-separated term, ignoring case, or if
        /// the characters kept by IsCjkCharacter share any two-character run.
        /// </summary>
        internal static bool AreSimilarQueries(string previous, string current)
        {
            var previousTerms = NormalizedTerms(previous);
            var currentTerms = NormalizedTerms(current);
            if (previousTerms.Overlaps(currentTerms))
            {
                return true;
            }

            return SharesRun(InformativeText(previous), InformativeText(current), 2);
        }

        /// <summary>
        /// Packs the qualifying characters to the front of the copied array in place and returns
        /// that prefix.
        /// </summary>
        private static string InformativeText(string text)
        {
            var chars = text.ToCharArray();
            var count = 0;
            foreach (var c in chars)
            {
                if (GetyContentIntentClassifier.IsCjkCharacter(c))
                {
                    chars[count++] = c;
                }
            }

            return new string(chars, 0, count);
        }

        private static HashSet<string> NormalizedTerms(string text)
        {
            var terms = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var term in text.Split(new[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries))
            {
                terms.Add(term);
            }

            return terms;
        }

        private static bool SharesRun(string a, string b, int length)
        {
            if (a.Length < length || b.Length < length)
            {
                return false;
            }

            for (var i = 0; i <= a.Length - length; i++)
            {
                var chunk = a.Substring(i, length);
                if (chunk.Trim().Length >= length && b.IndexOf(chunk, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
