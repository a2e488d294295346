/*
 * Looks up indexed files for a set of paths, given a maximum age, a query string, a limit and an
 * explicit now. Callers therefore control the reference time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Recommendations
{
    internal interface IRecommendationRanker
    {
        Task<IReadOnlyList<IndexedFile>> QueryRecentFilesAsync(IReadOnlyList<string> paths, TimeSpan maxAge, string query, int limit, DateTime now, CancellationToken cancellationToken);
    }
}
