/*
 * Represents a file-system path as a search item with a keyword list. The list holds the path
 * first, then any extra search tokens, with empty entries and case-insensitive duplicates dropped
 * and first-seen order kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmevel.Core.Search {
	internal class KeywordSearchItem : FileSystemSearchItem, RankedItem, ISearchItem, IRankedSearchItem, IMatcherHolder {
		private readonly IReadOnlyCollection<string> keywords;

		public KeywordSearchItem(String path, String title, String subTitle) : this (path, title, subTitle, null) {
		}

		public KeywordSearchItem(String path, String title, String subTitle, IEnumerable<String> searchTokens) : base (path, false, title, subTitle) {
			HashSet<String> set = new HashSet<String> (StringComparer.OrdinalIgnoreCase);
			List<String> list = new List<String> ();
			foreach (String item in new[] { path }.Concat (searchTokens ?? Enumerable.Empty<String> ())) {
				// Example: path "C:\App" with tokens ["app", "c:\app", ""] gives ["C:\App",
				// "app"], because the set ignores case and empty items are skipped.
				if (String.IsNullOrEmpty (item) || !set.Add (item))
					continue;

				list.Add (item);
			}

			keywords = list;
		}

		public IReadOnlyCollection<String> Keywords => keywords;

		protected override IDictionary<String, Object> GetDefaultAnalyticsInfo() {
			return new Dictionary<String, Object> {
				["Root_Match_Type"] = "file_app"
			};
		}
	}
}
