/*
 * Builds a hidden search bar in its own mode that stays open when focus is lost. Its factory
 * returns no view model for any item.
 */
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;

namespace Zenmevel.Core.Launcher
{
    public static class ParkedLauncherViewModel
    {
        public const string Mode = "launcher_parked";

        public static SearchBarViewModel Create()
        {
            return new SearchBarViewModel(new SearchBarViewModelSettings(),
                () => new SearchMode(new PassThroughFilter(), new ParkedSearchItemViewModelProvider()), Mode, null)
            {
                HideWhenLosingFocus = false,
                IsVisible = false
            };
        }

        private sealed class ParkedSearchItemViewModelProvider : ISearchItemViewModelFactory
        {
            public ISearchItemViewModel CreateViewModel(ISearchItem item)
            {
                // Every item gets null here.
                return null;
            }
        }
    }
}
