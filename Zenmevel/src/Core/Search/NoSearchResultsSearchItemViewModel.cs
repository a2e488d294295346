/*
 * Supplies the placeholder row shown when a search finds nothing: it wraps an empty item, cannot
 * be selected, has a null title, and throws NotSupportedException if executed.
 */
using System.Threading.Tasks;
using Zenmevel.Core.ViewModels;

namespace Zenmevel.Core.Search
{
    class EmptySearchItem : SearchItemBase
    {
        public EmptySearchItem()
        {
        }
    }

    public class NoSearchResultsSearchItemViewModel : SearchItemViewModelBase
    {
        public NoSearchResultsSearchItemViewModel() : base(new EmptySearchItem(), false)
        {
            IsSelectable = false;
        }

        public override string Title
        {
            get => null;
        }

        public override Task Execute() => throw new System.NotSupportedException();
    }
}
