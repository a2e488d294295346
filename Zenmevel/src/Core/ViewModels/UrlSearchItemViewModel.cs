/*
 * A search result that opens a web address taken from a WebSearchItem. The display title is built
 * from the item's title and query. Execute puts the escaped query into the URL and opens it on a
 * thread-pool thread. Select returns a search-mode command for the query only while IsSelected is
 * true. The icon comes from the item or falls back to a pack icon.
 */
using System;
using System.Threading.Tasks;
using Zenmevel.Core.Search;
using Zenmevel.Core.Utils;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.ViewModels
{
    internal class UrlSearchItemViewModel : SearchItemViewModelBase
    {
        private readonly WebSearchItem searchItem;
        private readonly string title;
        private bool isSelected;

        /// <summary>
        /// If the URL contains resource string 31435 and the title does not, the title becomes
        /// Title + 31249 + Query + 31346. Otherwise every 31435 in the title is replaced by the
        /// query.
        /// </summary>
        public UrlSearchItemViewModel(WebSearchItem item) : base(item, true)
        {
            searchItem = item;
            if (item.Url.Contains(StringResources.GetString(31435)) && !item.Title.Contains(StringResources.GetString(31435)))
            {
                title = item.Title + StringResources.GetString(31249) + item.Query + StringResources.GetString(31346);
            }
            else
            {
                title = item.Title.Replace(StringResources.GetString(31435), item.Query);
            }
        }

        /// <summary>
        /// The given title is used as is, with no query substitution.
        /// </summary>
        public UrlSearchItemViewModel(WebSearchItem item, string title) : base(item, true)
        {
            searchItem = item;
            this.title = title;
        }

        public override string Title => title;

        public override string PrimaryVerb => ResolvePrimaryVerb(LocKey.open);

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value)
                {
                    return;
                }

                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public override Task Execute()
        {
            var url = searchItem.Url;

            var query = searchItem.Query;
            if (!string.IsNullOrEmpty(query))
            {
                // Escaped before substitution, so the query "a b&c" is inserted as "a%20b%26c". A
                // null or empty query leaves the URL unchanged.
                query = Uri.EscapeDataString(query);
                url = url.Replace(StringResources.GetString(31639), query);
            }

            return Task.Run(() => ShellLauncher.OpenPath(url));
        }

        /// <summary>
        /// Returns null when not selected, so the caller gets no mode change.
        /// </summary>
        public override Task<ISearchModeCommand> Select()
        {
            if (IsSelected)
            {
                return Task.FromResult<ISearchModeCommand>(new SearchModeCommand(searchItem.Query, false));
            }

            return Task.FromResult<ISearchModeCommand>(null);
        }

        /// <summary>
        /// A null Icon gives the Geography pack icon synchronously. Otherwise Icon.Load runs on the
        /// thread pool.
        /// </summary>
        protected override Task<IIcon> LoadIcon()
        {
            if (searchItem.Icon == null)
            {
                return Task.FromResult<IIcon>(new PackIcon(PackIconKind.Geography));
            }

            return Task.Run(Load);
        }

        private IIcon Load()
        {
            return searchItem.Icon.Load();
        }
    }
}
