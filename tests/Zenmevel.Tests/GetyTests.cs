using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Gety;
using Zenmevel.Core.Globals;
using Zenmevel.Core.Search;
using Zenmevel.Core.Settings;
using Zenmevel.Core.ViewModels;
using Zenmevel.Localization;
using SearchItemViewModelFactory = Zenmevel.Core.Gety.SearchItemViewModelFactory;

namespace Zenmevel.Tests
{
    // The Gety program is reached through its command line; here that is the stand-in
    // stubs/GetyCli (copied beside the tests), "installed" through GetyIntegrationService's
    // delegates and pointed at a folder the test writes through GETY_STUB_ROOT.
    // Both classes point the stand-in at their folder through process-wide variables: run them one
    // at a time, and apart from the other tests, whose child processes read the same environment.
    [CollectionDefinition("GetyStub", DisableParallelization = true)]
    public class GetyStubCollection
    {
    }

    [Collection("GetyStub")]
    public class GetyCliTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "gety-" + Guid.NewGuid().ToString("N"));

        public GetyCliTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "sub"));
            Environment.SetEnvironmentVariable("GETY_STUB_ROOT", _root);
            Environment.SetEnvironmentVariable("GETY_STUB_QUOTA", null);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GETY_STUB_ROOT", null);
            Environment.SetEnvironmentVariable("GETY_STUB_QUOTA", null);
            Directory.Delete(_root, true);
        }

        internal static GetyIntegrationService Installed(bool running = true)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GetyCli.exe");
            return new GetyIntegrationService(() => "\"" + exe + "\" \"%1\"", File.Exists, _ => null, () => running, () => DateTime.UtcNow);
        }

        internal static GetyIntegrationService NotInstalled() =>
            new GetyIntegrationService(() => null, File.Exists, _ => null, () => false, () => DateTime.UtcNow);

        [Fact]
        public async Task SearchFindsFileContentThroughTheCli()
        {
            File.WriteAllText(Path.Combine(_root, "a.txt"), "the quarterly Budget is due");
            File.WriteAllText(Path.Combine(_root, "sub", "b.md"), "budget budget: draft, due friday");
            File.WriteAllText(Path.Combine(_root, "c.txt"), "nothing here");

            var result = await new GetyCliClient(Installed()).SearchAsync("budget due", 1, CancellationToken.None);

            Assert.Equal(GetyCliStatus.Ok, result.Status);
            Assert.Equal(2, result.TotalCount);
            var hit = Assert.Single(result.GetHits(5));
            Assert.Equal(Path.Combine(_root, "sub", "b.md"), hit.Path);
            Assert.Equal("b.md", hit.Title);
            Assert.False(hit.IsSemanticOnlyMatch);
            var snippet = hit.Snippets[0];
            var range = Assert.Single(snippet.Highlights);
            Assert.Equal("budget", snippet.Text.Substring(range.Start, range.End - range.Start));
        }

        [Fact]
        public async Task CliAnswersQuotaNotRunningAndMissingInstall()
        {
            var client = new GetyCliClient(Installed());
            Environment.SetEnvironmentVariable("GETY_STUB_QUOTA", "1");
            Assert.Equal(GetyCliStatus.Ok, (await client.SearchAsync("x", 5, CancellationToken.None)).Status);
            Assert.Equal(GetyCliStatus.QuotaExceeded, (await client.SearchAsync("x", 5, CancellationToken.None)).Status);

            Environment.SetEnvironmentVariable("GETY_STUB_ROOT", Path.Combine(_root, "gone"));
            Assert.Equal(GetyCliStatus.NotRunning, (await client.SearchAsync("x", 5, CancellationToken.None)).Status);

            Assert.Equal(GetyCliStatus.NotRunning, (await new GetyCliClient(NotInstalled()).SearchAsync("x", 5, CancellationToken.None)).Status);
        }

        [Fact]
        public void ParserKeepsOnlyLocalFilesAndClampsHighlights()
        {
            var result = GetyResponseParser.ParseSearchResult(@"{""total_count"": 7, ""hits"": [
                {""matchedStrategies"": 2, ""title"": {""value"": ""web""}, ""locator"": {""web"": {""url"": ""u""}}},
                {""matchedStrategies"": 3, ""locator"": {""localFile"": {""kind"": ""File"", ""filePath"": ""/p/a.txt""}},
                 ""snippets"": [{""content"": {""value"": ""abcdef"", ""locationModifiers"": [
                     {""region"": {""start"": 4, ""end"": 99}}, {""region"": {""start"": 9, ""end"": 12}}]}, ""pageNum"": 2},
                     {""content"": {}}]}]}");

            Assert.Equal(7, result.TotalCount);
            Assert.Equal(2, result.Hits.Count);
            Assert.True(result.Hits[0].IsSemanticOnlyMatch);
            var hit = Assert.Single(result.GetHits(5));
            Assert.False(hit.IsSemanticOnlyMatch);
            var snippet = Assert.Single(hit.Snippets);
            Assert.Equal(2, snippet.PageNum);
            var range = Assert.Single(snippet.Highlights);
            Assert.Equal((4, 6), (range.Start, range.End));
        }

        [Fact]
        public void QuoteArgumentFollowsWindowsCommandLineRules()
        {
            Assert.Equal("\"\"", GetyCliClient.QuoteArgument(string.Empty));
            Assert.Equal("\"say \\\"hi\\\"\"", GetyCliClient.QuoteArgument("say \"hi\""));
            Assert.Equal("\"C:\\a b\\\\\"", GetyCliClient.QuoteArgument("C:\\a b\\"));
            Assert.Equal("\"a\\\\\\\"b\"", GetyCliClient.QuoteArgument("a\\\"b"));
        }
    }

    public class GetyHandoffGateTests
    {
        private readonly ZenmevelSettings _settings = new ZenmevelSettings();
        private DateTime _now = new DateTime(2024, 3, 4, 10, 0, 0);
        private int _saves;

        private GetyHandoffGate Gate() => new GetyHandoffGate(_settings, () => _saves++, () => _now);

        private GetyHandoffGate PastGrace()
        {
            _settings.GetyFirstSeenDate = _now.AddDays(-7);
            return Gate();
        }

        [Fact]
        public void FirstSessionOnlyRecordsTheDateAndTheGraceLastsSevenDays()
        {
            var gate = Gate();
            Assert.False(gate.CanShowPromo());
            Assert.Equal(_now, _settings.GetyFirstSeenDate);
            Assert.Equal(1, _saves);

            _now = _now.AddDays(7).AddMinutes(-1);
            Assert.False(gate.CanShowPromo());
            _now = _now.AddMinutes(1);
            Assert.True(gate.CanShowPromo());
        }

        [Fact]
        public void AtMostOneMomentADayAndThreeAWeek()
        {
            var gate = PastGrace();
            for (var day = 0; day < 3; day++)
            {
                Assert.True(gate.CanShowPromo());
                gate.RecordShown();
                Assert.False(gate.CanShowPromo());
                _now = _now.AddDays(1);
            }

            Assert.False(gate.CanShowPromo());
            _now = _now.AddDays(4);
            Assert.True(gate.CanShowPromo());
            gate.RecordShown();
            Assert.Equal(3, _settings.GetyHandoffRecentShownTimes.Count);
        }

        [Fact]
        public void DismissSilencesSevenDaysThenThirtyUntilRestoredAndDisableStopsIt()
        {
            var gate = PastGrace();
            gate.RecordDismissed();
            Assert.Equal(_now.AddDays(7), _settings.GetyHandoffSilencedUntil);
            _now = _now.AddDays(7);
            Assert.True(gate.CanShowPromo());

            gate.RecordDismissed();
            Assert.Equal(2, gate.DismissCount);
            _now = _now.AddDays(29);
            Assert.False(gate.CanShowPromo());
            _now = _now.AddDays(1);
            Assert.True(gate.CanShowPromo());

            gate.Disable();
            Assert.False(gate.CanShowPromo());
            gate.RecordDismissed();
            gate.RestorePrompts();
            Assert.True(gate.CanShowPromo());
            Assert.Equal(0, gate.DismissCount);
        }

        [Fact]
        public void VariantIsAssignedOnceAsAppOrBrowser()
        {
            var variant = Gate().GetOrAssignVariant();
            Assert.Contains(variant, new[] { "app", "browser" });
            Assert.Equal(variant, Gate().GetOrAssignVariant());
        }
    }

    internal sealed class RecordingTrackingHub : ITrackingEventHub
    {
        public List<ITrackingEvent> Events { get; } = new List<ITrackingEvent>();

        public void Track(ITrackingEvent trackingEvent) => Events.Add(trackingEvent);
    }

    // The launcher's zero-results fallback and the "go" mode, joined to the stand-in as the program joins them.
    [Collection("GetyStub")]
    public class GetyHandoffProviderTests : IDisposable
    {
        private readonly GetyCliTests _cli = new GetyCliTests();
        private readonly string _root = Environment.GetEnvironmentVariable("GETY_STUB_ROOT");
        private readonly ZenmevelSettings _settings = new ZenmevelSettings { GetyFirstSeenDate = DateTime.Now.AddDays(-8) };
        private readonly RecordingTrackingHub _hub = new RecordingTrackingHub();
        private readonly List<string> _opened = new List<string>();

        public void Dispose() => _cli.Dispose();

        private GetyZeroResultsHandoffProvider Provider(GetyIntegrationService service)
        {
            var gate = new GetyHandoffGate(_settings, () => { }, () => DateTime.Now);
            return new GetyZeroResultsHandoffProvider(service, gate, new GetyRepeatedMissTracker(), new GetyCliClient(service),
                _settings, () => { }, _hub, null, null, null, _opened.Add, () => DateTime.Now);
        }

        private string Write(string name, string text)
        {
            var path = Path.Combine(_root, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public async Task ContentQueryWithoutResultsShowsInlineHitsFromGety()
        {
            var paths = Enumerable.Range(0, 6).Select(i => Write("n" + i + ".txt", "minutes of the budget meeting " + i)).ToList();

            var items = await Provider(GetyCliTests.Installed()).GetFallbackItemsAsync("budget meeting", CancellationToken.None);

            Assert.IsType<GroupTitleSearchItemViewModel>(items[0]);
            var hits = items.Skip(1).Take(5).Cast<GetyContentSearchItemViewModel>().Select(h => h.Hit.Path).ToList();
            Assert.Equal(5, hits.Count);
            Assert.Subset(new HashSet<string>(paths), new HashSet<string>(hits));
            var cap = Assert.IsType<GetyHandoffSearchItemViewModel>(items[6]);
            Assert.Equal(GetyTrackingEvent.TriggerCapNotice, cap.Trigger);
            Assert.Equal(string.Format(Loc.Get(LocKey.GetyTotalMatchesCount), 6), cap.Title);
            Assert.Equal(GetyTrackingEvent.TriggerContentIntent, Assert.IsType<GetyHandoffShownTrackingEvent>(Assert.Single(_hub.Events)).Trigger);
            Assert.True(_settings.GetyInlineNoticeShown);
        }

        [Fact]
        public async Task QuotaAndNotRunningGiveTheirRows()
        {
            Write("a.txt", "budget meeting");
            Environment.SetEnvironmentVariable("GETY_STUB_QUOTA", "0");
            var quota = Assert.IsType<GetyHandoffSearchItemViewModel>(Assert.Single(
                await Provider(GetyCliTests.Installed()).GetFallbackItemsAsync("budget meeting", CancellationToken.None)));
            Assert.Equal(GetyTrackingEvent.TriggerQuotaExceeded, quota.Trigger);
            Assert.Equal(Loc.Get(LocKey.GetyQuotaExceeded), quota.Title);

            var notRunning = Assert.IsType<GetyHandoffSearchItemViewModel>(Assert.Single(
                await Provider(GetyCliTests.Installed(running: false)).GetFallbackItemsAsync("budget meeting", CancellationToken.None)));
            Assert.Equal(GetyTrackingEvent.TriggerContentIntent, notRunning.Trigger);
            Assert.Empty(notRunning.InlineActions);

            // The hand-off row of an installed Gety opens its deep link with the inline source.
            await notRunning.Execute();
            Assert.Equal(GetyUrls.BuildSearchDeepLink("budget meeting", GetyUrls.SourceInline), Assert.Single(_opened));
        }

        [Fact]
        public async Task PromoFollowsTheGateAndFileLikeQueriesStayFileSearch()
        {
            var provider = Provider(GetyCliTests.NotInstalled());
            Assert.Null(await provider.GetFallbackItemsAsync("report.docx", CancellationToken.None));

            var promo = Assert.IsType<GetyHandoffSearchItemViewModel>(Assert.Single(
                await provider.GetFallbackItemsAsync("budget meeting", CancellationToken.None)));
            Assert.Equal(GetyTrackingEvent.TriggerShortcut, promo.Trigger);
            Assert.Equal(_settings.GetyHandoffVariant, promo.Variant);
            Assert.Equal(Loc.Get(promo.Variant == "app"
                ? LocKey.Page_Settings_Plugins_FileApp_GetyTip_Prompt_Name_App
                : LocKey.Page_Settings_Plugins_FileApp_GetyTip_Prompt_Name_Browser), promo.Title);

            await promo.Execute();
            Assert.Equal(ZenmevelUrls.GetGetyHandoffLandingUrl(promo.Trigger, promo.Variant), Assert.Single(_opened));

            Assert.Equal(SearchItemInlineActionResult.RemoveSearchItem, await promo.InlineActions[0].Execute());
            Assert.Equal(1, _settings.GetyHandoffDismissCount);
            Assert.Null(await provider.GetFallbackItemsAsync("budget meeting", CancellationToken.None));
        }

        [Fact]
        public async Task KeywordModeListsHitsAndItsRowsSendTheKeywordSource()
        {
            var path = Write("a.txt", "budget meeting");
            var service = GetyCliTests.Installed();
            var provider = new GetyKeywordSearchProvider(service, new GetyCliClient(service), _hub) { DebounceDelayMs = 0 };

            var item = Assert.Single(await provider.Search(new SearchQuery("budget"), CancellationToken.None, null));
            Assert.Equal(path, Assert.IsType<GetyPathSearchItem>(item).Hit.Path);

            var missing = Assert.Single(await new GetyKeywordSearchProvider(GetyCliTests.NotInstalled(), new GetyCliClient(service), _hub) { DebounceDelayMs = 0 }
                .Search(new SearchQuery("budget"), CancellationToken.None, null));
            Assert.Equal("not_installed", Assert.IsType<GetyAnnotatedSearchItem>(missing).Subtitle);

            var factory = new SearchItemViewModelFactory(null, null, null, service, new GetyHandoffGate(_settings, () => { }, () => DateTime.Now), _hub, _opened.Add);
            var row = (GetyHandoffSearchItemViewModel)factory.CreateViewModel(new GetyAnnotatedSearchItem { Query = "budget", Title = GetyUrls.SourceKeyword, IsHighlighted = true });
            await row.Execute();
            Assert.Equal(GetyUrls.BuildSearchDeepLink("budget", GetyUrls.SourceKeyword), Assert.Single(_opened));
        }

        [Fact]
        public async Task InstallProviderStartsGetyWithTheQuery()
        {
            string started = null;
            var provider = new GetyInstallSearchProvider("plan \"q\"", GetyCliTests.Installed(), (exe, args) => started = args);
            Assert.Empty(await provider.Search(new SearchQuery("zzzz-no-match"), CancellationToken.None, null));

            var item = Assert.IsType<Zenmevel.Core.Actions.CommandSearchItem>(
                Assert.Single(await provider.Search(new SearchQuery(string.Empty), CancellationToken.None, null)));
            await item.CommandViewModel.Execute();
            Assert.Equal("--mode \"\" --app \"plan \\\"q\\\"\"", started);
        }
    }
}
