using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Zenmevel.Common;
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;
using Zenmevel.Interop;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Mocks
{
    public class MockDesignFileManagerSearchBarViewModel : MockDesignSearchBarViewModel
    {
        private string selectedItemExtraInfoViewModel = "Fake ExtraInfoViewModel";

        public MockDesignFileManagerSearchBarViewModel()
        {
            // Clears whatever the base constructor put in the results first, so only the rows
            // added below are shown.
            ActiveMode.Results.Clear();

            var icon = new ImageIcon(new BitmapImage(new("pack://application:,,,/Resources/Fluent/Energy Saving Folder.png", UriKind.Absolute)));
            // Only this first row gets an icon; the rows added in the loop use the constructor
            // default of no icon.
            ActiveMode.Results.Add(new SearchItemViewModel("Subtle themes are notoriously poor quality and aim only to copy a few existing themes.", "F:\\Test FileManager", icon));

            AddPathResult("F:\\Releases\\7.0\\7.0.0.0\\debug.log");

            // Forty identical filler rows, enough to make the results list long enough to scroll.
            for (var i = 0; i < 40; i++)
            {
                ActiveMode.Results.Add(new SearchItemViewModel("extra", "F:\\Test FileManager"));
            }
        }

        /// <summary>
        /// A plain stored string with no change notification, so the designer shows only its
        /// initial value.
        /// </summary>
        public string SelectedItemExtraInfoViewModel
        {
            get => selectedItemExtraInfoViewModel;
            set => selectedItemExtraInfoViewModel = value;

        }
    }

    /// <summary>
    /// A bare data holder; title, subtitle and payload are set freely with no validation.
    /// </summary>
    class SearchItemModel : SearchItemBase
    {
        private string title;
        public string Title
        {
            get => title;
            set => title = value;
        }
        private string subtitle;
        public string Subtitle
        {
            get => subtitle;
            set => subtitle = value;
        }

        private object payload;
        public object Payload
        {
            get => payload;
            set => payload = value;
        }
    }

    /// <summary>
    /// Reads Title and Subtitle from the wrapped model on each access, so later changes to the
    /// model show through.
    /// </summary>
    class SearchItemViewModel : ISearchItemViewModel
    {
        private readonly SearchItemModel _caseMockSearchItem;
        private readonly IReadOnlyList<ISearchItemInlineAction> _inlineActions = Array.Empty<ISearchItemInlineAction>();
        private readonly LazyNotifyTask<IIcon> _icon;
        private readonly uint _preferredHotkey;
        private uint _hotkey;
        private readonly bool _isSelectable = true;
        private bool _suggestShowExtraInfo;

        public SearchItemViewModel(SearchItemModel item)
        {
            _caseMockSearchItem = item;
        }

        /// <summary>
        /// Chains to the model constructor, then wraps the optional icon in a LazyNotifyTask.
        /// </summary>
        public SearchItemViewModel(string title, string subtitle, IIcon? icon = null)
            : this(new SearchItemModel { Title = title, Subtitle = subtitle })
        {
            _icon = new(icon);
        }

        public ISearchItem SearchItem => _caseMockSearchItem;
        public string Title => _caseMockSearchItem.Title;
        public string Subtitle => _caseMockSearchItem.Subtitle;
        public string? PrimaryVerb { get; }
        public IReadOnlyList<ISearchItemInlineAction> InlineActions => _inlineActions;
        public LazyNotifyTask<IIcon?> Icon => _icon;
        public uint PreferredHotkey => _preferredHotkey;

        public uint Hotkey
        {
            get => _hotkey;
            set => _hotkey = value;
        }

        public bool IsSelectable => _isSelectable;

        public bool SuggestShowExtraInfo
        {
            get => _suggestShowExtraInfo;
            set => _suggestShowExtraInfo = value;
        }

        /// <summary>
        /// Execution does nothing: the item is always executable and Execute completes at once.
        /// </summary>
        public bool CanExecute() => true;
        public Task Execute() => Task.CompletedTask;

        public object? GetExtraExecutionMode() => null;

        /// <summary>
        /// Returns a completed task holding null, meaning selection produces no search mode
        /// command.
        /// </summary>
        public Task<ISearchModeCommand?> Select() => Task.FromResult<ISearchModeCommand?>(null);

        public object? GetPreviewViewModel() => null;

        public object? GetExtraInfoViewModel() => null;
    }

    class DelayedSearchProvider : ISearchProvider
    {
        private string? extraResult;

        public DelayedSearchProvider(string? extraResult = null)
        {
            this.extraResult = extraResult;
        }

        /// <summary>
        /// Example: query "abc" gives titles "abc (0)" through "abc (4)", each with the subtitle
        /// "Mock subtitle abc (n)", plus one more item when extraResult is set, six in all.
        /// </summary>
        public async Task<List<ISearchItem>> Search(
            SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
        {
            // The 400 ms delay honours the token, so cancelling during the wait ends the task as
            // cancelled and no items are returned.
            await Task.Delay(400, cancellationToken);

            var items = Enumerable.Range(0, 5)
                .Select(i => (ISearchItem) new SearchItemModel
                {
                    Title = $"{query.Query} ({i})",
                    Subtitle = $"Mock subtitle {query.Query} ({i})"
                }).ToList();

            // The extra item has only a title; its subtitle stays unset.
            if (extraResult != null)
                items.Add(new SearchItemModel { Title = extraResult });

            return items;
        }
    }
}
