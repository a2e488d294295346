/*
 * Splits raw path strings into those that exist on disk and those that do not, dropping blank and
 * duplicate entries; callers may pass their own existence check in place of PathExists.
 */
namespace Zenmevel.Core.Commands.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    internal static class PathPartitioner
    {
        public static PathPartition PartitionPaths(
            IReadOnlyList<string>? rawPaths,
            Func<string, bool>? pathExists = null)
        {
            if (pathExists == null)
            {
                pathExists = PathExists;
            }

            var paths = new List<string>(rawPaths?.Count ?? 0);
            var skippedPaths = new List<string>();
            // Duplicates are detected ignoring case, so "C:\A" after "c:\a" is dropped, and only
            // the first spelling is kept.
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (rawPaths == null)
            {
                return new PathPartition(paths, skippedPaths);
            }

            foreach (var raw in rawPaths)
            {
                // Blank and repeated entries go into neither list; for ["x", "", "x", "y"], where
                // x exists and y does not, Valid is ["x"] and Invalid is ["y"].
                if (string.IsNullOrWhiteSpace(raw) || !seen.Add(raw))
                {
                    continue;
                }

                if (pathExists(raw))
                {
                    paths.Add(raw);
                }
                else
                {
                    skippedPaths.Add(raw);
                }
            }

            return new PathPartition(paths, skippedPaths);
        }

        /// <summary>
        /// True for an existing file or directory; null, empty or whitespace input returns false
        /// without touching the file system.
        /// </summary>
        public static bool PathExists(string path)
        {
            return !string.IsNullOrWhiteSpace(path)
                && (File.Exists(path) || Directory.Exists(path));
        }
    }
}
