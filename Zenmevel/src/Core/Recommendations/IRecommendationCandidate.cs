/*
 * Read-only view of one recommendation candidate. It holds a key, a name and an icon, plus
 * priority, pin, use count, maximum age in days, current age, an enabled flag and tags. It also
 * has an async refresh that can be cancelled.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Recommendations
{
    internal interface IRecommendationCandidate
    {
        string Key { get; }
        string Name { get; }
        object Icon { get; }
        int Priority { get; }
        bool IsPinned { get; }
        int UseCount { get; }
        int MaxAgeDays { get; }
        TimeSpan Age { get; }
        bool IsEnabled { get; }
        Task RefreshAsync(CancellationToken cancellationToken = default);
        IReadOnlyList<string> Tags { get; }
    }
}
