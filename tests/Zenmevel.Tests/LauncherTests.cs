using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Linq;
using Xunit;
using Zenmevel.Core.Actions;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Commands.Implementations;
using Zenmevel.Core.Extension;
using Zenmevel.Core.Gety;
using Zenmevel.Core.History;
using Zenmevel.Core.Launcher;
using Zenmevel.Core.Recommendations;
using Zenmevel.Core.Settings;
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;
using Zenmevel.FileAppPlugin;
using Zenmevel.Core.WebSearch;

namespace Zenmevel.Tests
{
    public class WebSearchTests
    {
        private static Task<List<ISearchItem>> Search(ISearchProvider provider, string text) =>
            provider.Search(new SearchQuery(text), CancellationToken.None, null);

        [Fact]
        public async Task KeywordWebsiteQuery_YieldsItsUrlItem()
        {
            var websites = new List<WebsiteItem>
            {
                new WebsiteItem { Keyword = "g", Title = "Search", Url = "https://search.test/?q={query}" },
                new WebsiteItem { Keyword = "home", Title = "Home", Url = "https://home.test/" },
                new WebsiteItem { Keyword = "gh", Title = "Off", Url = "https://off.test/?q={query}", Enabled = false },
            };
            var provider = new Zenmevel.Core.Search.WebsiteSearchProvider(websites);

            var item = Assert.IsType<WebSearchItem>(Assert.Single(await Search(provider, "G red fox")));
            Assert.Equal("https://search.test/?q={query}", item.Url);
            Assert.Equal("red fox", item.Query);
            Assert.Equal("g", item.Keyword);
            Assert.Equal("g$", item.AutoCompletionKeyword);

            // A typed keyword prefix offers the websites it begins; one without {query} takes no text.
            Assert.Equal(new[] { "Search", "Home" }, (await Search(provider, "")).Cast<WebSearchItem>().Select(i => i.Title));
            Assert.Equal("home", ((WebSearchItem)Assert.Single(await Search(provider, "ho"))).AutoCompletionKeyword);
            Assert.Empty(await Search(provider, "home page"));
            Assert.Empty(await Search(provider, "gx fox"));
        }

        [Fact]
        public async Task TypedUrl_YieldsTheOpenItem()
        {
            var item = Assert.IsType<WebSearchItem>(Assert.Single(await Search(new HelpSearchProvider(), "www.example.com/a?b=1")));
            Assert.Equal("https://www.example.com/a?b=1", item.Url);
            Assert.Equal("http://example.com/x", HelpSearchProvider.GetUrlFromQuery("http://example.com/x"));
            Assert.Null(HelpSearchProvider.GetUrlFromQuery("ftp://example.com/x"));
            Assert.Empty(await Search(new HelpSearchProvider(), "report 2024.docx"));
        }
    }

    public class WebSuggestionTests
    {
        // A suggestion server on 127.0.0.1 that answers "q" with two suggestions, or fails with 500.
        private sealed class SuggestionServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly List<string> Queries = new List<string>();
            public string Prefix { get; }

            public SuggestionServer(bool fail = false)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Prefix = $"http://127.0.0.1:{port}/";
                _listener.Prefixes.Add(Prefix);
                _listener.Start();
                Task.Run(() =>
                {
                    while (_listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = _listener.GetContext(); } catch { return; }
                        var q = context.Request.QueryString["q"];
                        lock (Queries) Queries.Add(q);
                        var body = Encoding.UTF8.GetBytes(fail ? "oops" : $"[\"{q}\",[\"{q} one\",\"{q} two\"]]");
                        context.Response.StatusCode = fail ? 500 : 200;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
            }

            public void Dispose() => _listener.Close();
        }

