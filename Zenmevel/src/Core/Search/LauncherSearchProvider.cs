/*
 * Searches installed apps by name for a query and returns one scored item for each app whose name
 * matches. The app list is requested once when the provider is built, and every search awaits that
 * same task.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Common;
using Zenmevel.Common.StringMatcher;
using Zenmevel.Core.History;
using Zenmevel.Core.Launcher;
using Zenmevel.Core.StringMatcher;

namespace Zenmevel.Core.Search
{
	class LauncherSearchProvider : ISearchProvider
	{
		private readonly Task<List<InstalledApp>> installedAppsTask;

		public LauncherSearchProvider(InstalledAppsProvider provider)
		{
			// Loading starts here and is shared by all searches, so a failure here surfaces again
			// at every await.
			installedAppsTask = provider.GetInstalledAppsAsync();
		}

		public async Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
		{
			// Queries that start with the resource-defined prefix get no app results.
			if(query.Query.StartsWith(StringResources.GetString(7954)))
				return new List<ISearchItem>();
			List<InstalledApp> apps = await installedAppsTask;
			// One matcher is built per query and shared by every result item, and each item keeps
			// it.
			IStringMatcher matcher = new PinyinStringMatcher(query.Query);
			List<ISearchItem> results = new List<ISearchItem>();
			foreach(InstalledApp app in apps)
			{
				int score = matcher.GetMatchScore(new StringStringPiece(app.Name));
				// Only scores above zero count as matches. Results keep the order of the app list,
				// not the order of their scores.
				if(score > 0)
					results.Add(new LauncherSearchItem
					{
						LauncherItem = app,
						MatchScore = score,
						StringMatcher = matcher,
						HistoryRecord = new HistoryKey
						{
							Type = StringResources.GetString(7947),
							Id = app.AppUserModelId,
							UsedKeyword = query.Query
						}
					});
			}
			return results;
		}
	}
}
