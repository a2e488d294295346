namespace Zenmevel.Core.StringMatcher
{
    // 文本中一个字符的匹配结果：匹配方式和它匹配了查询串中的几个字符。
    // 必须是结构体：PinyinMatcher直接改写结果数组中的元素。
    internal struct PinyinMatch
    {
        public enum MatchType
        {
            NoMatch = 0,
            Plain,
            Initial,
            Pinyin,
            IncompletePinyin
        }

        public MatchType Type;
        public int Length;
    }
}
