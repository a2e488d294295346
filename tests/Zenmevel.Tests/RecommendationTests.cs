using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Xunit;
using Zenmevel.Common;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.PathRules;
using Zenmevel.Core.Recommendations;

namespace Zenmevel.Tests
{
    public sealed class RecommendationTests
    {
        // PathHelper joins a folder and its children with the hidden separator 6645; the test builds
        // child paths with the same token so the rule is checked where the token is consistent.
        static readonly string ChildSeparator = StringResources.GetString(6645);

        // RecommendationSettings' hotkey default calls WPF's KeyInterop, which Mono lacks, so the
        // tests start from an uninitialized section and round-trip it through its JSON properties.
        internal static RecommendationSettings NewSettings()
        {
            var settings = (RecommendationSettings)FormatterServices.GetUninitializedObject(typeof(RecommendationSettings));
            settings.Enabled = true;
            settings.Exclusions = new PathFilter();
            settings.RecentFiles = new RecommendationSettings2();
            return settings;
        }

        internal static RecommendationSettings Reload(RecommendationSettings settings)
        {
            var reloaded = NewSettings();
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(settings), reloaded);
            return reloaded;
        }

        [Fact]
        public void PathRules_HiddenFileAndExcludedFolder_StayExcludedAfterReload_WithTokenSeparator()
        {
            var settings = NewSettings();
            settings.Exclusions.AddFile(@"C:\docs\secret.txt");
            settings.Exclusions.AddFolder(@"C:\private");

            var rules = new PathRuleService(null, Reload(settings)).Rules;

            Assert.True(rules.Match(@"c:\DOCS\secret.txt", false).IsExcluded);
            Assert.True(rules.Match(@"C:\private" + ChildSeparator + "plan.txt", false).IsExcluded);
            Assert.False(rules.Match(@"C:\docs\public.txt", false).IsExcluded);
        }

        [Fact]
        public void PathRules_IgnoredPriorities_HideHistoryPaths_ByFolderAndByNameKind()
        {
            var fileSearch = new FileSearchSettings
            {
                FolderPriorities = new List<FolderPriority>
                {
                    new FolderPriority { Folder = @"C:\temp", Priority = DiskSearchPriority.Ignored },
                    new FolderPriority { Folder = @"C:\work", Priority = DiskSearchPriority.Low },
                },
                FileNamePriorities = new List<FileNamePriority>
                {
                    new FileNamePriority { Regex = @"\.tmp$", Priority = DiskSearchPriority.Ignored },
                    new FileNamePriority { Regex = "[", Priority = DiskSearchPriority.Ignored },
                },
            };
            var history = new PathRuleService(fileSearch, null).HistoryCache;

            Assert.True(history.IsPathExcluded(@"C:\temp", true));
            Assert.False(history.IsPathExcluded(@"C:\work", true));
            Assert.True(history.IsPathExcluded(@"C:\work\a.TMP", false));
            Assert.False(history.IsPathExcluded(@"C:\work\cache.tmp", true));
            Assert.True(new PathRuleService(fileSearch, NewSettings()).Rules.Match(@"C:\work\a.tmp", false).IsIgnored);
        }
    }
}
