/*
 * Assembles the search session for a hooked window. CreateSearchModeAndGetContext builds a
 * CommandContext whose open handlers come from the window's file plugin, falling back to the shell
 * opener. It also starts one current-folder task, shared by the result merger, the file providers
 * and the context. CreateSearchMode then adds the listing, command, file, history and filter
 * providers, the optional action provider, keyword auto-completes and command hotkeys.
 * CreateSearchBar wraps this in a search bar view model, hands over the mode builder as a
 * callback, and reports and tracks every executed item.
 */
using Zenmevel.Core.Actions;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Extension;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.History;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.Search;
using Zenmevel.Core.Services;
using Zenmevel.Core.Settings;
using System;
using System.Threading.Tasks;

namespace Zenmevel.Core.ViewModels
{
    class SearchModeFactory : ISearchServices
    {
        /// <summary>
        /// One cap shared by the result merger and the listing, file-engine and history providers.
        /// </summary>
        private const int MaxResults = 50;

        private readonly FileSearchEngine _fileSearchEngine;
        private readonly CommandListSettings _commandListSettings;
        private readonly CommandCatalog _commandCatalog;
        private readonly ActionRegistry _actionRegistry;
        private readonly ShellOpener _shellOpener;
        private readonly PathSearchItemFactory _pathSearchItemFactory;
        private readonly ZenmevelSettings _settings;
        private readonly IRecentNameLoader _recentNameLoader;
        private readonly IResultReporter _resultReporter;
        private readonly FileSearchSettings _fileSearchSettings;
        private readonly ITrackingEventHub _trackingEventHub;
        private readonly IDeadPathReporter _deadPathReporter;
        private readonly IHistoryAccessStore _historyAccessStore;
        private readonly IHistoryPathDatabase _historyPathDatabase;
        protected IHistoryAccessStore ItemHistory => _historyAccessStore;
        protected IHistoryPathDatabase FileHistory => _historyPathDatabase;

        public SearchModeFactory(
            IHistoryAccessStore historyAccessStore,
            FileSearchEngine fileSearchEngine,
            CommandListSettings commandListSettings,
            IHistoryPathDatabase historyPathDatabase,
            IDeadPathReporter deadPathReporter,
            CommandCatalog commandCatalog,
            ActionRegistry actionRegistry,
            ShellOpener shellOpener,
            PathSearchItemFactory pathSearchItemFactory,
            ZenmevelSettings settings,
            IRecentNameLoader recentNameLoader,
            IResultReporter resultReporter,
            FileSearchSettings fileSearchSettings,
            ITrackingEventHub trackingEventHub)
        {
            _historyAccessStore = historyAccessStore;
            _historyPathDatabase = historyPathDatabase;
            _deadPathReporter = deadPathReporter;
            _fileSearchEngine = fileSearchEngine;
            _commandListSettings = commandListSettings;
            _commandCatalog = commandCatalog;
            _actionRegistry = actionRegistry;
            _shellOpener = shellOpener;
            _pathSearchItemFactory = pathSearchItemFactory;
            _settings = settings;
            _recentNameLoader = recentNameLoader;
            _resultReporter = resultReporter;
            _fileSearchSettings = fileSearchSettings;
            _trackingEventHub = trackingEventHub;
        }

        /// <summary>
        /// Settings are injected before createFunction runs, so the view model sees them at
        /// construction. The search mode is passed as a callback rather than built here, and each
        /// invocation of that callback creates a new SearchMode with its own context and folder
        /// task.
        /// </summary>
        internal SearchBarViewModel CreateSearchBar(Func<SearchBarViewModelSettings, Func<SearchMode>, SearchBarViewModel> createFunction, HookedWindowBase window, bool showActions, bool useFolderContext)
        {
            SearchBarViewModelSettings vmSettings = new SearchBarViewModelSettings();

            _settings.InjectTo(vmSettings);

            var searchBarVm = createFunction(
                vmSettings,
                () =>
                {
                    var searchMode = CreateSearchMode(window, showActions, useFolderContext);
                    return searchMode;
                });

            // Assigned only after createFunction returns, so it is not yet set while
            // createFunction runs.
            searchBarVm.RecentNameLoader = _recentNameLoader;

            searchBarVm.ItemExecuted += (searchItem, path, paramIndex) =>
            {
                // A null paramIndex is reported as -1 here, while the tracking call below receives
                // the nullable value unchanged. The plugin manifest id is read from the window
                // when the item executes, not when the bar is created.
                _resultReporter.ReportResult(searchItem, path, paramIndex.GetValueOrDefault(-1), "Create Search Bar");
                _trackingEventHub.TrackSearchItemExecution(searchItem, path, paramIndex, window.FilePlugin.Manifest.Id);
            };

            return searchBarVm;
        }

        public SearchMode GetSearchMode(HookedWindowBase window, bool useFolderContext)
        {
            // Returns the mode without any search providers, auto-completes or hotkeys, which only
            // CreateSearchMode adds.
            return CreateSearchModeAndGetContext(window, useFolderContext).Item1;
        }

