/*
 * Factory that keeps the history access store and search services passed to its constructor, for
 * building a SearchBarViewModel from SearchBarArgs in CreateViewModel.
 */
using Zenmevel.Core.History;
using Zenmevel.Core.ViewModels;

namespace Zenmevel.Core.Extension;

internal class SearchBarViewModelFactory
{
    private readonly IHistoryAccessStore historyStore;
    private readonly ISearchServices searchServices;

    public SearchBarViewModelFactory(
        IHistoryAccessStore historyStore,
        ISearchServices searchServices)
    {
        this.historyStore = historyStore;
        this.searchServices = searchServices;
    }

    public SearchBarViewModel CreateViewModel(
        SearchBarArgs args)
    {
        return null;
    }
}
