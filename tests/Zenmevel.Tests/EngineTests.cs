using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using uniffi.zenmevel_engine;
using Xunit;

namespace Zenmevel.Tests
{
    /// <summary>
    /// The uniffi binding's ZenmevelEngine over the native stand-in (libzenmevel_engine.so beside
    /// the test binaries), on a folder each test writes.
    /// </summary>
    public class EngineTests : IDisposable
    {
        private readonly string root;
        private readonly ZenmevelEngine engine;

        public EngineTests()
        {
            root = Path.Combine(Path.GetTempPath(), "zenmevel-engine-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "reports"));
            File.WriteAllText(Path.Combine(root, "report1.txt"), "a");
            File.WriteAllText(Path.Combine(root, "report2.txt"), "bb");
            File.WriteAllText(Path.Combine(root, "report3.md"), "ccc");
            File.WriteAllText(Path.Combine(root, "other.txt"), "dddd");
            File.WriteAllText(Path.Combine(root, "reports", "report4.txt"), "eeeee");
            engine = new ZenmevelEngine("test-user", Path.Combine(root, "engine.log"), root);
            var snapshot = engine.AddFolderSourceWithOptions(new CustomFolderSpec(root, NoWeights(), new List<string>(), CustomIndexUpdateType.Never, 0, 0, 0, false));
            Assert.Equal(SourceState.Ready, snapshot.State);
            Assert.Equal(6u, snapshot.ItemCount);
            engine.OpenSession("s1");
        }

        public void Dispose()
        {
            engine.Shutdown();
            engine.Dispose();
            Directory.Delete(root, true);
        }

        private static ScoringWeights NoWeights()
        {
            return new ScoringWeights(new List<PriorityNote>(), new List<PriorityRank>(), new List<PriorityEntry>(), new List<PriorityLabel>());
        }

        private static SearchQuery Query(string keyword, bool files = true, bool folders = true, List<string> extensions = null, SortBy sortBy = SortBy.CombinedScore, bool descending = false)
        {
            return new SearchQuery(
                requestId: "request-1",
                queryTokens: new List<PathFilter> { new PathFilter(keyword, QueryTokenKind.Keyword, false) },
                matcherType: StringMatcherType.Keyword,
                maxResults: null,
                priorFolders: new List<string>(),
                folderMatchers: new List<AttributeFilter>(),
                includeFiles: files,
                includeFolders: folders,
                minSize: null,
                maxSize: null,
                fileExtensions: extensions ?? new List<string>(),
                excludeExtensions: new List<string>(),
                modifiedAfter: null,
                modifiedBefore: null,
                onlyMatchBaseName: true,
                sortBy: sortBy,
                sortDescending: descending);
        }

        private List<SearchHit> All(SearchSummary summary)
        {
            return engine.GetSearchResults(summary.SessionId, new PageRequest(summary.Cursor, 0, 100)).Hits;
        }

        [Fact]
        public void KeywordSearchPagesWithTheSessionCursor()
        {
            var summary = engine.Search("s1", Query("REPORT"));
            Assert.Equal("s1", summary.SessionId);
            Assert.Equal(5ul, summary.HitCount);

            var seen = new List<string>();
            for (ulong offset = 0; offset < 5; offset += 2)
            {
                var page = engine.GetSearchResults("s1", new PageRequest(summary.Cursor, offset, 2));
                Assert.Equal(summary.Cursor, page.Cursor);
                seen.AddRange(page.Hits.Select(h => h.FileName));
            }
            Assert.Equal(new[] { "report1.txt", "report2.txt", "report3.md", "report4.txt", "reports" }, seen.OrderBy(n => n, StringComparer.Ordinal));
            var report4 = engine.GetSearchResults("s1", new PageRequest(summary.Cursor, 0, 5)).Hits.Single(h => h.FileName == "report4.txt");
            Assert.Equal(Path.Combine(root, "reports", "report4.txt"), report4.Path);
            Assert.Equal(5ul, report4.Size);
            Assert.False(report4.IsFolder);
        }

        [Fact]
        public void StaleCursorIsAnsweredWithTheCurrentOne()
        {
            var first = engine.Search("s1", Query("report"));
            var second = engine.Search("s1", Query("other"));
            var error = Assert.Throws<EngineError.NumberFailure>(() => engine.GetSearchResults("s1", new PageRequest(first.Cursor, 0, 10)));
            Assert.Equal(second.Cursor, error.Value);
            Assert.Equal("other.txt", All(second).Single().FileName);
        }

        [Fact]
        public void ExtensionAndFoldersOnlyFiltersNarrowTheHits()
        {
            var txt = All(engine.Search("s1", Query("report", extensions: new List<string> { ".txt" })));
            Assert.Equal(new[] { "report1.txt", "report2.txt", "report4.txt" }, txt.Select(h => h.FileName).OrderBy(n => n));

            var folders = All(engine.Search("s1", Query("report", files: false)));
            Assert.Equal("reports", folders.Single().FileName);
            Assert.True(folders.Single().IsFolder);
            Assert.Null(folders.Single().Size);
        }

        [Fact]
        public void SortsByNameAndSize()
        {
            var byName = All(engine.Search("s1", Query("report", sortBy: SortBy.FileName, descending: true)));
            Assert.Equal(new[] { "reports", "report4.txt", "report3.md", "report2.txt", "report1.txt" }, byName.Select(h => h.FileName));

            var bySize = All(engine.Search("s1", Query("report", folders: false, sortBy: SortBy.Size)));
            Assert.Equal(new[] { "report1.txt", "report2.txt", "report3.md", "report4.txt" }, bySize.Select(h => h.FileName));
        }

        [Fact]
        public void FacetSummaryCountsResultsPerExtension()
        {
            var summary = engine.Search("s1", Query("report"));
            var facets = engine.GetFacetSummary("s1", new FacetSummaryRequest(summary.Cursor, "facet-1", new List<FacetGroup>(), null, false));
            Assert.True(facets.IsReady);
            Assert.Equal(4ul, facets.fileCount);
            Assert.Equal(1ul + 2 + 3 + 5, facets.IndexedSize);
            var perExtension = facets.ExtensionCounts.ToDictionary(p => p.Key, p => p.Count);
            Assert.Equal(3ul, perExtension["txt"]);
            Assert.Equal(1ul, perExtension["md"]);

            var grouped = engine.GetFacetSummary("s1", new FacetSummaryRequest(summary.Cursor, "facet-2",
                new List<FacetGroup> { new FacetGroup("documents", new List<string> { "md" }) },
                new FacetFilter(includeFiles: true, includeFolders: false, extensions: new List<string> { "md" }, otherFilesExcluding: new List<string>()), false));
            Assert.Equal(1ul, grouped.ExtensionCounts.Single(p => p.Key == "documents").Count);
            Assert.Equal(1ul, grouped.fileCount);
        }

        [Fact]
        public void SourcesAndDiagnosticsNameTheIndexedFolder()
        {
            var source = engine.GetSourceInfos().Single();
            Assert.Equal(root, source.Root);
            Assert.Equal(SourceKind.Folder, source.Kind);
            Assert.Contains(root, engine.GetIndexerDiagnostics(null));
            Assert.Contains(root, engine.GetIndexerDiagnostics(root));
            Assert.DoesNotContain(root, engine.GetIndexerDiagnostics("/no/such/source"));

            Assert.True(engine.RemoveSource(root));
            Assert.Empty(engine.GetSourceInfos());
        }

        [Fact]
        public void PriorityRulesRankAndIgnoreHits()
        {
            var rules = new ScoringWeights(
                new List<PriorityNote> { new PriorityNote(Priority.High, Path.Combine(root, "reports")) },
                new List<PriorityRank>(),
                new List<PriorityEntry> { new PriorityEntry(Priority.Ignored, "\\.md$", false, true) },
                new List<PriorityLabel>());
            engine.UpdatePriorityRules(rules, new List<string> { Path.Combine(root, "other.txt") });

            var hits = All(engine.Search("s1", Query("r", folders: false)));
            Assert.Equal("report4.txt", hits.First().FileName);
            Assert.DoesNotContain(hits, h => h.FileName == "report3.md" || h.FileName == "other.txt");
        }

        [Fact]
        public void SearchOnAReleasedSessionFailsWithUnitFailure()
        {
            engine.ReleaseSession("s1");
            Assert.Throws<EngineError.UnitFailure>(() => engine.Search("s1", Query("report")));
            Assert.Throws<EngineError.UnitFailure>(() => engine.ReleaseSession("s1"));
        }

        [Fact]
        public void MissingFolderIsReportedAsASourceInError()
        {
            var missing = Path.Combine(root, "missing");
            var snapshot = engine.AddFolderSourceWithOptions(new CustomFolderSpec(missing, NoWeights(), new List<string>(), CustomIndexUpdateType.Never, 0, 0, 0, false));
            Assert.Equal(SourceState.Error, snapshot.State);
            Assert.NotNull(snapshot.LastError);
            Assert.Throws<EngineError.TextFailure>(() => engine.RebuildFolderSource(Path.Combine(root, "never-added")));
        }
    }
}

namespace Zenmevel.Tests.Engine
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Xunit;
    using Zenmevel.Common;
    using Zenmevel.Common.FolderIndex;
    using Zenmevel.Core.FileSearch;
    using Zenmevel.Core.Search;

