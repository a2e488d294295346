/*
 * Declares queries over a stored path history; JetBrains NotNull annotations mark every returned
 * list as never null, so callers can iterate results without null checks.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Zenmevel.Common;

namespace Zenmevel.Core.History
{
    interface IHistoryPathDatabase
    {
        [NotNull] List<PathDbSearchResult> SearchPathDb([NotNull] PathDbSearchParam p);

        [NotNull]
        List<string> GetRecentNames(int limit);

        /// <summary>
        /// The likePath argument is annotated NotNull, so callers must always pass a string.
        /// </summary>
        [NotNull]
        List<string> GetPaths([NotNull] string likePath, int limit);

        [NotNull]
        List<HistoryPathDBItem> GetMostUsedFolders(int limit);

        [NotNull]
        List<HistoryPathDBItem> GetDeletedItems(int limit);

        [NotNull]
        List<HistoryPathDBItem> GetAllPaths(int limit);
    }
}
