/*
 * Describes one web search entry: its title, target URL, keyword, user query, auto-completion
 * keyword and icon. Every value except IsEnabled is fixed when the entry is constructed.
 */
using System;
using Zenmevel.Core.History;
using Zenmevel.Core.SavedImage;

namespace Zenmevel.Core.Search
{
	class WebSearchItem : SearchItemBase, IKeyedSearchItem, IKeywordAutoCompletion
	{
		private readonly string title;
		private readonly string url;
		private readonly string keyword;
		private readonly string autoCompletionKeyword;
		private readonly string query;
		private readonly ISavedImage icon;
		private bool isEnabled;

		/// <summary>
		/// Arguments come in the order title, url, keyword, query, then the auto-completion
		/// keyword, which differs from the field order.
		/// </summary>
		public WebSearchItem(string title, string url, string keyword, string query, string autoCompletionKeyword, ISavedImage icon)
		{
			this.title = title;
			this.url = url;
			this.keyword = keyword;
			this.query = query;
			this.autoCompletionKeyword = autoCompletionKeyword;
			this.icon = icon;
		}

		/// <summary>
		/// History records are keyed by URL, so entries that share a URL share an Id. The keyword
		/// and query are stored as usage details.
		/// </summary>
		public override HistoryKey GetHistoryKey()
		{
			return new HistoryKey
			{
				Type = StringResources.GetString(8174),
				Id = Url,
				UsedKeyword = Keyword,
				UsedParameters = Query
			};
		}

		public string Title => title;

		public string Url => url;

		public string Keyword => keyword;

		/// <summary>
		/// Key, used for keyed lookups, is the same string as Keyword.
		/// </summary>
		public string Key => keyword;

		public string AutoCompletionKeyword => autoCompletionKeyword;

		public string Query => query;

		public ISavedImage Icon => icon;

		/// <summary>
		/// IsEnabled starts as false and is the only state that can change after construction.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				isEnabled = value;
			}
		}
	}
}
