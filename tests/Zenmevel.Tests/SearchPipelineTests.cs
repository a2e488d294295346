using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xunit;
using Zenmevel.Core;
using Zenmevel.Core.Actions;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Commands;
using Zenmevel.Core.History;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.Search;
using Zenmevel.Core.Settings;
using Zenmevel.Tests.Engine;
using Zenmevel.Core.ViewModels;
using Zenmevel.FileAppPlugin;
using Zenmevel.Views.ViewModels;

namespace Zenmevel.Tests
{
    public class SearchPipelineTests
    {
        private sealed class NoHistory : IHistoryAccessStore
        {
            public Task<HistoryRecord> GetEntryAsync(HistoryKey key) => Task.FromResult<HistoryRecord>(null);
            public void SetLastAccess(HistoryKey key, DateTime now) { }
            public void ClearAll() { }
        }

        private sealed class Provider : ISearchProvider
        {
            private readonly Func<SearchQuery, CancellationToken, Task<List<ISearchItem>>> search;
            public int Calls;

            public Provider(Func<SearchQuery, CancellationToken, Task<List<ISearchItem>>> search) => this.search = search;

            public Provider(params (string Path, int Score)[] hits) : this((q, t) => Task.FromResult(
                hits.Select(h => (ISearchItem)new FileSystemSearchItem(h.Path, false, h.Path, q.Query) { MatchScore = h.Score }).ToList()))
            {
            }

            public Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken token, ISearchSession session)
            {
                Calls++;
                return search(query, token);
            }
        }

        private sealed class Rows : ISearchItemViewModelFactory
        {
            public IOpenFile OpenFile;
            public IDeadPathReporter DeadPaths;

            public ISearchItemViewModel CreateViewModel(ISearchItem item) =>
                new PathSearchItemViewModel((FileSystemSearchItem)item, null, OpenFile, DeadPaths);
        }

        private sealed class Fallback : IZeroResultsFallbackProvider
        {
            public readonly List<(string, bool)> Completed = new List<(string, bool)>();

            public void OnSearchCompleted(string query, bool hasResults) => Completed.Add((query, hasResults));

            public Task<IReadOnlyList<ISearchItemViewModel>> GetFallbackItemsAsync(string query, CancellationToken ct) =>
                Task.FromResult<IReadOnlyList<ISearchItemViewModel>>(new ISearchItemViewModel[]
                {
                    new GroupTitleSearchItemViewModel(new TitledSearchItem("no hits for " + query))
                });
        }

        private sealed class Opener : IOpenFile
        {
            public bool Result;
            public readonly List<string> Opened = new List<string>();

            public Task<bool> OpenFile(string path)
            {
                Opened.Add(path);
                return Task.FromResult(Result);
            }
        }

        private sealed class Recorder : IResultReporter, IDeadPathReporter, ITrackingEventListener
        {
            public readonly List<(ISearchItem Item, string Query, int Index)> Reported = new List<(ISearchItem, string, int)>();
            public readonly List<string> DeadPaths = new List<string>();
            public readonly List<ITrackingEvent> Events = new List<ITrackingEvent>();

            public void ReportResult(ISearchItem item, string query, int index, string source) => Reported.Add((item, query, index));
            public void ReportDeadPath(string path) => DeadPaths.Add(path);
            public void OnTrackingEvent(ITrackingEvent trackingEvent) => Events.Add(trackingEvent);
        }

        private static SearchMode RankedMode(Rows rows, params ISearchProvider[] providers)
        {
            var mode = new SearchMode(new ResultRanker(new NoHistory(), 50), rows);
            foreach (var provider in providers)
                mode.AddSearchProvider(provider);
            return mode;
        }

        [Fact]
        public async Task TwoProviders_GiveMergedRankedRows_AndAnEmptyQuerySearchesNothing()
        {
            var first = new Provider(("/d/report.txt", 20), ("/d/notes.txt", 5));
            var second = new Provider(("/d/repo.md", 90), ("/d/report.txt", 20));
            var mode = RankedMode(new Rows(), first, second);

            await mode.SearchAsync("rep");

            Assert.Equal(new[] { "/d/repo.md", "/d/report.txt", "/d/notes.txt" },
                mode.Results.Cast<PathSearchItemViewModel>().Select(r => r.Path));
            Assert.Same(mode.Results[0], mode.SelectedItem);

            await mode.SearchAsync("");

            Assert.Empty(mode.Results);
            Assert.Equal(1, first.Calls);
            Assert.Equal(1, second.Calls);
        }

