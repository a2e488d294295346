/*
 * Contract for a recommendation source. It has a source key, a name and an icon, a Limit and an
 * availability flag, and a cancellable load step. Its fetch takes a count and an explicit now
 * time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Recommendations
{
    internal interface IRecommendationProvider
    {
        string SourceKey { get; }
        string Name { get; }
        object Icon { get; }
        int Limit { get; }
        bool IsAvailable { get; }
        Task LoadAsync(CancellationToken cancellationToken = default);
        Task<IReadOnlyList<RecommendationItem>> FetchItemsAsync(int count, DateTime now, CancellationToken cancellationToken);
    }
}
