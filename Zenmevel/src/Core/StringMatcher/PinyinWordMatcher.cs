/*
 * Finds where a normalized query word first matches a text, letting characters outside ASCII match
 * through their pinyin readings. Match and MatchAt call each other recursively: each step consumes
 * one text character and a slice of the query, and the step count is the number of text characters
 * used, with 0 meaning failure. A character with a reading can match by its first letter alone, by
 * its whole syllable, or with AllowPrefix by a query that ends partway through a syllable. The
 * first alternative that succeeds is returned, with no search for a longer or better one.
 */
using System;
using Zenmevel.Common;

namespace Zenmevel.Core.StringMatcher
{
    class PinyinWordMatcher
    {
        StringStringPiece _pieceOfQueryPiece;
        private bool _allowPrefix;

        public bool AllowPrefix
        {
            get => _allowPrefix;
            set => _allowPrefix = value;
        }
        
        public PinyinWordMatcher(string query, bool allowPrefix=false)
        {
            this._pieceOfQueryPiece = new StringStringPiece(Zenmevel.Common.StringUtils.RemoveDiacritics(query.ToLower()));
            this.AllowPrefix = allowPrefix;
        }
        
        /// <summary>
        /// Here piece is the remaining query and rawPiece the remaining text. The query must start
        /// with the syllable's first letter. The initial-only reading is tried before the full
        /// syllable, and a failed initial-only attempt falls through to the full-syllable attempt.
        /// </summary>
        private int MatchAt(IStringPiece rawPiece, IStringPiece piece, string queryChars)
        {
            if (piece[0] == queryChars[0])
            {
                if (piece.Length == 1)
                {
                    return 1;
                }

                int step = Match(new SubStringPiece(piece, 1), new SubStringPiece(rawPiece, 1));
                if (step != 0)
                {
                    return 1 + step;
                }

                // A query shorter than the syllable can only succeed as a syllable prefix, and
                // only when AllowPrefix is set.
                if (piece.Length < queryChars.Length)
                {
                    if (AllowPrefix && new StringStringPiece(queryChars).StartsWith(piece))
                        return 1;
                }
                else if (piece.StartsWith(queryChars))
                {
                    if (piece.Length == queryChars.Length)
                    {
                        return 1;
                    }

                    // After a full syllable, the rest of the query continues at the next text
                    // character.
                    step = Match(new SubStringPiece(piece, queryChars.Length), new SubStringPiece(rawPiece, 1));
                    if (step != 0)
                    {
                        return 1 + step;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns 0 when the text runs out before the query is consumed.
        /// </summary>
        private int Match(IStringPiece piece, IStringPiece rawPiece)
        {
            if (rawPiece.Length == 0)
            {
                return 0;
            }

            char c = rawPiece[0];

            // A character whose folded form equals the query character matches directly, before
            // any reading is considered.
            if (PinyinData.FoldedChars[c] == piece[0])
            {
                if (piece.Length == 1)
                {
                    return 1;
                }

                int step = Match(new SubStringPiece(piece, 1), new SubStringPiece(rawPiece, 1));
                return step == 0 ? 0 : (1 + step);
            }
            else if (c >= 12295 && c <= 40941)
            {
                short index = PinyinData.ReadingIndexes[(c - 12295)];
                if (index == -1)
                {
                    return 0;
                }
                else if (index < PinyinData.Syllables.Length)
                {
                    return MatchAt(rawPiece, piece, PinyinData.Syllables[index]);
                }
                else
                {
                    // Alternative readings are tried in order, and the first one that leads to a
                    // full match is used.
                    foreach (ushort pinyinIndex in PinyinData.PolyphonicReadings[index - PinyinData.Syllables.Length])
                    {
                        int step = MatchAt(rawPiece, piece, PinyinData.Syllables[pinyinIndex]);
                        if (step != 0)
                        {
                            return step;
                        }
                    }
                }
            }
                
            return 0;
        }
        
        /// <summary>
        /// Example with readings "zhong" and "guo" for two text characters: query "zg" matches "z"
        /// as an initial, then "g" completes on the second character, giving (start, 2).
        /// </summary>
        public (int, int) FindFirstMatch(IStringPiece piece)
        {
            for (int i = 0; i < piece.Length; ++i)
            {
                var step = Match(this._pieceOfQueryPiece,
                    new SubStringPiece(piece, i));
                if (step != 0)
                {
                    return (i, step);
                }
            }

            // No start position matched.
            return (-1, 0);
        }
        
        public (int, int) FindFirstMatchIn(string path)
        {
            return FindFirstMatch(new StringStringPiece(path));
        }
    }
}
