/*
 * A recommendation source whose only candidate location is the Downloads folder. It allows up to
 * 40 results, takes the second display position, sits in tier 2 and caches for three days.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Zenmevel.Core.Recommendations.Sources {
	internal sealed class DownloadsRecommendationSource : RecommendationSourceBase {
		public override string SourceId => StringResources.GetString(6754);

		public override string Name => Localization.Loc.Get(Localization.LocKey.RecommendationSourceDownloads);

		public override int MaxResults => 40;

		public override int DisplayOrder => 2;

		public override int Tier => 2;

		public override TimeSpan CacheDuration => TimeSpan.FromDays(3.0);

		protected override IEnumerable<string> EnumerateCandidatePaths() {
			// The path comes from the shell's known-folder lookup. A blank result or a missing
			// folder yields nothing, and the check runs again on each enumeration.
			string downloadsPath = Interop.Shell.GetKnownFolderPath(Interop.Shell.FOLDERID_Downloads);
			if (!string.IsNullOrWhiteSpace(downloadsPath) && Directory.Exists(downloadsPath)) {
				yield return downloadsPath;
			}
		}
	}
}
