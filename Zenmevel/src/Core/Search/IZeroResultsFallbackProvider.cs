/*
 * Receives each finished search with a flag for whether it returned results. It also supplies
 * substitute items for a query, and that call can be cancelled.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.ViewModels;

namespace Zenmevel.Core.Search
{
    public interface IZeroResultsFallbackProvider
    {
        void OnSearchCompleted(string query, bool hasResults);
        Task<IReadOnlyList<ISearchItemViewModel>> GetFallbackItemsAsync(string query, CancellationToken ct);
    }
}
