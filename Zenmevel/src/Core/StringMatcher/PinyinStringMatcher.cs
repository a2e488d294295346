/*
 * Scores how well a lowercased, diacritic-stripped query matches a piece of text, and which text
 * positions produced the match. ASCII-only text uses plain character matching through
 * per-query-character bit maps. Other text is first run through a pinyin matcher, and each
 * candidate it yields is scored separately, keeping the best. Scoring keeps the better of two
 * results: a word-start-only pass (CalcPerfectScore) and a dynamic program over word boundaries
 * (Memoization). A score of 1 is kept as a last resort for text that matches but scores no better.
 * A score of 0 or less means no match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Zenmevel.Common;
using Zenmevel.Common.StringMatcher;
using Zenmevel.Core.Extensions;

namespace Zenmevel.Core.StringMatcher
{
    internal class PinyinStringMatcher : IStringMatcher
    {
        /// <summary>
        /// Scores start at this value times the query length; every penalty below is subtracted
        /// from that starting value.
        /// </summary>
        private const int FirstLetterMatchScore = 1000;

        private const int NextLetterMatchScore = 100;

        /// <summary>
        /// Charged when a query character matches inside a word, but not directly after the
        /// previous match in that word.
        /// </summary>
        private const int DiscretePinyinPenalty = 400;

        // Large enough
        private const int PlainCharPenalty = 10;
        private const int DiscretePlainCharPenalty = 2;

        private const int PinyinPenalty = 50;
        private const int IncompletePinyinPenalty = 400;

        /// <summary>
        /// One 65536-bit map per query character, indexed by char code; a set bit means that text
        /// character counts as equal to the query character.
        /// </summary>
        private readonly List<BitArray> _queryMap = new List<BitArray>();

        private readonly string _query;

        /// <summary>
        /// DP cell: the best score for having consumed a given number of query characters. When
        /// positions are requested, it also records the text indexes that produced that score.
        /// </summary>
        private struct ScoreCell
        {
            public int Score;
            public BitArray Positions;
        }

        /// <summary>
        /// Null for an empty query; every use is preceded by a Query.Length check.
        /// </summary>
        private PinyinMatcher _darkHorseMatch;

        public string Query => _query;

        public string IncrementalSearchId => "pt_" + Query;

        public PinyinStringMatcher(string query)
        {
            // The query maps, the pinyin matcher and Query all use this normalized form rather
            // than the caller's string.
            query = StringUtils.RemoveDiacritics(query.ToLower());
            InitQueryMap(query);

            _query = query;

            if (Query.Length != 0) _darkHorseMatch = new PinyinMatcher(query, true);
        }

        public bool Match(IStringPiece piece)
        {
            if (Query.Length == 0) return true;

            // Greedy subsequence test: each query character takes the first later text character
            // its map accepts. Example: query "fb" in "foobar" takes f at 0 and b at 3, so j
            // reaches 2 and the test succeeds.
            if (piece.OnlyAscii)
            {
                var j = 0;
                for (int i = 0, length = piece.Length; j < Query.Length && i < length; ++i)
                {
                    if (_queryMap[j][piece[i]]) ++j;
                }

                return j == Query.Length;
            }

            return _darkHorseMatch.MatchText(piece, null).Any();
        }

        public int GetMatchScore(IStringPiece piece)
        {
            return ComputeScore(piece, null);
        }

        public BitArray GetMatchedPosition(IStringPiece piece)
        {
            var matched = new BitArray(piece.Length);
            var score = ComputeScore(piece, matched);

            // Scores of 0 or less, including the int.MinValue returned when no pinyin candidate
            // exists, give null.
            return score > 0 ? matched : null;
        }

        /// <summary>
        /// Plain character matches cost nothing extra; a full pinyin syllable costs 50 and a
        /// partial one 400.
        /// </summary>
        private int GetMatchPenalty(PinyinMatch match)
        {
            if (match.Type == PinyinMatch.MatchType.Pinyin) return PinyinPenalty;
            if (match.Type == PinyinMatch.MatchType.IncompletePinyin) return IncompletePinyinPenalty;
            return 0;
        }

        public int ComputeScore(IStringPiece piece, BitArray matchedPosition)
        {
            if (Query.Length == 0) return Memoization(piece, matchedPosition, null);
            if (piece.OnlyAscii) return Memoization(piece, matchedPosition, null);

            var bestScore = int.MinValue;
            // Scratch bits for one candidate; these are copied into the caller's array only when
            // that candidate beats the best score so far.
            var tempMatched = matchedPosition == null ? null : new BitArray(piece.Length);
            var matches = new PinyinMatch[piece.Length];

            // Dark horse
            foreach (var result in _darkHorseMatch.MatchText(piece, new ArraySegment<PinyinMatch>(matches)))
            {
                tempMatched?.SetAll(false);
                var currentScore = Memoization(piece, tempMatched, result);
                if (currentScore > bestScore)
                {
                    bestScore = currentScore;
                    if (matchedPosition != null)
                    {
                        matchedPosition.SetAll(false);
                        matchedPosition.Or(tempMatched);
                    }
                }
            }

            // Stays int.MinValue if the pinyin matcher yields no candidate.
            return bestScore;
        }

        private int Memoization(IStringPiece piece, BitArray matchedPosition, PinyinMatch[] pinyinMatches)
        {
            // Returns 0 for text that fails the basic match, so scores are never computed for
            // non-matches.
            if (!Match(piece)) return 0;

            var perfectScore = CalcPerfectScore(piece, matchedPosition, pinyinMatches);

            var prevTable = new ScoreCell[Query.Length + 1];
            var currentTable = new ScoreCell[Query.Length + 1];
            // Cell j holds the best score after consuming j query characters. Cell 0 starts at
            // 1000 per query character minus 10 per text character, and cells scoring 0 count as
            // unreachable.
            currentTable[0].Score = FirstLetterMatchScore * Query.Length - PlainCharPenalty * piece.Length;
            if (matchedPosition != null) currentTable[0].Positions = new BitArray(piece.Length);

            // Sentinel, so that any real path to the full query beats it.
            if (Query.Length > 0) currentTable[Query.Length].Score = int.MinValue;

            // Worked example for query "ab" and text "ab": cell 0 is 2000-20=1980. The word-start
            // match of "a" gives cell 1 = 1980-0-100 = 1880. The adjacent "b" then gives cell 2 =
            // 1880-1*2 = 1878. CalcPerfectScore returns 0 here, so 1878 is the result.
            for (int i = 0; i < piece.Length;)
            {
                (currentTable, prevTable) = (prevTable, currentTable);
                // Starting from the previous row means a word that matches nothing leaves every
                // reached state unchanged.
                Array.Copy(prevTable, currentTable, currentTable.Length);

                if (IsSeparator(piece[i]))
                {
                    // When using this function and it contains a character that is in the separator set, Query can only contain this character.
                    // (ex. query: /, ` /` won't match)
                    for (var j = 0; j < Query.Length; j++)
                        if (Query[j] == piece[i])
                        {
                            var prevScore = prevTable[j].Score;

                            // A matching separator consumes one query character and keeps the
                            // previous score, with no word-start or index penalty.
                            MemoizationUpdate(currentTable, j, 1, prevScore, prevTable[j].Positions, i);
                        }

                    ++i;
                    continue;
                }

                // The inner walk is confined to the current word, from i up to the next separator
                // or camel-case boundary.
                var nextSeparator = FindNextSeparator(piece, i);

                // Each reachable state j whose next query character matches this word's first
                // character starts a walk along the word.
                for (var j = Query.Length - 1; j >= 0; --j)
                    if (prevTable[j].Score != 0)
                        if (GetMatch(piece, i, j, pinyinMatches).Length != 0)
                            // dpTable[i][j] != 0 && match(piece, i, j).length() != 0
                            for (int i2 = i, j2 = j; j2 < Query.Length && i2 < nextSeparator; i2++)
                            {
                                var match = GetMatch(piece, i2, j2, pinyinMatches);
                                if (match.Length > 0)
                                {
                                    if (i2 == i)
                                    {
                                        // Letter matches a word's first letter
                                        var currentScore =
                                            prevTable[j2].Score - i2 * DiscretePlainCharPenalty -
                                            NextLetterMatchScore - GetMatchPenalty(match);

                                        MemoizationUpdate(currentTable, j2, match.Length, currentScore,
                                            prevTable[j2].Positions, i2);
                                    }
                                    else if (i2 - i == j2 - j)
                                    {
                                        // Letter matches a word's continuous letter
                                        var currentScore = currentTable[j2].Score - i2 * DiscretePlainCharPenalty -
                                                           GetMatchPenalty(match);

                                        MemoizationUpdate(currentTable, j2, match.Length, currentScore,
                                            currentTable[j2].Positions, i2);
                                    }
                                    else
                                    {
                                        // Letter matches a word's discrete letter
                                        var currentScore = currentTable[j2].Score - i2 * DiscretePlainCharPenalty -
                                                           DiscretePinyinPenalty - GetMatchPenalty(match);

                                        MemoizationUpdate(currentTable, j2, match.Length, currentScore,
                                            currentTable[j2].Positions, i2);
                                    }

                                    // A pinyin match can consume several query characters at once;
                                    // MemoizationUpdate fills every cell it covers.
                                    j2 = j2 + match.Length;
                                }
                                else if (i2 == i)
                                {
                                    break;
                                }
                            }

                // Continues at the next word start, skipping any characters the walk left
                // unmatched.
                i = nextSeparator;
            }

            // The DP result wins only when it is strictly higher than the word-start-only score;
            // in that case it replaces any positions CalcPerfectScore already wrote.
            if (currentTable[Query.Length].Score > perfectScore)
            {
                if (matchedPosition != null)
                {
                    matchedPosition.SetAll(false);
                    matchedPosition.Or(currentTable[Query.Length].Positions);
                }

                return currentTable[Query.Length].Score;
            }

            // CalcPerfectScore has already written its positions.
            if (perfectScore > 0) return perfectScore;

            if (matchedPosition != null)
                ForceSubsequenceMatch(piece, 0, piece.Length, 0, Query.Length, matchedPosition, pinyinMatches);
            // The text passed the basic match but neither scoring pass found a full path. It gets
            // the lowest positive score, with positions from a greedy subsequence scan.
            return 1;
        }

        /// <summary>
        ///     Calcs match score if piece discretely matched.
        /// </summary>
        private int CalcPerfectScore(IStringPiece piece, BitArray matchedPosition, PinyinMatch[] pinyinMatches)
        {
            int i = 0, j = 0;
            // Starts like the DP, then charges the 100 word-start cost once. Each word start tries
            // the next unconsumed query character.
            var currentScore = Query.Length * FirstLetterMatchScore - piece.Length * PlainCharPenalty - NextLetterMatchScore;

            for (; i < Query.Length && j < piece.Length; j = FindNextSeparator(piece, j))
            {
                var match = GetMatch(piece, j, i, pinyinMatches);
                if (match.Length > 0)
                {
                    // matched piece[j, j + match.length)
                    currentScore -= GetMatchPenalty(match);
                    matchedPosition?.Set(j, true);

                    i += match.Length;
                }
                else
                {
                    // Each word start that matches nothing costs 50.
                    currentScore -= PinyinPenalty;
                }
            }

            // Partial coverage scores 0, and any positions it marked are cleared.
            if (i == Query.Length) return currentScore;

            matchedPosition?.SetAll(false);
            return 0;
        }

        /// <summary>
        /// Raises each cell from baseIndex+1 to baseIndex+length to the given score if it is
        /// higher. Each raised cell gets its own copy of the source positions plus matchBitIndex,
        /// so cells never share a BitArray.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void MemoizationUpdate(ScoreCell[] array, int baseIndex, int length, int score, BitArray match,
            int matchBitIndex)
        {
            for (var i = baseIndex + 1; i <= baseIndex + length; ++i)
            {
                if (score > array[i].Score)
                {
                    array[i].Score = score;
                    if (match != null)
                    {
                        array[i].Positions = new BitArray(match);
                        array[i].Positions[matchBitIndex] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Greedy left-to-right scan over the given range that marks each text index where a match
        /// advances the query. If the query is not fully consumed, the range's marks are cleared
        /// and false is returned.
        /// </summary>
        private bool ForceSubsequenceMatch(IStringPiece piece, int pieceStart, int pieceEnd, int queryStart,
            int queryEnd,
            BitArray matchedPosition, PinyinMatch[] pinyinMatches)
        {
            int i = pieceStart, j = queryStart;

            // Find all chars in piece
            for (; j < queryEnd && i < pieceEnd; ++i)
            {
                var match = GetMatch(piece, i, j, pinyinMatches);
                if (match.Length > 0)
                {
                    // matched piece[i, i + match.length)
                    j += match.Length;

                    if (matchedPosition != null) matchedPosition[i] = true;
                }
            }

            if (j == queryEnd) return true;

            matchedPosition?.SetAll(pieceStart, pieceEnd - pieceStart, false);
            return false;
        }

        /// <summary>
        ///     Gets matches at `pieceIndex` start. If pinyinMatches is null, only plain characters are matched.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private PinyinMatch GetMatch(IStringPiece piece, int pieceIndex, int queryIndex, PinyinMatch[] pinyinMatches)
        {
            // Plain mode looks the text character up in the query character's map and yields a
            // length of 1 or 0.
            if (pinyinMatches == null)
            {
                if (_queryMap[queryIndex][piece[pieceIndex]])
                    return new PinyinMatch { Type = PinyinMatch.MatchType.Plain, Length = 1 };

                return new PinyinMatch { Type = PinyinMatch.MatchType.NoMatch, Length = 0 };
            }

            // Pinyin mode ignores queryIndex and returns the candidate's precomputed match at this
            // text index.
            return pinyinMatches[pieceIndex];
        }

        /// <summary>
        /// Space, hyphen, underscore, dot and both slashes delimit words.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool IsSeparator(char c)
        {
            return c == ' ' || c == '-' || c == '_' || c == '.' || c == '\\' || c == '/';
        }

        /// <summary>
        /// Returns the next word start after cursor, or piece.Length if there is none. A word
        /// starts at a separator or at an uppercase letter that is followed by a lowercase letter
        /// or preceded by a non-uppercase one. Example: "XMLParser" from 0 returns 3, because M and
        /// L follow uppercase letters and are not followed by lowercase.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static int FindNextSeparator(IStringPiece piece, int cursor)
        {
            var j = cursor + 1;
            for (; j < piece.Length; ++j)
            {
                var c = piece[j];
                if (IsSeparator(c) || (char.IsUpper(c) &&
                                       (j < piece.Length - 1 && char.IsLower(piece[j + 1])
                                        || !char.IsUpper(piece[j - 1]))))
                    break;
            }

            return j;
        }

        /// <summary>
        /// Each map marks the query character itself and every char code whose FoldedChars entry
        /// equals it, so folded variants of a letter also match.
        /// </summary>
        private void InitQueryMap(string query)
        {
            foreach (var c in query)
            {
                var bitArray = new BitArray(65536);

                bitArray[c] = true;

                for (var j = 0; j < PinyinData.FoldedChars.Length; ++j)
                    if (c == PinyinData.FoldedChars[j])
                        bitArray[j] = true;
                _queryMap.Add(bitArray);
            }
        }
    }
}
