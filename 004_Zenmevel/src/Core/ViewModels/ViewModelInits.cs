using System.Threading.Tasks;
using Zenmevel.Core.HookedWindows;

namespace Zenmevel.Core.ViewModels
{
    interface ISearchBarFactory
    {
        FixedSearchBarViewModel CreateFixedSearchBar(HookedWindowBase window);
    }

    interface ISearchViewModel
    {
        SearchBarViewModel CreateSearchBar(HookedWindowBase window);
    }

    interface ISearchModeResolver
    {
        Task<SearchMode> GetSearchModeAsync();
    }

    interface IFlexibleSearchBarFactory
    {
        SearchBarViewModel CreateSearchBar(HookedWindowBase window);
    }
}
