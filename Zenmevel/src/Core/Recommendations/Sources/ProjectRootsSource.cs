using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using Zenmevel.Localization;

namespace Zenmevel.Core.Recommendations.Sources
{
    internal sealed class ProjectRootsSource : RecommendationSourceBase
    {
        private static readonly (string Scope, string[] CallRelativePaths)[] ScopeCallPaths =
        {
            (StringResources.GetString(9821), new[]
            {
                StringResources.GetString(9798),
                StringResources.GetString(10144)
            }),
            (StringResources.GetString(10112), new[]
            {
                StringResources.GetString(10226),
                StringResources.GetString(10230)
            })
        };

        private readonly Func<string> _getDocumentsPath;

        public ProjectRootsSource() : this(() => Environment.GetFolderPath(Environment.SpecialFolder.Personal))
        {
        }

        internal ProjectRootsSource(Func<string> getDocumentsPath)
        {
            _getDocumentsPath = getDocumentsPath;
        }

        public override string SourceId => StringResources.GetString(6927);

        public override string Name => Loc.Get(LocKey.RecSource_MusicMediaRecording);

        public override int MaxResults => 30;

        public override int DisplayOrder => 1;

        public override int Tier => 2;

        public override TimeSpan CacheDuration => TimeSpan.FromDays(3);

        protected override IEnumerable<string> EnumerateCandidatePaths()
        {
            string userProfile = _getDocumentsPath();
            if (string.IsNullOrWhiteSpace(userProfile))
            {
                yield break;
            }

            foreach ((string scope, string[] callRelativePaths) in ScopeCallPaths)
            {
                string scopePath = Path.Combine(userProfile, scope);
                if (!Directory.Exists(scopePath))
                {
                    continue;
                }

                foreach (string uid in EnumerateChildDirectories(scopePath))
                {
                    string callPath = Path.Combine(uid, Path.Combine(callRelativePaths));
                    if (Directory.Exists(callPath))
                    {
                        yield return callPath;
                    }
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
