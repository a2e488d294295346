/*
 * A recommendation source whose only candidate location is the current user's Desktop folder. It
 * allows up to 20 results, takes the first display position, sits in tier 1 and caches for two
 * days. The folder is looked up and checked for existence each time the sequence is enumerated,
 * and nothing is yielded if the folder is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Zenmevel.Core.Recommendations.Sources {
	internal sealed class DesktopRecommendationSource : RecommendationSourceBase {
		public override string SourceId => StringResources.GetString(6996);

		public override string Name => Localization.Loc.Get(Localization.LocKey.RecommendationSourceDesktop);

		public override int MaxResults => 20;

		public override int DisplayOrder => 1;

		public override int Tier => 1;

		public override TimeSpan CacheDuration => TimeSpan.FromDays(2.0);

		protected override IEnumerable<string> EnumerateCandidatePaths() {
			string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			if (!string.IsNullOrWhiteSpace(desktopPath) && Directory.Exists(desktopPath)) {
				yield return desktopPath;
			}
		}
	}
}
