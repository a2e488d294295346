using System;
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;

namespace Zenmevel.Core.WebSearch
{
    /// <summary>
    /// Rows of a website mode: the typed text's item says what it searches; a suggestion shows its text.
    /// </summary>
    internal class WebSearchViewModelProvider : ISearchItemViewModelFactory
    {
        public ISearchItemViewModel CreateViewModel(ISearchItem item)
        {
            if (item is WebSearchItem webItem)
                return webItem.IsEnabled ? new UrlSearchItemViewModel(webItem, webItem.Query) : new UrlSearchItemViewModel(webItem);
            throw new ArgumentException("Unknown search item type.");
        }
    }
}