        [Fact]
        public async Task WebsiteMode_ShowsTheTypedTextFirst_ThenSuggestionsFromTheSuggestionUrl()
        {
            using (var server = new SuggestionServer())
            {
                var website = new WebsiteItem { Keyword = "f", Title = "Foxes", Url = "http://127.0.0.1/s?q={query}",
                    SuggestionProvider = WebSearchSuggestionProviderType.Custom, SuggestionUrl = server.Prefix + "complete?q={query}" };
                var query = new SearchQuery("red fox");
                var suggested = await new Zenmevel.Core.WebSearch.WebsiteSearchProvider(website, new CustomWebsiteSuggester(website.SuggestionUrl))
                    .Search(query, CancellationToken.None, null);
                var typed = await new WebSuggestSearchProvider(website).Search(query, CancellationToken.None, null);
                // A suggestion that repeats the typed text is shown once.
                suggested.Add(new WebSearchItem(website.Title, website.Url, null, "RED FOX", null, null));
                var rows = (await new WebSuggestHistoryService().FilterAsync(suggested.Concat(typed).ToList(), CancellationToken.None))
                    .Cast<WebSearchItem>().ToList();

                Assert.Equal(new[] { "red fox", "red fox one", "red fox two" }, rows.Select(r => r.Query));
                Assert.All(rows, r => Assert.Equal(website.Url, r.Url));
                Assert.Equal("f", rows[0].Keyword);
                Assert.Equal(new[] { "red fox" }, server.Queries);
            }
        }

        [Fact]
        public async Task FailingSuggestionServer_GivesNoSuggestions()
        {
            using (var server = new SuggestionServer(fail: true))
            {
                var suggester = new CustomWebsiteSuggester(server.Prefix + "complete?q={query}");
                Assert.Empty(await suggester.GetSuggestionsAsync("fox", CancellationToken.None));
            }
        }
    }

