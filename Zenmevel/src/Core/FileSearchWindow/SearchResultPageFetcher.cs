/*
 * Delegate that loads one page of path search results from a start offset and a length, and can be
 * cancelled.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Common;

namespace Zenmevel.Core.FileSearchWindow
{
    public delegate Task<List<PathDbSearchResult>> SearchResultPageFetcher(int offset, int length, CancellationToken cancellationToken);
}
