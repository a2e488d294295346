/*
 * Builds recommendations from recently modified files under a candidate's root directories. Files
 * pass a chain of filters: not deleted or hidden, a non-blank path, not empty, modified within the
 * candidate's age window, at most DefaultMaxDepth folders below one of the candidate's tag roots,
 * and not excluded by the system path rules. The surviving list then goes through burst removal,
 * which drops clusters of files saved together into one folder. The rest are ordered newest first
 * and tagged with the candidate's key, name and priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmevel.Core.Recommendations;

internal static class RecentDirectoryRecommendations
{
    private const int MaxFilesPerBurst = 5;
    private static readonly TimeSpan BurstWindow = TimeSpan.FromMinutes(2.0);

    /// <summary>
    /// Returns an empty list when either input is null or the candidate's UseCount is zero or less.
    /// Burst removal runs on the already filtered list, so hidden or out-of-range files never count
    /// toward a burst.
    /// </summary>
    public static IReadOnlyList<RecommendationItem> GetRecentDirectoryRecommendations(IReadOnlyList<IndexedFile> files, IRecommendationCandidate candidate, DateTime now)
    {
        if (files == null || candidate == null || candidate.UseCount <= 0)
        {
            return new List<RecommendationItem>();
        }

        return ExcludeBursts(files.Where((IndexedFile item) => item != null && !item.IsDeleted && !item.IsHidden)
            .Where((IndexedFile item) => !string.IsNullOrWhiteSpace(item.Path))
            .Where((IndexedFile item) => HasContent(item))
            .Where((IndexedFile item) => IsRecent(item, candidate, now))
            .Where((IndexedFile item) => IsWithinDepth(item.Path, candidate))
            .Where((IndexedFile item) => !SystemPathRules.IsExcluded(item.Path))
            .ToList())
            .OrderByDescending((IndexedFile item) => item.DateModified)
            .Select((IndexedFile item) => new RecommendationItem(item.Path, candidate.Key, RecommendationSourceKind.DirectoryRecent, candidate.Name, item.DateModified, candidate.Priority))
            .ToList();
    }

    /// <summary>
    /// A file with no known size counts as having content. Only a size of exactly 0 removes it.
    /// </summary>
    private static bool HasContent(IndexedFile file)
        => file.Size.GetValueOrDefault(1ul) != 0uL;

    /// <summary>
    /// Inclusive cutoff: a file modified exactly Age before now is still recent.
    /// </summary>
    private static bool IsRecent(IndexedFile file, IRecommendationCandidate candidate, DateTime now)
        => file.DateModified >= now - candidate.Age;

    private static bool IsWithinDepth(string path, IRecommendationCandidate candidate)
    {
        if (GetDepth(path, candidate) is { } result)
        {
            return result <= RecommendationEngine.DefaultMaxDepth;
        }

        return false;
    }

    /// <summary>
    /// Uses the first tag root that contains the path. Depth is the number of folders between that
    /// root and the file. For example, a relative path "a\b\f.txt" splits into 3 segments, so its
    /// depth is 2, which DefaultMaxDepth 2 still allows. A path outside every root yields null, and
    /// IsWithinDepth rejects it.
    /// </summary>
    private static int? GetDepth(string path, IRecommendationCandidate candidate)
    {
        foreach (string root in candidate.Tags ?? Enumerable.Empty<string>())
        {
            if (GetRelativePath(root, path) is { } relative)
            {
                string[] segments = relative.Split(new char[2]
                {
                    '\\',
                    '/'
                }, StringSplitOptions.RemoveEmptyEntries);
                return Math.Max(0, segments.Length - 1);
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null for the root itself, for paths that do not start with the root plus the
    /// resource suffix, and for null input. Matching ignores case.
    /// </summary>
    private static string GetRelativePath(string root, string path)
    {
        string normalizedRoot = NormalizePath(root);
        string normalizedPath = NormalizePath(path);
        if (normalizedRoot == null || normalizedPath == null || string.Equals(normalizedRoot, normalizedPath, StringComparison.OrdinalIgnoreCase) || !normalizedPath.StartsWith(normalizedRoot.TrimEnd('\\') + StringResources.GetString(6196), StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        return normalizedPath.Substring(normalizedRoot.Length).TrimStart('\\', '/');
    }

    /// <summary>
    /// Trims surrounding whitespace and trailing backslashes only. Forward slashes are left
    /// unchanged.
    /// </summary>
    private static string NormalizePath(string path)
    {
        if (!string.IsNullOrWhiteSpace(path))
        {
            return path.Trim().TrimEnd('\\');
        }

        return null;
    }

    /// <summary>
    /// Groups files by lower-cased directory and by fixed two-minute buckets counted from tick
    /// zero. A group of five or more files is dropped entirely, so four saves in one folder within
    /// a bucket are kept and five are removed. Files that straddle a bucket boundary fall into
    /// separate groups.
    /// </summary>
    private static IEnumerable<IndexedFile> ExcludeBursts(IReadOnlyList<IndexedFile> files)
    {
        return files.GroupBy((IndexedFile item) => (System.IO.Path.GetDirectoryName(item.Path)?.ToLowerInvariant(), item.DateModified.Ticks / BurstWindow.Ticks))
            .Where((IGrouping<(string, long), IndexedFile> group) => group.Count() < MaxFilesPerBurst)
            .SelectMany((IGrouping<(string, long), IndexedFile> group) => group);
    }
}