        private (SearchMode, CommandContext, Task<string>) CreateSearchModeAndGetContext(HookedWindowBase window, bool useFolderContext)
        {
            // Folder and file opening fall back to the shell opener when the window supplies no
            // provider. OpenFolderAndSelectFile has no fallback and may be null. ForegroundWindow
            // is null when the hook does not implement IAsyncInitializer.
            var context = new CommandContext
            {
                OpenFolder = FileAppExtensions.GetOpenFolderProvider(window) ?? _shellOpener,
                OpenFile = FileAppExtensions.GetOpenFileProvider(window) ?? _shellOpener,
                OpenFolderAndSelectFile = FileAppExtensions.GetOpenFolderAndSelectProvider(window),
                ForegroundWindow = window.Hook as IAsyncInitializer,
            };

            // A completed task yielding null lets consumers await the folder the same way when the
            // window cannot report one; in that case Environment stays unset.
            Task<string> getFolderTask = Task.FromResult<string>(null);

            if (FileAppExtensions.GetFolderProvider(window) is { } wGetFolder)
            {
                // GetCurrentFolder is called once, and this single task is shared by the merger,
                // both file providers and Environment, so the folder is not looked up again per
                // consumer.
                getFolderTask = wGetFolder.GetCurrentFolder();

                context.Environment = () => getFolderTask;
            }

            // The view-model factory receives the context's resolved openers, so window-specific
            // handlers are used where the window supplies them.
            var searchMode = new SearchMode(
                new SearchResultMerger(
                    ItemHistory, getFolderTask, MaxResults),
                new SearchItemViewModelFactory(
                    context.OpenFolder,
                    context.OpenFile,
                    _pathSearchItemFactory,
                    _deadPathReporter,
                    useFolderContext));

            return (searchMode, context, getFolderTask);
        }

        private SearchMode CreateSearchMode(HookedWindowBase window, bool showActions, bool useFolderContext)
        {
            var (searchMode, context, getFolderTask) =
                CreateSearchModeAndGetContext(window, useFolderContext);

            // The listing provider is added only when the window has an active item.
            if (window.ActiveItem != null)
            {
                var listingSearchProvider = new ListingSearchProvider(window.ActiveItem, MaxResults);

                searchMode.AddSearchProvider(listingSearchProvider);
            }

            var dispatcher = _commandCatalog.CreateViewModelDispatcher(context);

            searchMode.AddSearchProvider(
                new CommandSearchProvider(
                    _commandListSettings,
                    dispatcher));

            // Two different FileSearchProvider classes are used, told apart by namespace: this one
            // searches through the file search engine, the next one searches FileHistory.
            searchMode.AddSearchProvider(
                new FileSearch.FileSearchProvider(
                    _fileSearchEngine,
                    getFolderTask,
                    MaxResults,
                    _fileSearchSettings));

            searchMode.AddSearchProvider(
                new Search.FileSearchProvider(
                    FileHistory,
                    getFolderTask,
                    MaxResults,
                    _fileSearchSettings));

            searchMode.AddSearchProvider(
                new SearchFilterProvider(
                    _fileSearchSettings));

            // When showActions is false, ActionSearchProvider is left untouched.
            if (showActions)
            {
                searchMode.ActionSearchProvider =
                    new ActionModeSearchProvider(
                        _actionRegistry,
                        context,
                        _commandCatalog);
            }

            // Each enabled filter with a non-empty keyword gets an auto-complete that appends a
            // space, so a keyword "ext" completes to "ext ".
            foreach (SearchFilter searchFilter in _fileSearchSettings.EnabledSearchFilters)
            {
                var keyword = searchFilter.Keyword;

                if (!string.IsNullOrEmpty(keyword))
                {
                    searchMode.LeadingKeywordAutoCompletes.Add(
                        new SearchMode.LeadingKeywordAutoCompleteInfo
                        {
                            Keyword = keyword,
                            CompleteTo = keyword + ' '
                        });
                }
            }

            // Command hotkeys always receive the shared context as built above.
            SearchModeExtensions.RegisterCommandHotkeys(
                searchMode,
                _commandListSettings.Commands,
                () => context,
                _commandCatalog);

            // For action hotkeys the context is computed when the hotkey fires, from the selection
            // at that moment. It is null when nothing is selected or the selected item is not an
            // IPathItem.
            SearchModeExtensions.RegisterCommandHotkeys(
                searchMode,
                _actionRegistry.Actions,
                () =>
                {
                    if (searchMode.SelectedItem != null)
                    {
                        var pathItem = searchMode.SelectedItem.SearchItem as IPathItem;
                        if (pathItem != null)
                        {
                            // WindowSwitcher is set on the value returned by Clone, not on the
                            // shared context itself. GetPath runs only when WindowSwitcher is
                            // invoked.
                            var pathContext = context.Clone();
                            pathContext.WindowSwitcher = () => pathItem.GetPath();
                            return pathContext;
                        }
                    }

                    return null;
                },
                _commandCatalog);

            return searchMode;
        }
    }
}
