/*
 * A divider row in the search result list. It can't be selected, has a null title, and executing
 * it returns a task that has already completed.
 */
using System.Threading.Tasks;
using Zenmevel.Core.Search;

namespace Zenmevel.Core.ViewModels
{
    public class SeparatorSearchItemViewModel : SearchItemViewModelBase
    {
        public SeparatorSearchItemViewModel(ISearchItem searchItem) : base(searchItem, false)
        {
            // 分割线不可选
            IsSelectable = false;
        }

        public override string Title => null;

        // 分割线不会执行任何操作。
        public override Task Execute() => Task.CompletedTask;
    }
}
