/*
 * Merges candidates from two sequences into at most maxCount items, newest first. Candidates are
 * filtered and deduplicated by path, then picked in two passes. The first pass limits
 * directory-recent items, and the second fills any remaining slots from what was skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmevel.Core.Recommendations {
	internal static class RecommendationBuilder {
		public static IReadOnlyList<RecommendationItem> Build(IEnumerable<RecommendationItem> primaryItems, IEnumerable<RecommendationItem> secondaryItems, int maxCount, int maxDirectoryRecent, IReadOnlyDictionary<string, int> sourceLimits, DateTime cutoffDate, Func<string, bool> includePath, Func<string, bool> excludePath) {
			if (maxCount <= 0) {
				return new List<RecommendationItem>();
			}
			// Null sequences count as empty. Each item needs a non-blank path and a date on or
			// after the cutoff, and must pass the optional include and exclude predicates. Among
			// duplicate paths, compared ignoring case, the item with the highest rank wins, then
			// the newest.
			List<RecommendationItem> candidates = (primaryItems ?? Enumerable.Empty<RecommendationItem>()).Concat(secondaryItems ?? Enumerable.Empty<RecommendationItem>()).Where((RecommendationItem r) => r != null && !string.IsNullOrWhiteSpace(r.Path)).Where((RecommendationItem r) => r.ModifiedDate >= cutoffDate)
				.Where(delegate(RecommendationItem r) {
					if (includePath != null) {
						return includePath(r.Path);
					}
					return true;
				})
				.Where(delegate(RecommendationItem r) {
					if (excludePath != null) {
						return !excludePath(r.Path);
					}
					return true;
				})
				.GroupBy((RecommendationItem x) => x.Path, StringComparer.OrdinalIgnoreCase)
				.Select((IGrouping<string, RecommendationItem> x) => x.OrderByDescending((RecommendationItem t) => t.Rank).ThenByDescending((RecommendationItem t) => t.ModifiedDate).First()).ToList();
			List<RecommendationItem> result = new List<RecommendationItem>();
			HashSet<string> selectedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, int> sourceCounts = new Dictionary<string, int>(StringComparer.Ordinal);
			int directoryRecentCount = 0;
			foreach (RecommendationItem item in from x in candidates
				orderby x.ModifiedDate descending, x.Rank descending
				select x) {
				if (result.Count >= maxCount) {
					break;
				}
				bool isDirectoryRecent = item.SourceKind == RecommendationSourceKind.DirectoryRecent;
				// Caps apply only to DirectoryRecent items: a total cap from maxDirectoryRecent
				// and a per-label cap from sourceLimits. A null label is counted under the
				// empty-string key.
				if (isDirectoryRecent && directoryRecentCount >= maxDirectoryRecent) {
					continue;
				}
				string key = item.SourceLabel ?? string.Empty;
				sourceCounts.TryGetValue(key, out var value);
				// For other kinds the limit equals maxCount, which the result count already
				// bounds, so those items are never skipped here.
				if (value >= GetSourceLimit(item, isDirectoryRecent, sourceLimits, maxCount)) {
					continue;
				}
				result.Add(item);
				selectedPaths.Add(item.Path);
				sourceCounts[key] = value + 1;
				if (isDirectoryRecent) {
					directoryRecentCount++;
				}
			}
			// This pass ignores both caps. With maxCount 5, maxDirectoryRecent 2, three
			// directory-recent items and two others, the first pass takes four items and this pass
			// adds the third directory-recent one.
			if (result.Count < maxCount) {
				foreach (RecommendationItem remaining in from x in candidates
					where !selectedPaths.Contains(x.Path)
					orderby x.ModifiedDate descending
					select x) {
					if (result.Count >= maxCount) {
						break;
					}
					result.Add(remaining);
					selectedPaths.Add(remaining.Path);
				}
			}
			// Items added by the fill pass can be newer than ones chosen earlier, so the whole
			// list is sorted again by date and then by rank.
			return result.OrderByDescending((RecommendationItem x) => x.ModifiedDate).ThenByDescending((RecommendationItem x) => x.Rank).Take(maxCount).ToList();
		}

		/// <summary>
		/// Falls back to the default limit when sourceLimits is null, the label is null, or the
		/// label has no entry.
		/// </summary>
		private static int GetSourceLimit(RecommendationItem item, bool isDirectoryRecent, IReadOnlyDictionary<string, int> sourceLimits, int defaultLimit) {
			if (!isDirectoryRecent) {
				return defaultLimit;
			}
			if (sourceLimits != null && item.SourceLabel != null && sourceLimits.TryGetValue(item.SourceLabel, out var value)) {
				return value;
			}
			return defaultLimit;
		}
	}
}
