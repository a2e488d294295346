/*
 * Creates the flexible search bar for a hooked window through the shared search mode factory,
 * passing true for both of its flags, and marks the bar to hide when it loses focus.
 */
using Zenmevel.Core.HookedWindows;

namespace Zenmevel.Core.ViewModels
{
    internal class SearchBarFactory : ISearchViewModel, IFlexibleSearchBarFactory
    {
        private readonly SearchModeFactory _searchModeFactory;

        public SearchBarFactory(SearchModeFactory searchModeFactory)
        {
            _searchModeFactory = searchModeFactory;
        }

        public SearchBarViewModel CreateSearchBar(HookedWindowBase window)
        {
            var instance = _searchModeFactory.CreateSearchBar((settings, getSearchMode) =>
                    new SearchBarViewModel(settings, getSearchMode, default(string), null),
                window, true, true);
            instance.HideWhenLosingFocus = true;
            return instance;
        }
    }
}
