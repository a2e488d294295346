using System.Threading.Tasks;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Search;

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

    /// <summary>Gives the file-dialog bar the provider of its default rows; without one the bar offers the current folder.</summary>
    interface IFileDialogDefaultItemsProviderFactory
    {
        ISearchProvider CreateDefaultItemsSearchProvider();
    }
}
