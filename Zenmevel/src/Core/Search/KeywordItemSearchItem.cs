/*
 * Wraps a keyword item as a search item and exposes it through a read-only property.
 */
using Zenmevel.Core.Services;

namespace Zenmevel.Core.Search
{
    internal class KeywordItemSearchItem : SearchItemBase
    {
        private readonly IKeywordItem keywordItem;

        public KeywordItemSearchItem(IKeywordItem keywordItem)
        {
            this.keywordItem = keywordItem;
        }

        public IKeywordItem KeywordItem => keywordItem;

        public string Title { get; }
        public string Subtitle { get; }
    }
}
