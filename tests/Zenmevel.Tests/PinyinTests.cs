using System.Collections;
using System.Linq;
using Xunit;
using Zenmevel.Common;
using Zenmevel.Core.StringMatcher;

namespace Zenmevel.Tests
{
    public class PinyinTests
    {
        private static IStringPiece P(string s) => new StringStringPiece(s);

        private static string Marked(BitArray bits, string text) =>
            new string(text.Select((c, i) => bits[i] ? c : '.').ToArray());

        [Fact]
        public void InitialsAndFullPinyin_MatchChineseNames()
        {
            var name = P("中文报告.docx");
            foreach (var query in new[] { "zwbg", "zhongwen", "zhongwenbaogao", "zwbaogao" })
            {
                var matcher = new PinyinStringMatcher(query);
                Assert.True(matcher.Match(name), query);
                Assert.True(matcher.GetMatchScore(name) > 0, query);
            }
            Assert.Equal("中文..", Marked(new PinyinStringMatcher("zw").GetMatchedPosition(name), "中文报告.docx").Substring(0, 4));
            Assert.False(new PinyinStringMatcher("zq").Match(name));
            Assert.False(new PinyinStringMatcher("zq").GetMatchScore(name) > 0);
        }

        [Fact]
        public void PolyphonicCharacter_MatchesEachReading()
        {
            Assert.True(new PinyinStringMatcher("yinhang").Match(P("银行")));
            Assert.True(new PinyinStringMatcher("xingdong").Match(P("行动")));
            Assert.False(new PinyinStringMatcher("yinxiang").Match(P("银行")));
        }

        [Fact]
        public void MixedCaseAsciiQuery_MatchesAsTheLowerCaseQueryDoes()
        {
            var name = P("Report.txt");
            var upper = new PinyinStringMatcher("Rep");
            Assert.True(upper.Match(name));
            Assert.Equal(new PinyinStringMatcher("rep").GetMatchScore(name), upper.GetMatchScore(name));
            Assert.True(upper.GetMatchScore(name) > 1);
            Assert.True(new PinyinStringMatcher("CAFE").Match(P("café menu")));
            Assert.True(new PinyinStringMatcher("ZW").Match(P("中文")));
        }

        [Fact]
        public void ConsecutiveMatch_ScoresAboveScatteredMatch()
        {
            var matcher = new PinyinStringMatcher("rep");
            Assert.True(matcher.GetMatchScore(P("report.txt")) > matcher.GetMatchScore(P("read_every_page.txt")));
        }

        [Fact]
        public void WordMatcher_NeedsEveryWord_AndTheLastMayBeAPinyinPrefix()
        {
            Assert.True(new WordStringMatcher("baogao ZhongWe").Match(P("中文报告")));
            Assert.False(new WordStringMatcher("baogao zhongwe ").Match(P("中文报告")));
            Assert.False(new WordStringMatcher("baogao riji").Match(P("中文报告")));
            Assert.Equal("..报告", Marked(new WordStringMatcher("baogao").GetMatchedPosition(P("中文报告")), "中文报告"));
            Assert.True(new WordStringMatcher("Port TXT").Match(P("report.txt")));
            Assert.Null(new WordStringMatcher("port doc").GetMatchedPosition(P("report.txt")));
        }
    }
}
