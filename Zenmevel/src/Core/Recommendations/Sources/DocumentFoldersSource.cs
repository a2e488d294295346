using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using Zenmevel.Localization;

namespace Zenmevel.Core.Recommendations.Sources
{
    internal sealed class DocumentFoldersSource : RecommendationSourceBase
    {
        private readonly Func<string> _getAppDataPath;

        public DocumentFoldersSource() : this(() => Environment.GetFolderPath(Environment.SpecialFolder.Personal))
        {
        }

        internal DocumentFoldersSource(Func<string> getAppDataPath)
        {
            _getAppDataPath = getAppDataPath;
        }

        public override string SourceId => StringResources.GetString(9402);

        public override string Name => Loc.Get(LocKey.RecSource_Coding);

        public override int MaxResults => 30;

        public override int DisplayOrder => 1;

        public override int Tier => 2;

        public override TimeSpan CacheDuration => TimeSpan.FromDays(3);

        protected override IEnumerable<string> EnumerateCandidatePaths()
        {
            string userProfile = _getAppDataPath();
            if (string.IsNullOrWhiteSpace(userProfile))
            {
                yield break;
            }

            string scopePath = Path.Combine(userProfile, StringResources.GetString(9381));
            if (!Directory.Exists(scopePath))
            {
                yield break;
            }

            foreach (string uidParentDirectory in EnumerateChildDirectories(scopePath))
            {
                string selectionPath = Path.Combine(uidParentDirectory, StringResources.GetString(9452), StringResources.GetString(9248));
                if (Directory.Exists(selectionPath))
                {
                    yield return selectionPath;
                }
            }
        }

        private static IEnumerable<string> EnumerateChildDirectories(string path)
        {
            try
            {
                return Directory.EnumerateDirectories(path);
            }
            catch (IOException)
            {
                return Array.Empty<string>();
            }
            catch (UnauthorizedAccessException)
            {
                return Array.Empty<string>();
            }
        }
    }
}
