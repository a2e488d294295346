/*
 * Builds the search mode shown when a user acts on an item that has a file path. It first resolves
 * the path and returns null if there is none. Otherwise it fills a new action-kind mode with
 * providers in this order: context-menu entries for the path, registered actions, the item's own
 * data providers, then any extras from the optional factory. Actions and command hotkeys share one
 * per-mode command context, so both run against the item's path.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenmevel.Core.Commands;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;
using Zenmevel.Core.Actions.ContextMenu;
using Zenmevel.Localization;

namespace Zenmevel.Core.Actions
{
    /// <summary>
    /// An action mode that can be entered by a specific item.
    /// </summary>
    class ActionModeSearchProvider : SearchProviderBase
    {
        private readonly ActionRegistry _actionRegistry;
        private readonly CommandContext _commandContext;
        private readonly CommandCatalog _commandCatalog;

        /// <summary>
        /// Optional hook given the item and its resolved path; leaving it null, or returning null,
        /// adds no extra providers.
        /// </summary>
        public Func<ISearchItem, string, IEnumerable<ISearchProvider>> SearchProviderFactory { get; set; }

        public ActionModeSearchProvider(ActionRegistry actionRegistry,
                                CommandContext commandContext,
                                CommandCatalog commandCatalog)
        {
            _actionRegistry = actionRegistry;
            _commandContext = commandContext;
            _commandCatalog = commandCatalog;
        }

        /// <summary>
        /// Only path items qualify, which matches the check inside CreateActionModeAsync.
        /// </summary>
        public bool CanEnterActionMode(ISearchItem item) => item is IPathItem;

        public async Task<SearchMode> CreateActionModeAsync(ISearchItem item)
        {
            string itemFileName = null; // The path of the selected item

            // A non-path item, or a path item whose GetPath yields null, leaves itemFileName null
            // and ends the method with null.
            if (item is IPathItem pathItem)
            {
                var path = await pathItem.GetPath();
                if (path != null)
                {
                    itemFileName = path;
                }
            }

            if (itemFileName == null) {
                return null;
            }

            // Searching on an empty query lets the actions list show before anything is typed;
            // number hotkeys are not auto-assigned in this mode.
            SearchMode mode = new SearchMode(new SearchModeFilter(), new SearchModeResults()) {
                Kind = SearchModeKind.Action,
                AutoAssignNumberHotkeys = false,
                Title = Loc.Get(LocKey.Search_Action_Title),
                CueBanner = Loc.Get(LocKey.Search_Action_CueBanner),

                SearchWhenQueryIsEmpty = true,
                ShowResultsIncrementally = true,
                ShowResultsIncrementallyDelay = 20
            };

            mode.AddSearchProvider(new ContextMenuSearchProvider(
                new PathContextMenuItem(itemFileName)));

            // Four members are copied from the shared context, but the window switcher is replaced
            // by one whose title comes from the captured item path. This way, commands dispatched
            // from this mode work on the selected item.
            var commandContext = new CommandContext {
                Environment = _commandContext.Environment,
                OpenFolder = _commandContext.OpenFolder,
                OpenFolderAndSelectFile = _commandContext.OpenFolderAndSelectFile,
                ForegroundWindow = _commandContext.ForegroundWindow,
                WindowSwitcher = new WindowTitleProvider(() => Task.FromResult(itemFileName))
            };

            var dispatcher = _commandCatalog.CreateViewModelDispatcher(commandContext);
            mode.AddSearchProvider(new ActionSearchProvider(_actionRegistry, dispatcher));

            if (item is ISearchProviderSource dataProvider) {
                foreach (var p in dataProvider.GetDataSearchProviders()) {
                    mode.AddSearchProvider(p);
                }
            }

            var additionalProviders = SearchProviderFactory?.Invoke(item, itemFileName);
            if (additionalProviders != null)
            {
                foreach (var p in additionalProviders)
                {
                    mode.AddSearchProvider(p);
                }
            }

            // The lambda hands hotkeys the same per-mode context given to the dispatcher above.
            SearchModeExtensions.RegisterCommandHotkeys(mode, _actionRegistry.Actions, () => commandContext, _commandCatalog);

            return mode;
        }
    }
}