    /// <summary>A folder the test writes, indexed as a custom folder by a FileSearchEngine over the stand-in.</summary>
    internal sealed class IndexedFolder : IDisposable
    {
        private readonly string dataDir;
        internal readonly string Root;
        internal readonly FileSearchSettings Settings = new FileSearchSettings();
        internal readonly uniffi.zenmevel_engine.ZenmevelEngine Raw;
        internal readonly FileSearchEngine Search;

        internal IndexedFolder()
        {
            dataDir = Path.Combine(Path.GetTempPath(), "zenmevel-fse-" + Guid.NewGuid().ToString("N"));
            Root = Path.Combine(dataDir, "files");
            Directory.CreateDirectory(Path.Combine(Root, "reports"));
            File.WriteAllText(Path.Combine(Root, "report1.txt"), "a");
            File.WriteAllText(Path.Combine(Root, "report2.txt"), "bb");
            File.WriteAllText(Path.Combine(Root, "report3.md"), "ccc");
            File.WriteAllText(Path.Combine(Root, "other.txt"), "dddd");
            File.WriteAllText(Path.Combine(Root, "reports", "report4.txt"), "eeeee");
            // The data path as the program hands it (PathService's DiskIndexFile): a folder nothing creates.
            var indexPath = Path.Combine(dataDir, "DiskIndex.db");
            Raw = new uniffi.zenmevel_engine.ZenmevelEngine("test-user", Path.Combine(dataDir, "engine.log"), indexPath);
            Search = new FileSearchEngine(Settings, null, indexPath, () => new List<ListNtfsVolumes.Volume>(), Raw);
            var custom = new CustomFolderIndex { Path = Root, UpdateType = CustomIndexUpdateType.Never };
            Settings.CustomFolderIndexes.Add(custom);
            Search.ApplyIndexChanges(new[] { custom }, null, null, null, null, false).Wait();
        }

