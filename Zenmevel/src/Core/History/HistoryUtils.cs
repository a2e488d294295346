using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zenmevel.Core.History
{
    static class HistoryUtils
    {
        /// <summary>
        /// Newest first, one item per key (ignoring case), at most maxCount items;
        /// maxAgeDays above 0 also drops items older than that many days.
        /// </summary>
        public static List<T> OrganizeHistoryList<T>(IEnumerable<T> list, int maxCount, int maxAgeDays,
            Func<T, DateTime> timeOf, Func<T, string> keyOf)
        {
            var oldest = maxAgeDays > 0 ? DateTime.Now.AddDays(-maxAgeDays) : DateTime.MinValue;
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            return list
                .Where(item => timeOf(item) >= oldest)
                .OrderByDescending(timeOf)
                .Where(item => seen.Add(keyOf(item) ?? string.Empty))
                .Take(maxCount)
                .ToList();
        }

        /// <summary>
        /// Copies the file to "path.bak" before items are trimmed from it.
        /// </summary>
        public static bool TryCreatePretrimBackup(string path)
        {
            try
            {
                if (!File.Exists(path))
                    return false;
                File.Copy(path, path + ".bak", true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// File paths newest first whose path contains likePath (ignoring case).
        /// </summary>
        internal static List<string> GetPaths(IEnumerable<HistoryPathDBItem> items, string likePath, int limit)
        {
            return items
                .Where(h => h.Path.IndexOf(likePath, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderByDescending(h => h.AccessTime)
                .Take(limit)
                .Select(h => h.Path)
                .ToList();
        }

        /// <summary>
        /// Folders ordered by how many history items lie in them, then by time.
        /// </summary>
        internal static List<HistoryPathDBItem> GetMostUsedFolders(IReadOnlyCollection<HistoryPathDBItem> items, int limit)
        {
            var uses = items
                .GroupBy(h => h.LowerCaseFolderWithBackslash)
                .ToDictionary(g => g.Key, g => g.Count());
            return items
                .Where(h => h.IsFolder)
                .OrderByDescending(h => uses.TryGetValue(h.Path.ToLowerInvariant() + "\\", out var n) ? n : 0)
                .ThenByDescending(h => h.AccessTime)
                .Take(limit)
                .ToList();
        }
    }
}
