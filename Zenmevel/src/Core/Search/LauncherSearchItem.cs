/*
 * Represents one installed app found by a launcher search. It carries the matcher and score that
 * ranked it and the key used to find its history. GetHistoryKey returns the stored HistoryRecord,
 * and the ranking interface reads MatchScore.
 */
using System.Collections.Generic;
using Zenmevel.Common.StringMatcher;
using Zenmevel.Core.History;
using Zenmevel.Core.Launcher;

namespace Zenmevel.Core.Search
{
	class LauncherSearchItem : RankedItem, ISearchItem, IRankedSearchItem, IMatcherHolder
	{
		private InstalledApp launcherItem;
		private HistoryKey historyRecord;
		private uint preferredHotkey;
		private int matchScore;
		private IStringMatcher matcher;

		public InstalledApp LauncherItem
		{
			get
			{
				return launcherItem;
			}
			set
			{
				launcherItem = value;
			}
		}

		public HistoryKey HistoryRecord
		{
			get
			{
				return historyRecord;
			}
			set
			{
				historyRecord = value;
			}
		}

		public uint PreferredHotkey
		{
			get
			{
				return preferredHotkey;
			}
			set
			{
				preferredHotkey = value;
			}
		}

		public HistoryKey GetHistoryKey()
		{
			return HistoryRecord;
		}

		/// <summary>
		/// Analytics receives a single fixed resource-string pair, which is the same for every app.
		/// </summary>
		public IDictionary<string, object> GetAnalyticsInfo()
		{
			return new Dictionary<string, object>
			{
				{
					StringResources.GetString(8158),
					StringResources.GetString(8138)
				}
			};
		}

		public int MatchScore
		{
			get
			{
				return matchScore;
			}
			set
			{
				matchScore = value;
			}
		}

		/// <summary>
		/// Rank is the raw match score set by the provider, passed through without change.
		/// </summary>
		int IRankedSearchItem.Rank => MatchScore;

		/// <summary>
		/// Matcher holders get the same matcher that scored this item.
		/// </summary>
		IStringMatcher IMatcherHolder.Matcher => StringMatcher;

		public IStringMatcher StringMatcher
		{
			get
			{
				return matcher;
			}
			set
			{
				matcher = value;
			}
		}
	}
}