        [Fact]
        public async Task NewQuery_CancelsThePreviousSearch_AndItsRowsNeverShow()
        {
            var slowCancelled = new TaskCompletionSource<bool>();
            var provider = new Provider(async (q, token) =>
            {
                if (q.Query == "slow")
                {
                    using (token.Register(() => slowCancelled.TrySetResult(true)))
                        await slowCancelled.Task;
                }
                return new List<ISearchItem> { new FileSystemSearchItem("/d/" + q.Query, false, q.Query, q.Query) };
            });
            var mode = RankedMode(new Rows(), provider);

            var slow = mode.SearchAsync("slow");
            await mode.SearchAsync("fast");
            await slow;

            Assert.True(slowCancelled.Task.IsCompleted);
            Assert.Equal(new[] { "/d/fast" }, mode.Results.Cast<PathSearchItemViewModel>().Select(r => r.Path));
        }

        [Fact]
        public async Task ZeroResultsFallback_FillsOnlyAnEmptyResult()
        {
            var fallback = new Fallback();
            var hits = new List<ISearchItem>();
            var mode = RankedMode(new Rows(), new Provider((q, t) => Task.FromResult(hits.ToList())));
            mode.ZeroResultsFallbackProvider = fallback;

            await mode.SearchAsync("zzz");

            Assert.Equal("no hits for zzz", Assert.Single(mode.Results).Title);
            Assert.False(mode.Results[0].IsSelectable);
            Assert.Null(mode.SelectedItem);

            hits.Add(new FileSystemSearchItem("/d/zzz.txt", false, "zzz.txt", "zzz"));
            await mode.SearchAsync("zzz");

            Assert.Equal("zzz.txt", Assert.Single(mode.Results).Title);
            Assert.Equal(new[] { ("zzz", false), ("zzz", true) }, fallback.Completed);
        }

        private sealed class AnalyticsClient : IAnalyticsClient
        {
            public readonly List<string> Calls = new List<string>();
            public void Identify(string userId, IDictionary<string, object> properties) => Calls.Add("identify");
            public void Group(string userId, string groupId, string groupType, IDictionary<string, object> properties) => Calls.Add("group");
            public void Track(string userId, string eventName, IDictionary<string, object> properties) => Calls.Add(eventName);
            public Task FlushAsync() => Task.CompletedTask;
        }

        [Fact]
        public void AnalyticsTurnedOff_NothingReachesTheAnalyticsClient()
        {
            var client = new AnalyticsClient();
            var tracker = new AnalyticsTracker(client, new ZenmevelSettings { EnableAnalytics = false });

            new TrackingEventForwarder(tracker).OnTrackingEvent(new ShowPopupMenuTrackingEvent());

            Assert.Empty(client.Calls);
        }

        [Fact]
        public async Task ExecutingARow_ReportsItToTheReporterAndTheTrackingHub()
        {
            var recorder = new Recorder();
            var opener = new Opener { Result = true };
            var mode = RankedMode(new Rows { OpenFile = opener, DeadPaths = recorder },
                new Provider(("/d/report.txt", 20), ("/d/repo.md", 90)));
            var hub = new TrackingEventHub(new ITrackingEventListener[] { recorder });
            var bar = new SearchBarViewModel(new SearchBarViewModelSettings(), () => mode, "test", hub);
            // Wired as the launcher and file-manager factories wire it.
            bar.ItemExecuted += (item, query, index) =>
            {
                recorder.ReportResult(item, query, index.GetValueOrDefault(-1), "test");
                hub.TrackSearchItemExecution(item, query, index, "test");
            };
            var closed = 0;
            bar.CloseWindow += () => closed++;

            bar.Query = "rep";
            await mode.SearchAsync("rep");
            var row = mode.Results[1];
            await bar.ExecuteItem(row);

            var reported = Assert.Single(recorder.Reported);
            Assert.Same(row.SearchItem, reported.Item);
            Assert.Equal(("rep", 1), (reported.Query, reported.Index));
            var tracked = Assert.IsType<ExecuteSearchItemTrackingEvent>(Assert.Single(recorder.Events));
            Assert.Equal((1, 3), (tracked.Index.Value, tracked.QueryLen));
            Assert.Equal(new[] { "/d/report.txt" }, opener.Opened);
            Assert.Equal(1, closed);
        }

