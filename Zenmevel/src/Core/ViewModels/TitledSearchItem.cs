/*
 * Adds a title to a search item, set by the constructor and stored unchanged.
 */
using Zenmevel.Core.Search;

namespace Zenmevel.Core.ViewModels
{
    class TitledSearchItem : SearchItemBase
    {
        /// <summary>
        /// Null titles are kept, as nothing is checked.
        /// </summary>
        public TitledSearchItem(string title)
        {
            this.Title = title;
        }

        string _title;
        public string Title
        {
            get => _title;
            set => _title = value;
        }
    }
}
