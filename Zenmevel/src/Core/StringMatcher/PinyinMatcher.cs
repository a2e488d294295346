/*
 * Finds every way a query can match a text by scanning each start position. At each character it
 * first tries a plain folded-char match, then each pinyin reading of the character, and recurses
 * on the rest of the query and text. Matched characters need not be adjacent, because the
 * remainder is tried again from every later position. When a PinyinMatch segment is given, element
 * k records how text character k was used. Every result yielded is that same underlying array,
 * overwritten as enumeration continues, so a caller must copy a result before advancing; without a
 * segment, null is yielded once per match.
 */
using Zenmevel.Common;
using System;
using System.Collections.Generic;

namespace Zenmevel.Core.StringMatcher
{
    // 把查询串与文本做拼音匹配：汉字可以按读音首字母、完整读音或（可选）不完整读音匹配，其他字符忽略大小写和变音符号匹配。
    internal class PinyinMatcher
    {
        // 已转为小写并去掉变音符号的查询串。
        private StringStringPiece query;

        // 是否允许不完整的拼音（查询串只是某个读音的前缀）。
        private bool allowIncompletePinyin;
        /// <summary>
        /// The iterators read this lazily, so changing it while a result sequence is being
        /// enumerated affects the remaining results.
        /// </summary>
        public bool AllowIncompletePinyin
        {
            get { return allowIncompletePinyin; }
            set { allowIncompletePinyin = value; }
        }

        public PinyinMatcher(string pattern, bool allowIncomplete = false)
        {
            // The query is folded once here so it can be compared with PinyinData.FoldedChars on
            // the text side; a null pattern throws at ToLower.
            query = new StringStringPiece(StringUtils.RemoveDiacritics(pattern.ToLower()));
            AllowIncompletePinyin = allowIncomplete;
        }

        // 设置匹配结果中第偏移个元素的类型和长度（结果为空时不做任何事）。
        private void SetMatch(ArraySegment<PinyinMatch>? 字符位置的指示, int 偏移, PinyinMatch.MatchType 类型, int len)
        {
            // With a null segment nothing is recorded, and the yielded results can only be counted
            // or tested for existence.
            if (字符位置的指示 == null)
            {
                return;
            }

            int i = 偏移;
            // Offsets are relative to the segment, so offset 0 is the text character currently
            // being matched.
            字符位置的指示.Value.Array[字符位置的指示.Value.Offset + i].Type = 类型;
            字符位置的指示.Value.Array[字符位置的指示.Value.Offset + i].Length = len;
        }

        // 返回从第偏移个元素开始到末尾的段（结果为空时返回空）。
        private ArraySegment<PinyinMatch>? Slice(ArraySegment<PinyinMatch>? 字符位置的指示, int 偏移)
        {
            if (字符位置的指示 == null)
            {
                return default(ArraySegment<PinyinMatch>?);
            }

            // Shifting the segment together with the text keeps element k aligned with text
            // character k; for example, a segment at offset 3 sliced by 2 starts at array index 5
            // with Count reduced by 2.
            return new ArraySegment<PinyinMatch>(字符位置的指示.Value.Array, 字符位置的指示.Value.Offset + 偏移, 字符位置的指示.Value.Count - 偏移);
        }

        // 用文本首字符的一个读音匹配查询串的开头：先按首字母匹配，再按完整读音或不完整读音匹配。
        private IEnumerable<PinyinMatch[]> MatchSyllable(IStringPiece pattern, IStringPiece text, string syllable, ArraySegment<PinyinMatch>? pinyinmatches)
        {
            // A reading is tried only when its first letter equals the next query char.
            if (pattern[0] != syllable[0])
            {
                yield break;
            }

            // 首字母匹配。
            SetMatch(pinyinmatches, 0, PinyinMatch.MatchType.Initial, 1);
            // If the initial alone finishes the query, this reading succeeds; otherwise the
            // remainder is matched against later characters, so gaps are allowed.
            if (pattern.Length == 1)
            {
                yield return pinyinmatches?.Array;
                yield break;
            }

            foreach (var i in MatchFromEachPosition(new SubStringPiece(pattern, 1), new SubStringPiece(text, 1), Slice(pinyinmatches, 1)))
            {
                yield return i;
            }

            // 查询串剩余部分比读音短：只能作为不完整的读音匹配。
            if (pattern.Length < syllable.Length)
            {
                if (AllowIncompletePinyin && new StringStringPiece(syllable).StartsWith(pattern))
                {
                    // Example: with reading "zhong" and remaining query "zh", the whole remainder
                    // is a prefix of the reading, so this char is recorded as IncompletePinyin of
                    // length 2 and the query ends here.
                    SetMatch(pinyinmatches, 0, PinyinMatch.MatchType.IncompletePinyin, pattern.Length);
                    yield return pinyinmatches?.Array;
                }
                yield break;
            }

            // 完整读音匹配。
            if (!pattern.StartsWith(syllable))
            {
                // From here the query is at least as long as the reading and must begin with all
                // of it.
                yield break;
            }

            // Overwrites the Initial entry written above; results already yielded share this array
            // and see the change.
            SetMatch(pinyinmatches, 0, PinyinMatch.MatchType.Pinyin, syllable.Length);
            if (pattern.Length == syllable.Length)
            {
                yield return pinyinmatches?.Array;
                yield break;
            }

            // For example, query "zhongguo" with reading "zhong" consumes five letters and
            // continues with "guo" from the next text character onward.
            foreach (var i in MatchFromEachPosition(new SubStringPiece(pattern, syllable.Length), new SubStringPiece(text, 1), Slice(pinyinmatches, 1)))
            {
                yield return i;
            }
        }

