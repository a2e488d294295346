using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zenmevel.Core.Gety;
using Zenmevel.Core.Settings;

namespace Zenmevel.Tests
{
    // The Gety program is reached through its command line; here that is the stand-in
    // stubs/GetyCli (copied beside the tests), "installed" through GetyIntegrationService's
    // delegates and pointed at a folder the test writes through GETY_STUB_ROOT.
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
}
