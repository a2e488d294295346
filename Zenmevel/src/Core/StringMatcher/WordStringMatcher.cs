/*
 * Tests whether every space- or tab-separated word of a query occurs in a text. It also marks
 * where each word was found. ASCII-only text is searched for each lowercased, diacritic-stripped
 * word as a literal substring. Other text goes through a PinyinWordMatcher per word, so readings
 * can stand in for characters. Words are checked longest first, and the result needs all words, in
 * any order. A query with no words matches everything.
 */
using System.Collections;
using System;
using System.Linq;
using Zenmevel.Common;
using Zenmevel.Common.StringMatcher;
using Zenmevel.Core.Extensions;

namespace Zenmevel.Core.StringMatcher
{
    class WordStringMatcher : IStringMatcher
    {
        private readonly string _query;
        private BoyerMooreSearcher[] _chunkQueries;
        private PinyinWordMatcher[] _pinyinPlusMatchClusters;

        public WordStringMatcher(string query)
        {
            _query = query;

            // Checked on the raw query, before normalization.
            var anchorAtTheEnd = query.EndsWith(" ") || query.EndsWith("$");

            query = Zenmevel.Common.StringUtils.RemoveDiacritics(query.ToLower());

            _chunkQueries = query
                .Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .OrderByDescending(q => q.Length)
                .Select(q => new BoyerMooreSearcher(q)).ToArray();

            var queries = query.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // Each word keeps its original index so the last typed word can be identified after
            // sorting. That word alone may end partway through a pinyin syllable, unless the query
            // ended with a space or "$".
            _pinyinPlusMatchClusters = queries
                .Select((q, index) => new ValueTuple<string, int>(q, index))
                .OrderByDescending(q => q.Item1.Length)
                .Select(q =>
                    new PinyinWordMatcher(q.Item1, (q.Item2 == queries.Length - 1) && !anchorAtTheEnd))
                .ToArray();
        }

        public string Query => _query;

        public string IncrementalSearchId => "dm_" + Query;

        public bool MatchesText(string path)
        {
            return Match(new StringStringPiece(path));
        }

        public bool Match(IStringPiece piece)
        {
            if (piece.OnlyAscii)
            {
                foreach (var block in _chunkQueries)
                    if (block.FindPiece(piece) == -1)
                        return false;
            }
            else
            {
                foreach (PinyinWordMatcher match in _pinyinPlusMatchClusters)
                {
                    if (match.FindFirstMatch(piece).Item1 == -1)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This matcher gives only a yes/no answer and positions; any score request throws.
        /// </summary>
        public int GetMatchScore(IStringPiece piece)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns null as soon as any word is missing. Otherwise the result is the union of each
        /// word's first match; overlapping words simply set the same bits.
        /// </summary>
        public BitArray GetMatchedPosition(IStringPiece piece)
        {
            BitArray matchedPosition = new BitArray(piece.Length);

            if (piece.OnlyAscii)
            {
                foreach (var block in _chunkQueries)
                {
                    var matched = block.FindPiece(piece);
                    if (matched == -1) return null;

                    // Marks block.Position bits starting at the found index.
                    matchedPosition.SetAll(matched, block.Position, true);
                }
            }
            else
            {
                foreach (PinyinWordMatcher cluster in _pinyinPlusMatchClusters)
                {
                    var (matched, step) = cluster.FindFirstMatch(piece);
                    if (matched == -1) return null;

                    // For pinyin words, step is the number of text characters that the match
                    // consumed.
                    matchedPosition.SetAll(matched, step, true);
                }
            }

            return matchedPosition;
        }
    }
}