        [Fact]
        public async Task BarKeys_EnterRunsTheSelectedRow_EscClosesTheBar()
        {
            var opener = new Opener { Result = true };
            var mode = RankedMode(new Rows { OpenFile = opener }, new Provider(("/d/report.txt", 20), ("/d/repo.md", 90)));
            var bar = new SearchBarViewModel(new SearchBarViewModelSettings(), () => mode, "test", null);
            var closed = 0;
            bar.CloseWindow += () => closed++;
            bar.Query = "rep";
            await mode.SearchAsync("rep");
            mode.SelectedItem = mode.Results[0];
            Assert.True(SearchBarKeyRouting.TryHandleKeyDown(Key.Down, ModifierKeys.None, bar));
            Assert.Same(mode.Results[1], mode.SelectedItem);

            Assert.True(SearchBarKeyRouting.TryHandleKeyDown(Key.Return, ModifierKeys.None, bar));
            Assert.Equal(new[] { "/d/report.txt" }, opener.Opened);
            Assert.True(SearchBarKeyRouting.TryHandleKeyDown(Key.Escape, ModifierKeys.None, bar));
            Assert.Equal(2, closed);
        }

        [Fact]
        public async Task ARowOfAMissingFile_ReportsTheDeadPath_ThoughTheOpenerAnswersTrueAsTheShellDoes()
        {
            var recorder = new Recorder();
            var missing = "/nonexistent-" + Guid.NewGuid().ToString("N");
            var mode = RankedMode(new Rows { OpenFile = new Opener { Result = true }, DeadPaths = recorder },
                new Provider((missing, 20)));

            await mode.SearchAsync("x");
            await mode.Results[0].Execute();

            Assert.Equal(new[] { missing }, recorder.DeadPaths);
        }

        [Fact]
        public async Task KeywordEntersItsMode_AndAModeHotkeyThatResetsLeavesIt()
        {
            var keywordProvider = new Provider(("/k/hit", 10));
            var keywordMode = RankedMode(new Rows(), keywordProvider);
            var ran = 0;
            keywordMode.Hotkeys[0x241] = () => { ran++; return SearchBarHotkeyExecutionResult.ResetSearchBar; };
            var defaultMode = RankedMode(new Rows(), new Provider(("/d/hit", 10)));
            var bar = new SearchBarViewModel(new SearchBarViewModelSettings(), () => defaultMode, "test", null);
            bar.SetUpSearchMode("go", () => keywordMode);

            bar.Query = "go some text";
            await keywordMode.SearchAsync(bar.Query);

            Assert.Same(keywordMode, bar.ActiveMode);
            Assert.Equal("some text", bar.Query);

            Assert.True(bar.HandleHotkey(0x241, false));
            Assert.False(bar.HandleHotkey(0x242, false));

            Assert.Equal(1, ran);
            Assert.Same(defaultMode, bar.ActiveMode);
            Assert.Equal("", bar.Query);
        }

        private sealed class FolderOpener : IOpenFolder
        {
            public readonly List<string> Opened = new List<string>();

            public Task<bool> OpenFolder(string path)
            {
                Opened.Add(path);
                return Task.FromResult(true);
            }
        }

        private sealed class NotPro : IProBadgeViewModel
        {
            public readonly List<string> UpgradeOffers = new List<string>();
            public bool IsPro => false;
            public void ShowUpgradeDialog(string source, bool force) => UpgradeOffers.Add(source);
        }

