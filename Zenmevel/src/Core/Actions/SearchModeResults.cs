using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Extension;
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Actions
{
    /// <summary>The action mode's filter: the rows stay in the order the providers gave them.</summary>
    internal class SearchModeFilter : ISearchFilter
    {
        public Task<List<ISearchItem>> FilterAsync(List<ISearchItem> items, CancellationToken cancellationToken)
        {
            return Task.FromResult(items);
        }
    }

    /// <summary>The action mode's rows: actions and commands, and the context menu's entries.</summary>
    internal class SearchModeResults : ISearchItemViewModelFactory
    {
        private const int IconSize = 32;

        public ISearchItemViewModel CreateViewModel(ISearchItem item)
        {
            switch (item)
            {
                case CommandSearchItem command:
                    return new CommandRowViewModel(command);
                case ActionSearchItem action:
                    return new ExtensionDelegateSearchItemViewModel(action);
                default:
                    throw new ArgumentException("Unknown search item");
            }
        }

        private class CommandRowViewModel : SearchItemViewModelBase
        {
            private readonly CommandSearchItem item;

            public CommandRowViewModel(CommandSearchItem item) : base(item, false)
            {
                this.item = item;
            }

            public override string Title => item.CommandViewModel.Title;

            public override bool CanExecute() => item.CommandViewModel.CanExecute();

            public override Task Execute() => item.CommandViewModel.Execute();

            protected override Task<IIcon> LoadIcon() => item.CommandViewModel.LoadIcon(IconSize);
        }
    }
}
