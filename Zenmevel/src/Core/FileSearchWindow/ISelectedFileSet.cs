/*
 * Exposes a set of selected files in three ways: as a count, as a cancellable async stream of
 * entries, or as a list capped by maxCount.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Common;

namespace Zenmevel.Core.FileSearchWindow
{
    public interface ISelectedFileSet
    {
        int Count { get; }

        IAsyncEnumerable<SelectedFileEntry> EnumerateAsync(CancellationToken cancellationToken);

        Task<IReadOnlyList<SelectedFileEntry>> MaterializeAsync(int maxCount, CancellationToken cancellationToken);
    }
}