        // 从文本的首字符开始匹配查询串：先按字符本身匹配，再按汉字的各个读音匹配。
        private IEnumerable<PinyinMatch[]> MatchAt(IStringPiece pattern, IStringPiece text, ArraySegment<PinyinMatch>? pinyinmatches)
        {
            // An exhausted text ends this branch without a result, which is how a query longer
            // than the remaining text fails.
            if (text.Length == 0)
            {
                yield break;
            }

            char first = text[0];

            // The plain match does not exclude the pinyin paths below, so one character can
            // produce both a Plain result and pinyin results.
            if (PinyinData.FoldedChars[first] == pattern[0])
            {
                SetMatch(pinyinmatches, 0, PinyinMatch.MatchType.Plain, 1);

                if (pattern.Length == 1)
                {
                    yield return pinyinmatches?.Array;
                    yield break;
                }

                foreach (var 结果集 in MatchFromEachPosition(new SubStringPiece(pattern, 1), new SubStringPiece(text, 1), Slice(pinyinmatches, 1)))
                {
                    yield return 结果集;
                }
            }

            // 不在有拼音数据的范围内。
            if (first < PinyinData.FirstPinyinCode || first > PinyinData.LastPinyinCode)
            {
                yield break;
            }

            // The range check above makes this subtraction non-negative.
            short index = PinyinData.ReadingIndexes[first - PinyinData.FirstPinyinCode];
            if (index == -1)
            {
                // 没有拼音。
                yield break;
            }

            if (index < PinyinData.Syllables.Length)
            {
                // 只有一个读音。
                foreach (var 结果集 in MatchSyllable(pattern, text, PinyinData.Syllables[index], pinyinmatches))
                {
                    yield return 结果集;
                }
            }
            else
            {
                // 多音字，逐个读音匹配。
                foreach (ushort reading in PinyinData.PolyphonicReadings[index - PinyinData.Syllables.Length])
                {
                    // Readings are tried in table order and reuse the same segment, so results
                    // come grouped by reading.
                    foreach (var 结果集 in MatchSyllable(pattern, text, PinyinData.Syllables[reading], pinyinmatches))
                    {
                        yield return 结果集;
                    }
                }
            }
        }

        // 依次从文本的每个位置开始匹配查询串；跳过的位置标记为不匹配。
        public IEnumerable<PinyinMatch[]> MatchFromEachPosition(IStringPiece pattern, IStringPiece text, ArraySegment<PinyinMatch>? pinyinmatches = default(ArraySegment<PinyinMatch>?))
        {
            // An empty text yields nothing; the pattern must be non-empty, since MatchAt reads
            // pattern[0].
            for (int i = 0; i < text.Length; i++)
            {
                foreach (var m in MatchAt(pattern, new SubStringPiece(text, i), Slice(pinyinmatches, i)))
                {
                    yield return m;
                }

                // After every match starting at i has been yielded, position i is marked as
                // skipped, so when later starts are tried, earlier positions read NoMatch with
                // length 0.
                SetMatch(pinyinmatches, i, PinyinMatch.MatchType.NoMatch, 0);
            }
        }

        // 用构造时传入的查询串匹配文本。
        public IEnumerable<PinyinMatch[]> MatchText(IStringPiece text, ArraySegment<PinyinMatch>? pinyinmatches = default(ArraySegment<PinyinMatch>?))
        {
            // Uses the folded query from the constructor; a given segment needs at least
            // text.Length elements, because entries are written by text position.
            foreach (var i in MatchFromEachPosition(query, text, pinyinmatches))
            {
                yield return i;
            }
        }

        // 用构造时传入的查询串匹配字符串。
        public IEnumerable<PinyinMatch[]> MatchString(string text, ArraySegment<PinyinMatch>? pinyinmatches = default(ArraySegment<PinyinMatch>?))
        {
            foreach (var i in MatchText(new StringStringPiece(text), pinyinmatches))
            {
                yield return i;
            }
        }
    }
}
