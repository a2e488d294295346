/*
 * Holds a replacement query text and a flag for whether search results should be refreshed. The
 * constructor sets both together, and either can be overwritten later through its property.
 */
using System;

namespace Zenmevel.Core.Search {
	internal class SearchModeCommand : ISearchModeCommand {
		private String newQuery;
		private bool updateSearchResults;

		public SearchModeCommand(String newQuery, bool updateSearchResults) {
			NewQuery = newQuery;
			UpdateSearchResults = updateSearchResults;
		}

		public String NewQuery {
			get => newQuery;
			set => newQuery = value;
		}

		public Boolean UpdateSearchResults {
			get => updateSearchResults;
			set => updateSearchResults = value;
		}
	}
}
