using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zenmevel.Interop;
using Zenmevel.Localization;

namespace Zenmevel.Core.Recommendations.Sources
{
    internal sealed class DownloadsAndDocumentsSource : RecommendationSourceBase
    {
        public override string SourceId => StringResources.GetString(7087);

        public override string Name => Loc.Get(LocKey.RecSource_DownloadsAndDocuments);

        public override int MaxResults => 30;

        public override int DisplayOrder => 1;

        public override int Tier => 2;

        public override TimeSpan CacheDuration => TimeSpan.FromDays(3);

        protected override IEnumerable<string> EnumerateCandidatePaths()
        {
            return GetContentRoots().Where(Directory.Exists);
        }

        private static IEnumerable<string> GetContentRoots()
        {
            var downloads = Shell.GetKnownFolderPath(Shell.FOLDERID_Downloads);
            var documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            foreach (var userProfile in new[] { downloads, documents }.Where(a => !string.IsNullOrWhiteSpace(a)))
            {
                yield return Path.Combine(userProfile, StringResources.GetString(7050));
                yield return Path.Combine(userProfile, StringResources.GetString(7043));
                yield return Path.Combine(userProfile, StringResources.GetString(7116));
                yield return Path.Combine(userProfile, StringResources.GetString(6942));
            }
        }
    }
}
