/*
 * Tracks the session's current search and one token per owner. Replacing or clearing ActiveSearch
 * disposes the previous search, which cancels it.
 */
using System;
using System.Collections.Generic;

namespace Zenmevel.Core.Search
{
	class SearchSessionManager : ISearchSession, IDisposable
	{
		private readonly Dictionary<object, SearchSessionToken> tokens = new Dictionary<object, SearchSessionToken>();
		private ActiveSearch activeSearch;

		public ActiveSearch ActiveSearch
		{
			get
			{
				return activeSearch;
			}
			set
			{
				// The old search is disposed before the swap, so any results it delivers
				// afterwards are dropped.
				activeSearch?.Dispose();
				activeSearch = value;
			}
		}

		public void Dispose()
		{
			// Clearing through the setter cancels the running search before the tokens are told
			// the session is disposed.
			ActiveSearch = null;
			foreach(KeyValuePair<object, SearchSessionToken> pair in tokens)
				pair.Value.NotifySessionDisposed();
		}

		public SearchSessionToken GetTokenFor(object owner)
		{
			SearchSessionToken token;
			// Owners are matched by their Equals, and repeated calls for the same owner return the
			// same token.
			if(tokens.TryGetValue(owner, out token))
				return token;
			token = new SearchSessionToken();
			tokens[owner] = token;
			return token;
		}
	}
}