    public class ExtensionTests
    {
        // An extension folder whose script answers a search with two rows and records a run.
        // The host runs scripts with node; the test hands it sh, which reads the same request on stdin.
        internal static ExtensionHost MakeHost(string root)
        {
            var dir = Path.Combine(root, "notes");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "package.json"), "{\"name\":\"Notes\",\"main\":\"index.sh\",\"showPreview\":true}");
            File.WriteAllText(Path.Combine(dir, "index.sh"), @"req=$(cat)
case ""$req"" in
  *'""action"":""search""'*) q=${req#*'""query"":""'}; q=${q%%'""'*}; printf '[{""id"":""a"",""title"":""%s note""},{""id"":""b"",""title"":""%s memo"",""subtitle"":""s""}]' ""$q"" ""$q"" ;;
  *'""action"":""run""'*) echo ""$req"" > ran.txt ;;
esac
");
            Directory.CreateDirectory(Path.Combine(root, "not-an-extension"));
            return new ExtensionHost(root, "/bin/sh");
        }

        [Fact]
        public async Task ExtensionWithKeyword_GetsItsMode_AndRunsTheChosenRow()
        {
            var root = Path.Combine(Path.GetTempPath(), "zm-ext-" + Guid.NewGuid().ToString("N"));
            try
            {
                var settings = new ExtensionSettings(MakeHost(root));
                var (extension, setting) = Assert.Single(settings.GetAllExtensions());
                Assert.Equal("Notes", extension.Name);
                Assert.True(extension.ShowPreview);
                // Enabled without a keyword, it searches in the launcher's default mode.
                Assert.Single(settings.GetCustomSearchProviders());
                setting.Keyword = "nt";
                Assert.Empty(settings.GetCustomSearchProviders());

                var items = await extension.CreateSearchProvider().Search(new SearchQuery("red"), CancellationToken.None, null);
                Assert.Equal(new[] { "red note", "red memo" }, items.Cast<NodeExtensionSearchItem>().Select(i => i.Title));
                var row = new NodeExtensionSearchItemViewModel(new ExtensionHost(root, "/bin/sh"), (NodeExtensionSearchItem)items[1]);
                Assert.Equal("s", row.Subtitle);
                await row.Execute();
                Assert.Contains("\"id\":\"b\"", File.ReadAllText(Path.Combine(root, "notes", "ran.txt")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }

    public class ActionModeTests
    {
        private sealed class Opener : IOpenFolder, IOpenFolderAndSelectFile
        {
            public readonly List<string> Selected = new List<string>();
            public Task<bool> OpenFolder(string path) => Task.FromResult(true);
            public Task<bool> OpenFolderAndSelectFile(string path)
            {
                Selected.Add(path);
                return Task.FromResult(true);
            }
        }

        [Fact]
        public async Task ActionMode_OnAPath_ListsTheEnabledActions_AndRunsThemOnThatPath()
        {
            var opener = new Opener();
            var registry = new ActionRegistry();
            registry.Actions.Add(new BuiltinCommand { Type = BuiltinCommandType.OpenContainingFolderAction });
            registry.Actions.Add(new BuiltinCommand { Type = BuiltinCommandType.CopyFileNameAction });
            registry.Actions.Add(new BuiltinCommand { Type = BuiltinCommandType.CopyPathAction, Enabled = false });
            var catalog = new CommandViewModelFactory(new IBuiltinCommandHandler[]
                { new OpenContainingFolderCommand(), new CopyFileNameCommand(), new CopyPathCommand() });
            var context = new CommandContext { OpenFolder = opener, OpenFolderAndSelectFile = opener };
            // As the launcher's modes are given their action mode.
            var mode = new SearchMode(new PassThroughFilter(), new SearchModeResults())
            {
                ActionSearchProvider = new ActionModeSearchProvider(registry, context, catalog)
            };
            var path = Path.Combine(Path.GetTempPath(), "report.txt");

            Assert.Null(await mode.CreateActionModeAsync(new TitledSearchItem("no path")));
            var actions = await mode.CreateActionModeAsync(new FileSystemSearchItem(path, false, path, "rep"));
            Assert.Equal(SearchModeKind.Action, actions.Kind);
            await actions.SearchAsync("");

            // The shell context menu gives nothing off Windows; the two enabled actions remain.
            var titles = catalog.CreateViewModelDispatcher(new CommandContext { OpenFolder = opener, WindowSwitcher = () => Task.FromResult(path) });
            var open = titles.CreateBuiltin(BuiltinCommandType.OpenContainingFolderAction, null).Title;
            var name = titles.CreateBuiltin(BuiltinCommandType.CopyFileNameAction, null).Title;
            Assert.Equal(new[] { open, name }, actions.Results.Select(r => r.Title));
            await actions.Results[0].Execute();
            Assert.Equal(new[] { path }, opener.Selected);
        }
    }

    public class LauncherTests : IDisposable
    {
        private readonly Engine.IndexedFolder files = new Engine.IndexedFolder();
        private readonly string root = Path.Combine(Path.GetTempPath(), "zm-launcher-" + Guid.NewGuid().ToString("N"));

        public LauncherTests() => Directory.CreateDirectory(root);

        public void Dispose()
        {
            files.Dispose();
            Directory.Delete(root, true);
        }

        // The launcher factory as the start builds it; the Windows sources (the apps folder, the
        // registry probes of Gety, the recent-files sources) are fakes, files come from an indexed folder.
        private (LauncherViewModelFactory, ExtensionSettings, WebSearchSettings) Factory()
        {
            var history = new HistoryPathDatabase(Path.Combine(root, "PathHistory.json"));
            var searchHistory = new SearchHistoryStore(Path.Combine(root, "SearchHistory.json"));
            var extensions = new ExtensionSettings(ExtensionTests.MakeHost(Path.Combine(root, "extensions")));
            var web = new WebSearchSettings();
            var commands = CommandTests.Commands(new CustomCommand { Keyword = "reportgen", Title = "Report generator", Path = "gen.exe", Parameter = "--new" });
            var apps = new InstalledAppsProvider(() => new List<InstalledApp>
            {
                new InstalledApp { Name = "Report Designer", AppUserModelId = "Fake.ReportDesigner" },
                new InstalledApp { Name = "Calculator", AppUserModelId = "Fake.Calculator" },
            });
            var gety = new GetyIntegrationService(() => null, File.Exists, _ => null, () => false, () => DateTime.UtcNow);
            var recommendations = new RecommendationEngine(null, null, null, RecommendationTests.NewSettings(), _ => true, () => DateTime.Now);
            var factory = new LauncherViewModelFactory(searchHistory, files.Search, commands, history, history,
                new ExtensionHost(Path.Combine(root, "extensions"), "/bin/sh"), new SearchBarViewModelFactory(searchHistory, null),
                new ActionRegistry(), new CommandViewModelFactory(new IBuiltinCommandHandler[0]),
                new Zenmevel.Core.ShellOpener(new ZenmevelSettings()), new PathSearchItemFactory(null), extensions,
                new ZenmevelSettings(), web, searchHistory, null, files.Settings, apps, null,
                new ISearchProviderSupplier[0], null, null, recommendations, RecommendationTests.NewSettings(), null,
                gety, null, null, null);
            return (factory, extensions, web);
        }

        [Fact]
        public async Task DefaultMode_ReturnsApps_Commands_Files_AndExtensionRows()
        {
            var (factory, _, _) = Factory();
            var bar = factory.CreateSearchBarViewModel();
            bar.Query = "rep";
            await bar.ActiveMode.SearchAsync(bar.Query);

            var items = bar.ActiveMode.Results.Select(r => r.SearchItem).ToList();
            Assert.Equal("Report Designer", Assert.Single(items.OfType<LauncherSearchItem>()).LauncherItem.Name);
            Assert.Equal("reportgen", Assert.Single(items.OfType<Zenmevel.Core.Commands.CommandSearchItem>()).AutoCompletionKeyword);
            Assert.Contains(items.OfType<FileSystemSearchItem>(), i => i.Path == Path.Combine(files.Root, "report1.txt"));
            // The extension without a keyword answers in the default mode.
            Assert.Equal(new[] { "rep memo", "rep note" }, items.OfType<NodeExtensionSearchItem>().Select(i => i.Title).OrderBy(t => t));
        }

        [Fact]
        public async Task InstalledApps_AFailedListing_EndsNothing_AndIsTriedAgain()
        {
            var calls = 0;
            var apps = new InstalledAppsProvider(() => ++calls == 1
                ? throw new System.Runtime.InteropServices.COMException()
                : new List<InstalledApp> { new InstalledApp { Name = "Calculator" } });

            Assert.Empty(await apps.GetInstalledAppsAsync());
            Assert.Equal("Calculator", Assert.Single(await apps.GetInstalledAppsAsync()).Name);
        }

        [Fact]
        public async Task WebsiteKeywordAndTypedUrl_GiveWebRows_AlongsideTheOthers()
        {
            var (factory, _, web) = Factory();
            web.Websites.Add(new WebsiteItem { Keyword = "s", Title = "Search", Url = "https://search.test/?q={query}" });
            var bar = factory.CreateSearchBarViewModel();

            foreach (var (query, url) in new[] { ("s red fox", "https://search.test/?q={query}"), ("www.example.com/a?b=1", "https://www.example.com/a?b=1") })
            {
                bar.Query = query;
                await bar.ActiveMode.SearchAsync(query);
                var items = bar.ActiveMode.Results.Select(r => r.SearchItem).ToList();
                Assert.Contains(items.OfType<WebSearchItem>(), i => i.Url == url);
                Assert.Equal(2, items.OfType<NodeExtensionSearchItem>().Count());
            }
        }

        [Fact]
        public async Task Keywords_EnterTheExtensionMode_AndAWebsitesSuggestionMode()
        {
            var (factory, extensions, web) = Factory();
            extensions.GetAllExtensions().Single().Item2.Keyword = "nt";
            web.Websites.Add(new WebsiteItem { Keyword = "f", Title = "Foxes", Url = "http://127.0.0.1/s?q={query}",
                SuggestionProvider = WebSearchSuggestionProviderType.Custom, SuggestionUrl = "http://127.0.0.1:9/c?q={query}" });
            var bar = factory.CreateSearchBarViewModel();

            bar.Query = "nt red";
            Assert.Equal("Notes", bar.ActiveMode.Title);
            await bar.ActiveMode.SearchAsync(bar.Query);
            Assert.Equal(new[] { "red note", "red memo" }, bar.ActiveMode.Results.Select(r => r.Title));

            bar.Reset("f fox");
            Assert.Equal(SearchModeKind.WebSearch, bar.ActiveMode.Kind);
            Assert.Equal("Foxes", bar.ActiveMode.Title);
            await bar.ActiveMode.SearchAsync(bar.Query);
            Assert.Contains(bar.ActiveMode.Results, r => r.SearchItem is WebSearchItem);
        }
    }
}