        [Fact]
        public async Task FactoryRows_OpenFoldersAndFilesThroughTheWindowsOpeners()
        {
            var folders = new FolderOpener();
            var files = new Opener { Result = true };
            var factory = new SearchItemViewModelFactory(folders, files, new PathSearchItemFactory(new NotPro()), new Recorder(), true);

            await factory.CreateViewModel(new FileSystemSearchItem("/d/docs", true, "docs", "do")).Execute();
            await factory.CreateViewModel(new FileSystemSearchItem("/d/docs/a.txt", false, "a.txt", "a")).Execute();

            Assert.Equal(new[] { "/d/docs" }, folders.Opened);
            Assert.Equal(new[] { "/d/docs/a.txt" }, files.Opened);
        }

        [Fact]
        public async Task AProOnlyHit_ForAUserWithoutPro_OffersTheUpgradeInsteadOfOpening()
        {
            var pro = new NotPro();
            var files = new Opener { Result = true };
            var factory = new SearchItemViewModelFactory(new FolderOpener(), files, new PathSearchItemFactory(pro), new Recorder(), true);

            var row = (PathSearchItemViewModel)factory.CreateViewModel(
                new FileSystemSearchItem("/d/a.txt", false, "a.txt", "a") { IndexerType = Zenmevel.Common.IndexerType.Other });
            await row.Execute();

            Assert.True(row.IsProResult);
            Assert.Empty(files.Opened);
            Assert.Single(pro.UpgradeOffers);
        }

        private sealed class NoRecentNames : IRecentNameLoader
        {
            public Task<IList<string>> LoadNamesAsync(int limit) => Task.FromResult<IList<string>>(new List<string>());
        }

        [Fact]
        public async Task ExplorerBar_FromTheSearchModeFactory_MergesIndexAndHistoryHits_AndOpensThroughThePlugin()
        {
            using (var folder = new IndexedFolder())
            {
                var window = await HookTests.RoutingPluginWindow();
                var tab = FileAppExtensions.GetFolderProvider(window);
                await FileAppExtensions.GetOpenFolderProvider(window).OpenFolder(folder.Root);
                var historyOnly = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N") + ".txt");
                File.WriteAllText(historyOnly, "h");
                var history = new HistoryPathDatabase(Path.Combine(Path.GetTempPath(), "zenmevel-paths-" + Guid.NewGuid().ToString("N") + ".json"));
                history.AddPath(historyOnly, false, DateTime.Now);
                history.AddPath(Path.Combine(folder.Root, "report1.txt"), false, DateTime.Now);
                var recorder = new Recorder();
                var factory = new SearchModeFactory(new NoHistory(), folder.Search, CommandTests.Commands(), history, recorder,
                    new CommandViewModelFactory(new IBuiltinCommandHandler[0]), new ActionRegistry(), new ShellOpener(new ZenmevelSettings()),
                    new PathSearchItemFactory(null), new ZenmevelSettings(), new NoRecentNames(), recorder, folder.Settings,
                    new TrackingEventHub(new ITrackingEventListener[] { recorder }));

                var bar = new SearchBarFactory(factory).CreateSearchBar(window);
                bar.Query = "report";
                await bar.ActiveMode.SearchAsync("report");

                var paths = bar.ActiveMode.Results.OfType<PathSearchItemViewModel>().Select(r => r.Path).ToList();
                Assert.Equal(paths.Distinct(), paths);
                Assert.Contains(historyOnly, paths);
                Assert.Contains(Path.Combine(folder.Root, "report1.txt"), paths);
                Assert.Contains(Path.Combine(folder.Root, "reports"), paths);

                var reports = bar.ActiveMode.Results.OfType<PathSearchItemViewModel>().Single(r => r.Path == Path.Combine(folder.Root, "reports"));
                await bar.ExecuteItem(reports);

                Assert.Equal(Path.Combine(folder.Root, "reports"), await tab.GetCurrentFolder());
                Assert.Same(reports.SearchItem, Assert.Single(recorder.Reported).Item);
                Assert.IsType<ExecuteSearchItemTrackingEvent>(Assert.Single(recorder.Events));
                File.Delete(historyOnly);
            }
        }
    }
}
