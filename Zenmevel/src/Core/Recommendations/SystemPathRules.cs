/*
 * Holds fixed rules that keep system and program paths out of suggestions. IsExcluded normalizes
 * the path, then tests in order: resource-string fragments anywhere in the path, the Windows,
 * program and common application data roots, exact file names, and finally extensions. The first
 * hit excludes the path. All sets are built once at type load and compare ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmevel.Core.Recommendations
{
    internal static class SystemPathRules
    {
        public static IReadOnlyList<string> ExcludedPrefixes { get; } = new[]
        {
            StringResources.GetString(6313),
            StringResources.GetString(6311),
            StringResources.GetString(6186),
            StringResources.GetString(6171),
            StringResources.GetString(6172)
        };

        public static IReadOnlyCollection<string> Extensions { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            StringResources.GetString(6165),
            StringResources.GetString(6153),
            StringResources.GetString(6150),
            StringResources.GetString(6270),
            StringResources.GetString(6261),
            StringResources.GetString(6255),
            StringResources.GetString(6226),
            StringResources.GetString(6230),
            StringResources.GetString(6218),
            StringResources.GetString(6222),
            StringResources.GetString(6209),
            StringResources.GetString(6589),
            StringResources.GetString(6577)
        };

        public static IReadOnlyCollection<string> FileNames { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            StringResources.GetString(6575),
            StringResources.GetString(6555),
            StringResources.GetString(6545)
        };

        /// <summary>
        /// Blank results from GetFolderPath are dropped so that only real folders act as roots.
        /// </summary>
        public static IReadOnlyList<string> ExcludedRoots { get; } = new[]
        {
            Environment.GetFolderPath(Environment.SpecialFolder.Windows),
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
        }.Where(static value => !string.IsNullOrWhiteSpace(value)).ToArray();

        public static bool IsExcluded(string path)
        {
            path = PathHelper.NormalizePath(path);
            // A path that normalizes to null is treated as excluded.
            if (path == null)
                return true;

            // Outer backslashes are trimmed and the same resource string is added at both ends, so
            // a fragment that begins or ends with it can also match at the path's first or last
            // segment.
            string pathWithBoundary = StringResources.GetString(6315) + path.Trim('\\') + StringResources.GetString(6315);

            if (ExcludedPrefixes.Any(directory => pathWithBoundary.IndexOf(directory, StringComparison.OrdinalIgnoreCase) >= 0))
                return true;

            if (ExcludedRoots.Any(directory => PathHelper.IsSameOrChildPath(path, directory)))
                return true;

            string fileName = GetFileName(path);
            if (FileNames.Contains(fileName))
                return true;

            string? extension = GetExtension(fileName);
            return extension != null && Extensions.Contains(extension);
        }

        private static string GetFileName(string path)
        {
            // Either separator ends the name: C:\dir/a.txt gives a.txt, and a path with no
            // separator is returned whole.
            int index = Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));
            if (index >= 0)
                return path.Substring(index + 1);

            return path;
        }

        private static string? GetExtension(string fileName)
        {
            int index = fileName.LastIndexOf('.');
            // No dot or a trailing dot gives null: report.tar.gz yields gz, notes. yields null,
            // and .gitignore yields gitignore.
            if (index < 0 || index == fileName.Length - 1)
                return null;

            return fileName.Substring(index + 1).ToLowerInvariant();
        }
    }
}
