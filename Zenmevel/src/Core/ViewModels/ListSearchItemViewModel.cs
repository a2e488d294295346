using System.Threading.Tasks;
using Zenmevel.Core.Search;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.ViewModels
{
    /// <summary>A row for an item of the hooked window's own list: running it selects the item there and gives the window the focus.</summary>
    internal class ListSearchItemViewModel : DynamicIconSizeSearchItemViewModelBase
    {
        private readonly PathSearchItem item;

        /// <param name="dontPersistHistoryForHomeKeyInFileDialog">The search bar's folder-context flag; the row itself does not use it.</param>
        public ListSearchItemViewModel(PathSearchItem item, bool dontPersistHistoryForHomeKeyInFileDialog) : base(item)
        {
            this.item = item;
        }

        public override string Title => item.HookedItem.Name;

        public override string PrimaryVerb => ResolvePrimaryVerb(LocKey.SearchResultsButton_Open);

        public override Task Execute() => item.HookedItem.DoubleClickAsync();

        protected override async Task<IIcon> LoadIcon()
        {
            var image = await item.HookedItem.GetIconAsync(IconSize);
            return image == null ? null : new ImageIcon(image);
        }
    }
}
