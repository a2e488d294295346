/*
 * Builds web search items from website entries matched by keyword. An argument is only accepted
 * when the site URL contains a {query} placeholder. Sites with a placeholder also show their
 * keyword with a trailing $.
 */
using Zenmevel.Core.WebSearch;
using System.Collections.Generic;
using System.Linq;

namespace Zenmevel.Core.Search
{
    internal class WebsiteSearchProvider : KeywordSearchProvider
    {
        public WebsiteSearchProvider(List<WebsiteItem> websites)
            : base(websites.Cast<Zenmevel.Core.Services.IKeywordItem>().ToList()) { }

        protected override ISearchItem CreateKeywordItem(Zenmevel.Core.Services.IKeywordItem keywordItem, string keyword, string argument)
        {
            var website = (WebsiteItem)keywordItem;
            if (argument != null && !website.Url.Contains("{query}"))
            {
                return null;
            }

            var displayKeyword = website.Keyword;
            if (!string.IsNullOrEmpty(displayKeyword) && website.Url.Contains("{query}"))
            {
                displayKeyword += "$";
            }
            return new WebSearchItem(website.Title, website.Url, keyword, argument, displayKeyword, website.Icon);
        }
    }
}
