using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Common;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Search;
using Zenmevel.Core.StringMatcher;

namespace Zenmevel.Core.Actions
{
    /// <summary>Offers the user's enabled actions in action mode, made for the chosen item by the dispatcher and matched against the query.</summary>
    internal class ActionSearchProvider : ISearchProvider
    {
        private readonly ActionRegistry registry;
        private readonly CommandViewModelDispatcher dispatcher;

        public ActionSearchProvider(ActionRegistry registry, CommandViewModelDispatcher dispatcher)
        {
            this.registry = registry;
            this.dispatcher = dispatcher;
        }

        public Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
        {
            var matcher = string.IsNullOrEmpty(query.Query) ? null : new PinyinStringMatcher(query.Query);
            var items = new List<ISearchItem>();
            foreach (var action in registry.Actions.Where(action => action.Enabled))
            {
                var viewModel = dispatcher.Create(action, null);
                if (viewModel == null || matcher != null && matcher.GetMatchScore(new StringStringPiece(viewModel.Title)) <= 0)
                    continue;
                items.Add(new CommandSearchItem(viewModel) { StringMatcher = matcher, IsEnabled = viewModel.CanExecute() });
            }

            return Task.FromResult(items);
        }
    }
}
