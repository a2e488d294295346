/*
 * Finds the first occurrence of a pattern in text with a Boyer-Moore style search. The constructor
 * normalizes the pattern and builds a jump table with one row per distinct pattern character, plus
 * a shared row 0 for every other character. It also fills a lookup that maps every UTF-16 code
 * unit to its row. Find and FindPiece only read these tables: they compare right to left inside
 * each window and shift by the table value.
 */
using System;
using System.Collections.Generic;
using Zenmevel.Common;

namespace Zenmevel.Core.StringMatcher
{
    internal class BoyerMooreSearcher
    {
        /// <summary>
        /// Longer patterns are cut to this many characters before the tables are built, so a match
        /// only checks that prefix.
        /// </summary>
        private const int MaxPatternLength = 50;

        private readonly int patternLength_;

        /// <summary>
        /// Indexed by [row, pattern position]. A value of 0 means the text character matches the
        /// pattern at that position; any other value is how far to move the window right.
        /// </summary>
        private readonly int[,] jumpTable_;

        /// <summary>
        /// One slot per UTF-16 code unit giving its jumpTable_ row. Pattern rows start at 1, so 0
        /// selects the shared row for characters with no row of their own.
        /// </summary>
        private readonly int[] charIndices_ = new int[65536];

        public BoyerMooreSearcher(string pattern)
        {
            pattern = StringUtils.RemoveDiacritics(pattern.ToLower());

            if (pattern.Length > MaxPatternLength)
            {
                pattern = pattern.Substring(0, MaxPatternLength);
            }

            patternLength_ = pattern.Length;
            Position = patternLength_;
            if (patternLength_ < 1)
            {
                throw new ArgumentException();
            }
            var patternChars = new HashSet<char>(pattern);
            jumpTable_ = new int[patternChars.Count + 1, pattern.Length];

            int index = 1;
            foreach (char patternChar in patternChars)
            {
                charIndices_[patternChar] = index++;
            }

            // charJump is the smallest shift that lines a matched suffix up with an equal pattern
            // prefix, or the full length when there is none; for "abab" it is 4 at positions 3 and
            // 2, and 2 at positions 1 and 0.
            int charJump = pattern.Length;
            for (int i = pattern.Length - 1; i >= 0; --i)
            {
                string suffix = pattern.Substring(i + 1);
                if (pattern.StartsWith(suffix, StringComparison.Ordinal))
                {
                    charJump = i + 1;
                }
                jumpTable_[0, i] = charJump;

                foreach (char patternChar in patternChars)
                {
                    int suffixJump = 0;
                    if (patternChar != pattern[i])
                    {
                        // Looks for the last place where this character is followed by the already
                        // matched suffix; for "abab" at position 3, an 'a' is last found at 2,
                        // giving a shift of 1. Such an occurrence always starts before i, so the
                        // shift stays positive.
                        string suffixAndChar = patternChar + suffix;
                        int lastSub = pattern.LastIndexOf(suffixAndChar, StringComparison.Ordinal);
                        if (lastSub >= 0)
                        {
                            suffixJump = i - lastSub;
                        }
                        else
                        {
                            suffixJump = charJump;
                        }
                    }

                    jumpTable_[charIndices_[patternChar], i] = suffixJump;
                }
            }

            // Each character without its own row takes the row of its PinyinData.FoldedChars
            // counterpart, so the text is matched through that mapping instead of being normalized
            // in FindPiece; code 0 is left as is.
            for (int c = 1; c <= 0xFFFF; ++c)
            {
                if (charIndices_[c] != 0)
                    continue;

                char rc = PinyinData.FoldedChars[c];

                charIndices_[c] = charIndices_[rc];
            }
        }

        public int Position { get; set; }

        public int Find(string text)
        {
            return FindPiece(new StringStringPiece(text));
        }

        public int FindPiece<T>(T piece) where T : IStringPiece
        {
            int offset = 0;
            // Texts shorter than the pattern skip the loop and return -1.
            int lastOffset = piece.Length - patternLength_;
            while (offset <= lastOffset)
            {
                for (int i = patternLength_ - 1; i >= 0; --i)
                {
                    // A zero jump that reaches i == 0 means every position matched, so the current
                    // offset is the first match.
                    int jump = jumpTable_[charIndices_[piece[offset + i]], i];
                    if (jump != 0)
                    {
                        offset += jump;
                        break;
                    }
                    if (i == 0)
                    {
                        return offset;
                    }
                }
            }
            return -1;
        }
    }
}
