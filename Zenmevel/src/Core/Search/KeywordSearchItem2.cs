using Zenmevel.Core.Services;

namespace Zenmevel.Core.Search
{
    internal class KeywordSearchItem2 : SearchItemBase
    {
        private readonly IKeywordItem keywordItem;

        public KeywordSearchItem2(IKeywordItem keywordItem)
        {
            this.keywordItem = keywordItem;
        }

        public IKeywordItem KeywordItem => keywordItem;

        public string Title { get; }
        public string Subtitle { get; }
    }
}