        public void Dispose()
        {
            // FileSearchEngine.Shutdown first drops the device monitor (WPF), so the engine is shut here.
            Raw.Shutdown();
            Raw.Dispose();
            Directory.Delete(dataDir, true);
        }
    }

    /// <summary>
    /// FileSearchEngine over the binding and the native stand-in: a custom folder index added
    /// through ApplyIndexChanges, queries planned by FileSearchPlanner, sessions per token. (Its
    /// StartAsync ends by opening a WPF device-notification window, which Mono lacks, so the
    /// engine is handed in through the internal constructor.)
    /// </summary>
    public class FileSearchEngineTests : IDisposable
    {
        private readonly IndexedFolder folder = new IndexedFolder();
        private string root => folder.Root;
        private FileSearchSettings settings => folder.Settings;
        private uniffi.zenmevel_engine.ZenmevelEngine raw => folder.Raw;
        private FileSearchEngine search => folder.Search;

        public void Dispose() => folder.Dispose();

        private PathDbSearchParam Param(string query)
        {
            var param = FileSearchPlanner.CreateSearchParam(query, settings.EnabledSearchFilters, null, null);
            param.MaxResults = -1;
            return param;
        }

        private async Task<string[]> Names(PathDbSearchParam param)
        {
            var hits = await search.SearchPathDb(param, new SearchSessionToken());
            return hits.Select(h => h.FileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public async Task CustomFolderIndexed_KeywordHitsPagedThroughTheTokensSession()
        {
            var info = await search.GetAllIndexerInfo();
            Assert.Equal(IndexerType.Other, info.Indexers.Single().Type);
            Assert.Equal(6u, info.IndexedItemCount);
            Assert.True(info.IsAllIndexFinished);
            Assert.Contains(root, await search.GetIndexerDiagnostics(root));

            var token = new SearchSessionToken();
            var summary = await search.SearchByScore(Param("report"), token);
            Assert.Equal(5, summary.TotalCount);
            var seen = new List<PathDbSearchResult>();
            for (int offset = 0; offset < 5; offset += 2)
                seen.AddRange(await search.GetSearchResults(token, offset, 2));
            Assert.Equal(new[] { "report1.txt", "report2.txt", "report3.md", "report4.txt", "reports" },
                seen.Select(h => h.FileName).OrderBy(n => n, StringComparer.Ordinal));
            var report4 = seen.Single(h => h.FileName == "report4.txt");
            Assert.Equal(Path.Combine(root, "reports", "report4.txt"), report4.Path);
            Assert.Equal(5ul, report4.Size);
            Assert.True(seen.Single(h => h.FileName == "reports").IsFolder);
            raw.SaveSources(); // as ApplyIndexChanges ends, without an engine error
        }

        [Fact]
        public async Task ExtensionAndFoldersOnlyFilters_AndSortByName()
        {
            var txt = Param("report");
            txt.FileExtensions = "txt";
            Assert.Equal(new[] { "report1.txt", "report2.txt", "report4.txt" }, await Names(txt));

            var folders = Param("report");
            folders.SearchFiles = false;
            Assert.Equal(new[] { "reports" }, await Names(folders));

            var token = new SearchSessionToken();
            await search.SearchSorted(Param("report"), token, SortBy.FileName, ListSortDirection.Descending);
            Assert.Equal(new[] { "reports", "report4.txt", "report3.md", "report2.txt", "report1.txt" },
                (await search.GetSearchResults(token, 0, 10)).Select(h => h.FileName));
        }

        [Fact]
        public async Task PlannedQueries_FilterKeywordNegationPhraseAndFolderPart()
        {
            // "doc " applies the built-in Documents filter: files only, document extensions.
            Assert.Equal(new[] { "report1.txt", "report2.txt", "report3.md", "report4.txt" }, await Names(Param("doc report")));
            Assert.Equal(new[] { "report1.txt", "report2.txt", "report4.txt", "reports" }, await Names(Param("report -md")));
            Assert.Equal(new[] { "report3.md" }, await Names(Param("\"report3\"")));
            Assert.Equal(new[] { "report4.txt" }, await Names(Param("reports/report")));

            settings.AllSearchFilters.Add(new SearchFilter { Keyword = "none", SearchForFiles = false, SearchForFolders = false });
            var nothing = Param("none report");
            Assert.True(nothing.MatchesNothing);
            var summary = await search.SearchByScore(nothing, new SearchSessionToken());
            Assert.Equal(0, summary.TotalCount);
            Assert.Null(summary.SessionId);
        }

        [Fact]
        public async Task LauncherFileResults_PriorFolderFirst_ThenTheRestUpToTheMaximum()
        {
            var prior = Path.Combine(root, "reports");
            var provider = new Zenmevel.Core.FileSearch.FileSearchProvider(search, Task.FromResult(prior), 3, settings);
            using (var session = new SearchSessionManager())
            {
                var items = (await provider.Search(new SearchQuery("report"), CancellationToken.None, session)).Cast<FileSystemSearchItem>().ToList();
                Assert.Equal(3, items.Count);
                Assert.Equal(new[] { "report4.txt", "reports" }, items.Take(2).Select(i => i.DisplayName).OrderBy(n => n, StringComparer.Ordinal));
                Assert.All(items.Take(2), i => Assert.True(i.InPriorFolder));
                Assert.Equal(prior, items[0].SecondaryText);
            }
        }

        [Fact]
        public async Task FacetSummaryCountsTheSessionsHitsPerExtension()
        {
            var token = new SearchSessionToken();
            await search.SearchByScore(Param("report"), token);

            var all = await search.GetFacetSummary(token, null, null, CancellationToken.None);
            Assert.Equal(4ul, all.FileCount);
            Assert.Equal(3ul, all.ExtensionCounts["txt"]);
            Assert.Equal(1ul, all.ExtensionCounts["md"]);

            var md = await search.GetFacetSummary(token, null,
                new FacetSearchFilters { IncludeFolders = false, Extensions = new List<string> { "md" } }, CancellationToken.None);
            Assert.Equal(1ul, md.FileCount);
            Assert.Null(await search.GetFacetSummary(new SearchSessionToken(), null, null, CancellationToken.None));
        }

        [Fact]
        public async Task DisposedTokenReleasesTheEngineSession()
        {
            var token = new SearchSessionToken();
            var summary = await search.SearchByScore(Param("report"), token);
            token.NotifySessionDisposed();

            Assert.Empty(await search.GetSearchResults(token, 0, 10));
            // Queued behind the release on the engine's exclusive scheduler.
            await search.SearchByScore(Param("other"), new SearchSessionToken());
            Assert.Throws<uniffi.zenmevel_engine.EngineError.UnitFailure>(() => raw.ReleaseSession(summary.SessionId));
        }

        [Fact]
        public async Task SearchOnASessionTheEngineReleased_AnswersEmpty_ThenStartsAFreshSession()
        {
            var token = new SearchSessionToken();
            var first = await search.SearchByScore(Param("report"), token);
            raw.ReleaseSession(first.SessionId);

            var lost = await search.SearchByScore(Param("report"), token);
            Assert.Equal(0, lost.TotalCount);
            Assert.Null(lost.SessionId);

            var again = await search.SearchByScore(Param("report"), token);
            Assert.Equal(5, again.TotalCount);
            Assert.NotEqual(first.SessionId, again.SessionId);
        }
    }
}
