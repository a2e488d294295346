/*
 * Static ordinal, case-insensitive string and path comparisons. PathsEqual normalizes both sides
 * first, so "C:/Foo/" and "c:\foo" compare equal.
 */
using System;

namespace Zenmevel.Core.Utils;

internal static class PathStringHelpers
{
    public static string ToLowerOrNull(string text)
    {
        return text?.ToLowerInvariant();
    }

    public static string NormalizePath(string path)
    {
        // Some path use '\', some use '/', handle them uniformly.
        if (string.IsNullOrEmpty(path)) return path;

        // Example: "C:/Foo/Bar//" becomes "c:\foo\bar". TrimEnd also strips the separator from a
        // bare drive root, so "C:\" becomes "c:".
        return path
            .Replace('/', '\\')
            .TrimEnd('\\')
            .ToLowerInvariant();
    }

    public static bool EqualsIgnoreCase(string a, string b)
    {
        return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    public static bool StartsWithIgnoreCase(string a, string b)
    {
        // Returns false when either argument is null instead of throwing.
        return a != null && b != null && a.StartsWith(b, StringComparison.OrdinalIgnoreCase);
    }

    public static bool PathsEqual(string a, string b)
    {
        return string.Equals(NormalizePath(a), NormalizePath(b),
            StringComparison.OrdinalIgnoreCase);
    }
}
