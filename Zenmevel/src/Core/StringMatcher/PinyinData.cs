/*
 * Loads pinyin reading tables from a binary data file in the application base directory, then
 * builds a per-char folding table covering all 65536 chars; the static constructor does both
 * before any member can be used. To find a character's readings, subtract FirstPinyinCode from its
 * code and index ReadingIndexes with the result. That value selects either one syllable or a row
 * of PolyphonicReadings. FoldedChars lets text characters be compared with a query that was
 * lowercased and stripped of diacritics in the same way.
 */
using Zenmevel.Common;
using System;
using System.Globalization;
using System.IO;

namespace Zenmevel.Core.StringMatcher
{
    // 汉字拼音数据：读音表、多音字表和每个字符的读音下标。
    internal class PinyinData
    {
        // 有拼音数据的字符范围（包括首尾）。
        public const int FirstPinyinCode = 0b0011000000000111; // 〇
        /// <summary>
        /// Callers must keep a char within FirstPinyinCode..LastPinyinCode before subtracting
        /// FirstPinyinCode, because the difference is used directly as a ReadingIndexes index.
        /// </summary>
        public const int LastPinyinCode = 0b1001111111101101;
        // 每个字符转为小写并去掉变音符号后的字符（结果不止一个字符时保持原样）。
        public static char[] FoldedChars = new char[65536];
        // 读音表，每个元素是一个拼音音节。
        public static string[] Syllables;
        // 多音字表，每个元素是一个多音字的所有读音在Syllables中的下标。
        public static ushort[][] PolyphonicReadings;
        // 每个字符的读音下标：-1表示没有读音；小于Syllables.Length时为唯一读音在Syllables中的下标；否则减去Syllables.Length后为PolyphonicReadings中的下标。
        public static short[] ReadingIndexes;

        /// <summary>
        /// Runs once before first use; if the data file is missing or truncated, the exception
        /// escapes the type initializer and every later access to PinyinData throws
        /// TypeInitializationException.
        /// </summary>
        static PinyinData()
        {
            LoadData();
            BuildFoldedChars();
        }

        // 返回FoldedChars是否已建立（'A'已映射为'a'）。
        public static bool IsLoaded()
        {
            // Index 65 is 'A', which BuildFoldedChars maps to 'a' through ToLower, so a true
            // result means the folding pass has run.
            return FoldedChars[65] == 'a'; 
        }

        // 返回字符所有读音首字母的位标记：bit 0对应'a'，bit 1对应'b'……
        public static int GetInitialMask(char a) 
        {
            // 字符在读音下标表中的值。
            // -1说明没有读音。
            short b = ReadingIndexes[a - FirstPinyinCode];
            if (b == -1)
            {
                return 0;
            }
            // 只含有1个读音。
            if (b < Syllables.Length)
            {
                // The reading's first letter picks the bit by its distance from 'a' (97): a
                // syllable starting with 'z' sets bit 25, one starting with 'b' sets bit 1.
                return 1 << (Syllables[b][0] - 97);
            }
            // 多音字，读音列表存储在PolyphonicReadings中。
            else
            {
                int c = 0;
                // Readings are ORed together, so a character with one reading starting with 'h'
                // and one starting with 'x' yields bits 7 and 23, value 0x800080.
                foreach (var d in PolyphonicReadings[b - Syllables.Length])
                {
                    short e = (short)d;
                    c |= 1 << (Syllables[e][0] - 97);
                }
                return c;
            }
        }

        // 从程序目录下的数据文件依次读取Syllables、PolyphonicReadings和ReadingIndexes。
        private static void LoadData()
        {
            // The file name comes from the string resources; the three tables follow each other
            // with no separators, so the read order below must match the order the file was
            // written in.
            using (var filestream = new FileStream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringResources.GetString(1442)), FileMode.Open, FileAccess.Read))
            using (var binreader = new BinaryReader(filestream))
            {
                // Each table length is a UInt16, so there are at most 65535 syllables, and each
                // syllable uses BinaryReader's length-prefixed string format.
                int 读音列表的长度 = binreader.ReadUInt16();
                Syllables = new string[读音列表的长度];
                for (int i = 0; i < 读音列表的长度; i++)
                {
                    Syllables[i] = binreader.ReadString();
                }

                int 读音字典的长度 = binreader.ReadUInt16();
                PolyphonicReadings = new ushort[读音字典的长度][];
                for (int i = 0; i < 读音字典的长度; i++)
                {
                    // One byte gives each polyphonic character's reading count (at most 255), and
                    // each reading is a UInt16 index into Syllables.
                    int readingCount = binreader.ReadByte();
                    PolyphonicReadings[i] = new ushort[readingCount];
                    for (int j = 0; j < readingCount; j++)
                    {
                        PolyphonicReadings[i][j] = binreader.ReadUInt16();
                    }
                }

                // The index table length comes from the file rather than from the code range, so
                // it must cover LastPinyinCode - FirstPinyinCode + 1 entries for lookups to stay
                // in bounds.
                int indexCount = binreader.ReadUInt16();
                ReadingIndexes = new short[indexCount];
                for (int k = 0; k < indexCount; k++)
                {
                    ReadingIndexes[k] = binreader.ReadInt16();
                }
            }
        }

        // 建立FoldedChars。
        private static void BuildFoldedChars()
        {
            // Every char first maps to itself, so any entry that is skipped or fails below keeps
            // this identity mapping.
            for (int i = 0; i < FoldedChars.Length; i++)
            {
                char a = (char)i;
                FoldedChars[i] = a;

                // 代理项和未分配的码位保持原样。
                switch (char.GetUnicodeCategory(a))
                {
                    case UnicodeCategory.Surrogate:
                    case UnicodeCategory.OtherNotAssigned:
                        continue;
                }

                try
                {
                    // ToLower without arguments uses the current culture, and diacritics are then
                    // removed from the lowered string; for example, 'A' yields 'a', which IsLoaded
                    // checks.
                    string b = new string(a, 1).ToLower();
                    b = StringUtils.RemoveDiacritics(b);
                    // A result that is not exactly one char cannot fit a char-to-char table, so
                    // such characters stay unchanged.
                    if (b.Length == 1)
                    {
                        FoldedChars[i] = b[0];
                    }
                }
                // 转换失败时保留原字符。
                catch (ArgumentException)
                {
                    
                }
            }
        }
    }
}
