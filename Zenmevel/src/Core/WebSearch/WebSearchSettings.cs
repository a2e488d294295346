using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Zenmevel.Core.SavedImage;
using Zenmevel.Core.Services;
using Zenmevel.Core.Settings;

namespace Zenmevel.Core.WebSearch
{
    public enum WebSearchSuggestionProviderType
    {
        None,
        Custom
    }

    /// <summary>
    /// A website searched by keyword; "{query}" in Url stands for the typed text.
    /// </summary>
    public class WebsiteItem : IKeywordItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public bool Enabled { get; set; } = true;

        public string Keyword { get; set; }

        public string Title { get; set; }

        public string Url { get; set; }

        public WebSearchSuggestionProviderType SuggestionProvider { get; set; }

        public string SuggestionUrl { get; set; }

        [JsonConverter(typeof(SavedImageConverter))]
        public ISavedImage Icon { get; set; }
    }

    /// <summary>
    /// The web search section: the built-in websites and the user's own, saved as a diff.
    /// </summary>
    internal class WebSearchSettings : ItemListSetting<WebsiteItem>
    {
        public WebSearchSettings() : base("WebSearch", new DefaultItemsList<WebsiteItem, Guid>(GetDefaultWebsites, w => w.Id, null, false))
        {
        }

        public List<WebsiteItem> Websites => Items.Items;

        private static List<WebsiteItem> GetDefaultWebsites()
        {
            return new List<WebsiteItem>
            {
                new WebsiteItem { Id = new Guid("0b7c35d5-3f5e-4a8e-9a43-6f3c5e1d2a01"), Keyword = "g", Title = "Google", Url = "https://www.google.com/search?q={query}" },
                new WebsiteItem { Id = new Guid("0b7c35d5-3f5e-4a8e-9a43-6f3c5e1d2a02"), Keyword = "b", Title = "Bing", Url = "https://www.bing.com/search?q={query}" },
                new WebsiteItem { Id = new Guid("0b7c35d5-3f5e-4a8e-9a43-6f3c5e1d2a03"), Keyword = "wiki", Title = "Wikipedia", Url = "https://en.wikipedia.org/wiki/Special:Search?search={query}" },
            };
        }
    }
}
