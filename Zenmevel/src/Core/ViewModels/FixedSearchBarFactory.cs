/*
 * Builds the fixed search bar for a hooked window and, when a quick-switch hotkey is configured,
 * binds that hotkey to run the built-in QuickSwitch command. The bar is created through the shared
 * search mode factory. The window's search mode is then fetched, given a default-items provider,
 * and injected into the bar before it is returned.
 */
using Zenmevel.Core.Commands;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.Search;
using Zenmevel.Core.Settings;
using System.Threading.Tasks;

namespace Zenmevel.Core.ViewModels
{
    internal class FixedSearchBarFactory : ISearchBarFactory
    {
        private readonly SearchModeFactory _searchModeFactory;
        private readonly ZenmevelSettings _settings;
        private readonly SharedWindowState _windowState;
        private readonly CommandCatalog _commandCatalog;
        private readonly IFileDialogDefaultItemsProviderFactory _providerFactory;

        public FixedSearchBarFactory(SearchModeFactory searchModeFactory,
            ZenmevelSettings settings, CommandCatalog commandCatalog, SharedWindowState windowState,
            IFileDialogDefaultItemsProviderFactory providerFactory = null)
        {
            _settings = settings;
            _windowState = windowState;
            _searchModeFactory = searchModeFactory;
            _commandCatalog = commandCatalog;
            _providerFactory = providerFactory;
        }

        public FixedSearchBarViewModel CreateFixedSearchBar(HookedWindowBase window)
        {
            // A hotkey value of zero means none is configured, so no handler is registered.
            if (_settings.QuickSwitchHotkey != 0)
            {
                window.Hotkeys[_settings.QuickSwitchHotkey] =
                    () =>
                    {
                        // The context and command are built on every press, not once when the bar
                        // is created.
                        var context = new CommandContext
                        {
                            OpenFolder = FileAppExtensions.GetOpenFolderProvider(window)
                        };
                        var command = _commandCatalog.CreateViewModelDispatcher(context)
                            .CreateBuiltin(BuiltinCommandType.QuickSwitch, null);
                        // A missing or non-executable command yields an already completed task, so
                        // the hotkey does nothing.
                        if (command == null || !command.CanExecute())
                            return Task.CompletedTask;

                        return command.Execute();
                    };
            }

            var instance = (FixedSearchBarViewModel)_searchModeFactory.CreateSearchBar(
                (settings, getSearchMode) => new FixedSearchBarViewModel(settings, getSearchMode), window,
                false,
                false);

            var searchMode = _searchModeFactory.GetSearchMode(window, false);
            // A provider from the optional factory takes precedence, and a null factory or a null
            // result from it falls back to the current-folder provider.
            searchMode.AddSearchProvider(_providerFactory?.CreateDefaultItemsSearchProvider() ??
                                         new CurrentFolderSearchProvider(_settings, _windowState));

            instance.InjectSearchMode(searchMode);
            return instance;
        }
    }
}
