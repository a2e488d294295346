/*
 * Builds the main launcher's search bar view model and the search modes it can switch between.
 * CreateSearchBarViewModel first refreshes recommendations and starts Gety initialization. It then
 * splits the configured websites into those searched from the default launcher mode and those that
 * get their own keyword mode. It hands the view model a delegate that builds the default launcher
 * mode from file, folder, app, website, command, help, filter, extension and supplier providers,
 * plus a recent-files mode fed by the recommendation engine. Keyword modes for "go", enabled
 * extensions and qualifying websites are registered as factory lambdas through SetUpSearchMode.
 * The launcher-style modes get their command provider and hotkeys from ApplyModeCommands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zenmevel.Core.Actions;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Commands;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.Gety;
using Zenmevel.Core.History;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Recommendations;
using Zenmevel.Core.Search;
using Zenmevel.Core.FileSearchWindow;
using Zenmevel.Core.Services;
using Zenmevel.Core.Settings;
using Zenmevel.Core.Extension;
using Zenmevel.Core.ViewModels;
using Zenmevel.Core.WebSearch;
using CommandSearchProvider = Zenmevel.Core.Commands.CommandSearchProvider;
using SearchItemViewModelFactory = Zenmevel.Core.Gety.SearchItemViewModelFactory;

namespace Zenmevel.Core.Launcher
{
    internal class LauncherViewModelFactory
    {
        /// <summary>
        /// Shared cap passed to each ResultRanker and to both file search providers in the default
        /// mode.
        /// </summary>
        private const int MaxCountPerSearchProvider = 50;
        private readonly IHistoryAccessStore _historyAccessStore;
        private readonly IHistoryPathDatabase _historyPathDatabase;
        private readonly IDeadPathReporter _deadPathReporter;
        private readonly FileSearchEngine _fileSearchEngine;
        private readonly CommandListSettings _commandListSettings;
        private readonly WebSearchSettings _webSearchSettings;
        private readonly ExtensionHost _extensionHost;
        private readonly SearchBarViewModelFactory _searchBarViewModelFactory;
        private readonly ActionRegistry _actionRegistry;
        private readonly CommandCatalog _commandCatalog;
        private readonly ShellOpener _shellOpener;
        private readonly PathSearchItemFactory _pathSearchItemFactory;
        private readonly ExtensionSettings _extensionSettings;
        private readonly ZenmevelSettings _zenmevelSettings;
        private readonly IRecentNameLoader _recentNameLoader;
        private readonly IResultReporter _resultReporter;
        private readonly FileSearchSettings _fileSearchSettings;
        private readonly InstalledAppsProvider _installedAppsProvider;
        private readonly IFileSearchWindowFactory _fileSearchWindowFactory;
        private readonly ITrackingEventHub _trackingEventHub;
        /// <summary>
        /// Every supplier's providers are appended to the default mode after the
        /// extension-configured custom providers.
        /// </summary>
        private readonly IEnumerable<ISearchProviderSupplier> _searchProviderSuppliers;
        private readonly RecommendationEngine _recommendationEngine;
        private readonly RecommendationSettings _recommendationSettings;
        private readonly SettingsFileManager _settingsFileManager;
        private readonly GetyIntegrationService _getyIntegrationService;
        private readonly GetyZeroResultsHandoffProvider _getyZeroResultsHandoffProvider;
        private readonly GetyHandoffGate _getyHandoffGate;
        private readonly GetyCliClient _getyCliClient;
        /// <summary>
        /// Held as Lazy so the presenter is resolved only when its Value is first read, not when
        /// this factory is constructed.
        /// </summary>
        private readonly Lazy<IMainWindowPresenter> _mainWindowPresenter;

        /// <summary>
        /// Only stores its dependencies; no argument is checked here, though _settingsFileManager
        /// is null-checked later when the recent-files mode is built.
        /// </summary>
        public LauncherViewModelFactory(IHistoryAccessStore historyAccessStore,
            FileSearchEngine fileSearchEngine, CommandListSettings commandListSettings,
            IHistoryPathDatabase historyPathDatabase, IDeadPathReporter deadPathReporter,
            ExtensionHost extensionHost, SearchBarViewModelFactory searchBarViewModelFactory,
            ActionRegistry actionRegistry, CommandCatalog commandCatalog,
            ShellOpener shellOpener, PathSearchItemFactory pathSearchItemFactory,
            ExtensionSettings extensionSettings, ZenmevelSettings zenmevelSettings,
            WebSearchSettings webSearchSettings, IRecentNameLoader recentNameLoader,
            IResultReporter resultReporter, FileSearchSettings fileSearchSettings,
            InstalledAppsProvider installedAppsProvider,
            IFileSearchWindowFactory fileSearchWindowFactory, IEnumerable<ISearchProviderSupplier> searchProviderSuppliers,
            Lazy<IMainWindowPresenter> mainWindowPresenter, ITrackingEventHub trackingEventHub,
            RecommendationEngine recommendationEngine, RecommendationSettings recommendationSettings,
            SettingsFileManager settingsFileManager,
            GetyIntegrationService getyIntegrationService,
            GetyZeroResultsHandoffProvider getyZeroResultsHandoffProvider,
            GetyHandoffGate getyHandoffGate,
            GetyCliClient getyCliClient)
        {
            _historyAccessStore = historyAccessStore;
            _fileSearchEngine = fileSearchEngine;
            _commandListSettings = commandListSettings;
            _historyPathDatabase = historyPathDatabase;
            _deadPathReporter = deadPathReporter;
            _extensionHost = extensionHost;
            _searchBarViewModelFactory = searchBarViewModelFactory;
            _actionRegistry = actionRegistry;
            _commandCatalog = commandCatalog;
            _shellOpener = shellOpener;
            _pathSearchItemFactory = pathSearchItemFactory;
            _extensionSettings = extensionSettings;
            _zenmevelSettings = zenmevelSettings;
            _webSearchSettings = webSearchSettings;
            _recentNameLoader = recentNameLoader;
            _resultReporter = resultReporter;
            _fileSearchSettings = fileSearchSettings;
            _installedAppsProvider = installedAppsProvider;
            _fileSearchWindowFactory = fileSearchWindowFactory;
            _searchProviderSuppliers = searchProviderSuppliers;
            _mainWindowPresenter = mainWindowPresenter;
            _trackingEventHub = trackingEventHub;
            _recommendationEngine = recommendationEngine;
            _recommendationSettings = recommendationSettings;
            _settingsFileManager = settingsFileManager;
            _getyIntegrationService = getyIntegrationService;
            _getyZeroResultsHandoffProvider = getyZeroResultsHandoffProvider;
            _getyHandoffGate = getyHandoffGate;
            _getyCliClient = getyCliClient;
        }

        /// <summary>
        /// forIndependentWindow changes only one thing: when true, the recent-files mode gets no
        /// recommendation impression callback, so no impression events are tracked.
        /// </summary>
        public SearchBarViewModel CreateSearchBarViewModel(bool forIndependentWindow = false)
        {
            // Both calls run on every invocation. The refresh comes before the recent-files mode
            // is built at the end of this method.
            _recommendationEngine.RefreshAll();
            _getyIntegrationService.BeginInitialization();
            var availableWebsiteItems = new List<WebsiteItem>();
            var websiteItemsNeedingSubSearchMode = new List<WebsiteItem>();

            // Sub-Search-Mode should be created for a website only when its website suggestion provider allows to do so.
            foreach (var item in _webSearchSettings.Websites)
            {
                // Example: an enabled website with keyword "g", a URL containing {query} and
                // suggestion provider None returns false. It lands in availableWebsiteItems and is
                // searched from the default mode instead of getting its own "g" mode.
                if (WebsiteNeedsSubSearchMode(item))
                    websiteItemsNeedingSubSearchMode.Add(item);
                else
                    availableWebsiteItems.Add(item);
            }

            var settings = new SearchBarViewModelSettings();
            // Copies the user's launcher settings into a fresh settings object owned by this view
            // model.
            _zenmevelSettings.InjectTo(settings);

            // Each call makes a new CommandContext, so every mode gets its own context with the
            // shell opener serving both folder-opening roles.
            Func<CommandContext> commandRequestFactory = () => new CommandContext
            {
                OpenFolder = _shellOpener,
                OpenFolderAndSelectFile = _shellOpener
            };
            Action<SearchMode, CommandContext> modeCommandConfigurer = ApplyModeCommands;

            // Passed to the view model as a delegate rather than invoked here. It captures
            // availableWebsiteItems, which is fully populated by the loop above before any call
            // can happen.
            Func<SearchMode> defaultSubMode = () =>
            {
                var subMode = new SearchMode(new ResultRanker(_historyAccessStore, MaxCountPerSearchProvider),
                    new LauncherSearchItemViewModelFactory(_extensionHost, _shellOpener,
                        _pathSearchItemFactory, _deadPathReporter))
                {
                    Kind = SearchModeKind.Launcher
                };

                // One context per built mode, shared by the mode's command wiring and the command
                // dispatcher created below.
                var commandContext = commandRequestFactory();
                modeCommandConfigurer(subMode, commandContext);
                // A completed task whose result is null, shared as the filter source of both file
                // search providers.
                var noFilter = Task.FromResult<string>(null);
                subMode.AddSearchProvider(new FolderSearchProvider(null, _fileSearchEngine));
                subMode.AddSearchProvider(new LauncherSearchProvider(_installedAppsProvider));
                subMode.AddSearchProvider(new Zenmevel.Core.Search.WebsiteSearchProvider(availableWebsiteItems));
                // Two different FileSearchProvider types, told apart by full names: this one
                // queries the file search engine, the next queries the history path database.
                subMode.AddSearchProvider(new Zenmevel.Core.FileSearch.FileSearchProvider(_fileSearchEngine, noFilter,
                    MaxCountPerSearchProvider, _fileSearchSettings));
                subMode.AddSearchProvider(new Zenmevel.Core.Search.FileSearchProvider(_historyPathDatabase, noFilter,
                    MaxCountPerSearchProvider, _fileSearchSettings));
                // The dispatcher is built from the same commandContext given to
                // modeCommandConfigurer, so listed commands and hotkeys act through one context.
                var dispatcher = _commandCatalog.CreateViewModelDispatcher(commandContext);
                subMode.AddSearchProvider(new CommandSearchProvider(_commandListSettings, dispatcher));
                subMode.AddSearchProvider(new HelpSearchProvider());
                subMode.AddSearchProvider(new SearchFilterProvider(_fileSearchSettings));

                foreach (var provider in _extensionSettings.GetCustomSearchProviders())
                {
                    subMode.AddSearchProvider(provider);
                }

                foreach (var supplier in _searchProviderSuppliers)
                {
                    foreach (var provider in supplier.GetSearchProviders())
                    {
                        subMode.AddSearchProvider(provider);
                    }
                }

                // Set after all providers are added; the Gety handoff provider is assigned as the
                // fallback for when the mode has no results.
                subMode.ZeroResultsFallbackProvider = _getyZeroResultsHandoffProvider;
                // Set up keyword autocompletes for enabled search filters
                foreach (var searchFilter in _fileSearchSettings.EnabledSearchFilters)
                {
                    var keyword = searchFilter.Keyword;
                    // Filters with a null or empty keyword get no autocomplete. Example: keyword
                    // "ext" completes to "ext " so the user can type the query straight after it.
                    if (!string.IsNullOrEmpty(keyword))
                    {
                        subMode.LeadingKeywordAutoCompletes.Add(new SearchMode.LeadingKeywordAutoCompleteInfo
                        {
                            Keyword = keyword,
                            CompleteTo = keyword + " "
                        });
                    }
                }

                return subMode;
            };

            // Unlike the default mode, this uses PassThroughFilter instead of a ResultRanker, and
            // its only provider is the recommendation provider.
            Func<SearchMode> defaultRecentFileSubMode = () =>
            {
                var subMode = new SearchMode(new PassThroughFilter(),
                    new LauncherSearchItemViewModelFactory(_extensionHost, _shellOpener,
                        _pathSearchItemFactory, _deadPathReporter))
                {
                    Kind = SearchModeKind.RecentFiles
                };

                modeCommandConfigurer(subMode, commandRequestFactory());

                // The save callback exists only when a settings file manager was supplied. The
                // impression callback is dropped for independent windows.
                subMode.AddSearchProvider(new RecommendationSearchProvider(
                    _recommendationEngine,
                    _recommendationSettings,
                    _settingsFileManager != null
                        ? (Action)(() => _settingsFileManager.Save())
                        : null,
                    forIndependentWindow
                        ? null
                        : new Action<IReadOnlyList<RecommendationItem>>(ListRecommendationImpression)));

                return subMode;
            };

            // defaultSubMode is handed over uninvoked, while the recent-files mode is built
            // immediately on the next line.
            var viewModel = new SearchBarViewModel(settings, defaultSubMode, StringResources.GetString(14857), _trackingEventHub);
            viewModel.SetRecentFilesMode(defaultRecentFileSubMode());
            viewModel.RecentNameLoader = _recentNameLoader;
            viewModel.ItemExecuted += (item, query, index) =>
            {
                // A null index is reported as -1 to the result reporter, but the tracking call
                // below receives the raw nullable index.
                _resultReporter.ReportResult(item, query, index.GetValueOrDefault(-1), StringResources.GetString(52600));
                TrackingEventHubExtensions.TrackSearchItemExecution(_trackingEventHub, item, query, index,
                    StringResources.GetString(58637));
            };
            viewModel.OnShowLargeSearchWindow += (text, mode) => _fileSearchWindowFactory.ShowNewWindow(text, mode);
            // Keyword modes are registered in this order: "go" first, then enabled extensions,
            // then websites with their own sub-mode.
            AddGetyMode(viewModel, commandRequestFactory, modeCommandConfigurer);
            AddExtensionModes(viewModel);
            AddWebsiteActions(viewModel, websiteItemsNeedingSubSearchMode);
            // Copied once at creation; later changes to the setting do not reach this view model
            // through this code.
            viewModel.HideWhenLosingFocus = _zenmevelSettings.HideWhenLosingFocus;
            viewModel.IsMainLauncher = true;
            return viewModel;
        }

        /// <summary>
        /// Gives a mode its action search provider and hotkeys for both listed commands and
        /// registered actions, all tied to the given context.
        /// </summary>
        private void ApplyModeCommands(SearchMode mode, CommandContext context)
        {
            mode.ActionSearchProvider = new ActionModeSearchProvider(_actionRegistry, context, _commandCatalog)
            {
                SearchProviderFactory = ResolveGetyProviders
            };
            // Command hotkeys always receive the mode's shared context unchanged.
            SearchModeExtensions.RegisterCommandHotkeys(mode, _commandListSettings.Commands, () => context, _commandCatalog);
            // Action hotkeys get a context only when the selected item is an IPathItem; otherwise
            // the delegate returns null.
            SearchModeExtensions.RegisterCommandHotkeys(mode, _actionRegistry.Actions, () =>
            {
                if (mode.SelectedItem != null)
                {
                    var pathItem = mode.SelectedItem.SearchItem as IPathItem;
                    if (pathItem != null)
                    {
                        // Cloned so that setting WindowSwitcher for one selected item never
                        // changes the mode's shared context.
                        var itemContext = context.Clone();
                        // The path is read through a closure, so GetPath runs only when the window
                        // title provider asks for it.
                        itemContext.WindowSwitcher = new WindowTitleProvider(() => pathItem.GetPath());
                        return itemContext;
                    }
                }

                return null;
            }, _commandCatalog);
        }

        /// <summary>
        /// Returns null unless the item is a FileSystemSearchItem folder and Gety reports an
        /// installation. In that case it returns a single GetyInstallSearchProvider for the query.
        /// </summary>
        private IEnumerable<ISearchProvider> ResolveGetyProviders(ISearchItem item, string query)
        {
            var pathItem = item as FileSystemSearchItem;
            if (pathItem == null || !pathItem.IsFolder || !_getyIntegrationService.GetInstallation().IsInstalled)
                return null;

            return new ISearchProvider[] { new GetyInstallSearchProvider(query, _getyIntegrationService) };
        }

        /// <summary>
        /// Tracks one event per shown recommendation list. Example: three items with source kinds
        /// A, A, B give ItemCount 3 and SourceKinds {A: 2, B: 1}.
        /// </summary>
        private void ListRecommendationImpression(IReadOnlyList<RecommendationItem> items)
        {
            var sourceKinds = new Dictionary<string, int>();
            foreach (var item in items)
            {
                var sourceKind = item.SourceKind.ToString();
                int count;
                // On a first sighting TryGetValue leaves count at 0, so the entry starts at 1.
                sourceKinds.TryGetValue(sourceKind, out count);
                sourceKinds[sourceKind] = count + 1;
            }

            _trackingEventHub.Track(new LauncherRecommendationImpressionTrackingEvent
            {
                ItemCount = items.Count,
                SourceKinds = sourceKinds
            });
        }

        /// <summary>
        /// Unlike the default mode, the item factory gets no dead path reporter. Preview and title
        /// come from the extension, and the extension's single provider is the only one.
        /// </summary>
        public SearchMode CreateExtensionSearchMode(ISearchExtension extension)
        {
            var subMode = new SearchMode(new ResultRanker(_historyAccessStore, MaxCountPerSearchProvider),
                new LauncherSearchItemViewModelFactory(_extensionHost, _shellOpener,
                    _pathSearchItemFactory, null))
            {
                ShowPreview = extension.ShowPreview,
                Title = extension.Name
            };
            subMode.AddSearchProvider(extension.CreateSearchProvider());
            return subMode;
        }

        private void AddGetyMode(SearchBarViewModel viewModel, Func<CommandContext> commandRequestFactory,
            Action<SearchMode, CommandContext> modeCommandConfigurer)
        {
            // Registers the Gety mode under the fixed keyword "go"; the lambda builds a new mode
            // each time it is called.
            viewModel.SetUpSearchMode("go", () =>
            {
                // Uses the Gety SearchItemViewModelFactory from the alias at the top of the file,
                // not the launcher item factory.
                var subMode = new SearchMode(new PassThroughFilter(), new SearchItemViewModelFactory(
                    _shellOpener,
                    _shellOpener,
                    _deadPathReporter,
                    _getyIntegrationService,
                    _getyHandoffGate,
                    _trackingEventHub,
                    null))
                {
                    Kind = SearchModeKind.Gety,
                    Title = "Gety",
                    CueBanner = Localization.Loc.Get(Localization.LocKey.SearchBarCueBanner_GetyDefault)
                };
                // Gets the same command and hotkey wiring as the launcher modes, with a fresh
                // context from the shared factory.
                modeCommandConfigurer(subMode, commandRequestFactory());
                subMode.AddSearchProvider(new GetyKeywordSearchProvider(_getyIntegrationService, _getyCliClient, _trackingEventHub));
                return subMode;
            });
        }

        private void AddExtensionModes(SearchBarViewModel viewModel)
        {
            // Each entry pairs an extension with its setting. Disabled extensions and those
            // without a keyword get no mode.
            foreach (var target in _extensionSettings.GetAllExtensions())
            {
                var extension = target.Item1;
                var setting = target.Item2;
                if (!setting.Enable)
                    continue;
                if (string.IsNullOrEmpty(setting.Keyword))
                    continue;

                // extension is declared inside the loop body, so each lambda captures its own
                // extension rather than the last one.
                viewModel.SetUpSearchMode(setting.Keyword, () => CreateExtensionSearchMode(extension));
            }
        }

        /// <summary>
        /// Check if a sub-Search-Mode should be created for this website item.
        /// </summary>
        private static bool WebsiteNeedsSubSearchMode(WebsiteItem item)
        {
            // Returns true only when the site is enabled, has a keyword, has a URL containing
            // {query}, and uses a suggestion provider other than None.
            if (!item.Enabled
                || string.IsNullOrEmpty(item.Keyword)
                || !item.Url.Contains("{query}")
                || item.SuggestionProvider == WebSearchSuggestionProviderType.None)
                return false;

            if (item.SuggestionProvider == WebSearchSuggestionProviderType.Custom)
            {
                // For a Custom provider the suggestion URL must also contain {query}. A null
                // SuggestionUrl makes the ?. yield null, which is not true, so the result is
                // false.
                if (item.SuggestionUrl?.Contains("{query}") != true)
                    return false;
            }

            return true;
        }

        private void AddWebsiteActions(SearchBarViewModel viewModel, IEnumerable<WebsiteItem> items)
        {
            foreach (var item in items)
            {
                // item is the foreach variable, captured per iteration, so each keyword's lambda
                // builds a mode for its own website.
                viewModel.SetUpSearchMode(item.Keyword, () =>
                {
                    // Results are shown incrementally, using a delay value of 20.
                    var subMode = new SearchMode(new WebSuggestHistoryService(), new WebSearchViewModelProvider())
                    {
                        Kind = SearchModeKind.WebSearch,
                        Title = item.Title,
                        CueBanner = Localization.Loc.Get(Localization.LocKey.SearchBarCueBanner_WebSearchEnterKeyword),
                        ShowResultsIncrementally = true,
                        ShowResultsIncrementallyDelay = 20
                    };
                    
                    // The mode gets two providers, this one and the suggestion-backed website
                    // provider below.
                    subMode.AddSearchProvider(new WebSuggestSearchProvider(item));
                    
                    ISuggestionProvider suggester;
                    // The Custom branch uses SuggestionUrl, which WebsiteNeedsSubSearchMode
                    // already checked for {query}. Other provider types build the suggester from
                    // the provider type.
                    if (item.SuggestionProvider == WebSearchSuggestionProviderType.Custom)
                    {
                        suggester = new CustomWebsiteSuggester(item.SuggestionUrl);
                    }
                    else
                    {
                        suggester = new CustomWebsiteSuggester(item.SuggestionProvider);
                    }
                    subMode.AddSearchProvider(new Zenmevel.Core.WebSearch.WebsiteSearchProvider(item, suggester));
                    return subMode;
                });
            }
        }
    }
}
