using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xunit;
using Zenmevel.Common;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.History;
using Zenmevel.Core.Search;
using Zenmevel.Core.Recommendations.Sources;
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
            settings.RecentFiles = new RecentFilesSettings();
            // The sources' keys are hidden tokens; the user's source list names the same tokens.
            foreach (var id in new[] { HistoryRecommendationSource.Zenmevel(null).SourceKey, new DocumentFoldersSource(() => null).SourceId })
                settings.RecentFiles.Sources.Items.Add(new RecommendationSourceSetting { Id = id });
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

        // Stands in for the file index: lists the files of the asked folders, joined with the hidden
        // separator 6196 that RecentDirectoryRecommendations expects.
        sealed class FolderListingRanker : IRecommendationRanker
        {
            public Task<IReadOnlyList<IndexedFile>> QueryRecentFilesAsync(IReadOnlyList<string> paths, TimeSpan maxAge, string query, int limit, DateTime now, CancellationToken token)
            {
                IReadOnlyList<IndexedFile> files = paths.SelectMany(folder => Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(f => new IndexedFile
                {
                    Path = folder + StringResources.GetString(6196) + f.Substring(folder.Length + 1).Replace('/', '\\'),
                    DateModified = File.GetLastWriteTime(f),
                    Size = 1
                })).Take(limit).ToList();
                return Task.FromResult(files);
            }
        }

        static List<RecommendationItem> List(HistoryManager history, string profile, RecommendationSettings settings)
        {
            IRecommendationCandidate folders = new DocumentFoldersSource(() => profile);
            // A refresh cancelled before it starts leaves the folders to the engine's own refresh, which the query awaits.
            folders.RefreshAsync(new CancellationToken(true));
            var engine = new RecommendationEngine(
                new[] { folders },
                new IRecommendationProvider[] { HistoryRecommendationSource.Zenmevel(history) },
                new FolderListingRanker(), settings, _ => true, () => DateTime.Now, new PathRuleService(null, settings));
            return new RecommendationSearchProvider(engine, settings)
                .Search(new SearchQuery(""), CancellationToken.None, null).Result
                .OfType<RecommendationItem>().ToList();
        }

        [Fact]
        public void RecentFiles_FromHistoryAndAFolderSource_AndHiddenOrExcludedOnesStayOutAfterReload()
        {
            var dir = Path.Combine(Path.GetTempPath(), "zm-rec-" + Guid.NewGuid().ToString("N"));
            try
            {
                // DocumentFoldersSource looks in <profile>/<9381>/<each child>/<9452>/<9248>.
                var folder = Path.Combine(dir, StringResources.GetString(9381), "u1", StringResources.GetString(9452), StringResources.GetString(9248));
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "draft.txt"), "x");
                // Three folders down is deeper than the sources look (RecommendationEngine.DefaultMaxDepth).
                Directory.CreateDirectory(Path.Combine(folder, "a", "b", "c"));
                File.WriteAllText(Path.Combine(folder, "a", "b", "c", "deep.txt"), "x");
                var history = new HistoryManager(Path.Combine(dir, "History"), Path.Combine(dir, "s.json"), Path.Combine(dir, "p.json"), null);
                history.Initialize();
                var recorder = new HistoryRecorder(null, history.Ledger);
                recorder.Record(@"C:\docs\report.txt", false, DateTime.Now.AddHours(-1), null);
                recorder.Record(@"C:\private" + ChildSeparator + "plan.txt", false, DateTime.Now.AddHours(-2), null);
                recorder.Record(@"C:\docs\old.txt", false, DateTime.Now.AddDays(-5), null);

                var settings = NewSettings();
                var listed = List(history, dir, settings);
                var draft = folder + StringResources.GetString(6196) + "draft.txt";
                Assert.Equal(new[] { draft, @"C:\docs\report.txt", @"C:\private" + ChildSeparator + "plan.txt" }, listed.Select(r => r.Path));
                Assert.Equal(RecommendationSourceKind.DirectoryRecent, listed[0].SourceKind);

                listed[0].HideFileAsync().Wait();
                listed[2].ExcludeFolderAsync(@"C:\private").Wait();

                Assert.Equal(new[] { @"C:\docs\report.txt" }, List(history, dir, Reload(settings)).Select(r => r.Path));
            }
            finally
            {
                try { Directory.Delete(dir, true); } catch (IOException) { }
            }
        }
    }
}
