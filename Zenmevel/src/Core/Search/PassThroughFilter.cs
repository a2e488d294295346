/*
 * Applies no filtering: it returns the same list instance it was given, as an already completed
 * task, and ignores cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Search
{
    sealed class PassThroughFilter : ISearchFilter
    {
        public Task<List<ISearchItem>> FilterAsync(List<ISearchItem> items, CancellationToken cancellationToken)
        {
            return Task.FromResult(items);
        }
    }
}
