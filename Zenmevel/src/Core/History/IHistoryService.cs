/*
 * Three narrow history contracts. One reads, stamps and clears access records by HistoryKey. One
 * takes paths reported as dead, and one loads up to limit recent names.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zenmevel.Core.History
{
    interface IHistoryAccessStore
    {
        Task<HistoryRecord> GetEntryAsync(HistoryKey key);

        void SetLastAccess(HistoryKey key, DateTime now);

        void ClearAll();
    }

    interface IDeadPathReporter
    {
        void ReportDeadPath(string path);
    }

    interface IRecentNameLoader
    {
        Task<IList<string>> LoadNamesAsync(int limit);
    }
}
