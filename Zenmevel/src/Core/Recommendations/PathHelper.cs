/*
 * Normalizes Windows-style paths and file extensions so that recommendation code can compare them
 * without regard to case, surrounding whitespace or trailing backslashes.
 */
using System;

namespace Zenmevel.Core.Recommendations {
	internal static class PathHelper {
		/// <summary>
		/// Blank input gives null. Otherwise whitespace is trimmed and every trailing backslash is
		/// removed, so " C:\Docs\\ " becomes "C:\Docs" and "C:\" becomes "C:".
		/// </summary>
		public static string NormalizePath(string path) {
			if (string.IsNullOrWhiteSpace(path)) {
				return null;
			}
			return path.Trim().TrimEnd('\\');
		}

		/// <summary>
		/// A null or blank argument yields false. Equal paths match ignoring case; otherwise the
		/// path must begin with the folder followed by the resource string.
		/// </summary>
		public static bool IsSameOrChildPath(string path, string folder) {
			string normalizedPath = NormalizePath(path);
			string normalizedFolder = NormalizePath(folder);
			if (normalizedPath == null || normalizedFolder == null) {
				return false;
			}
			if (string.Equals(normalizedPath, normalizedFolder, StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			return normalizedPath.StartsWith(normalizedFolder.TrimEnd('\\') + StringResources.GetString(6645), StringComparison.OrdinalIgnoreCase);
		}

		public static string GetExtension(string path) {
			if (string.IsNullOrWhiteSpace(path)) {
				return null;
			}
			string text = path.Trim();
			// The dot must come after the last backslash or forward slash and must not be the
			// final character, so "C:\dir.v2\file" and "notes." give null while "archive.tar.gz"
			// gives "gz".
			int separatorIndex = Math.Max(text.LastIndexOf('\\'), text.LastIndexOf('/'));
			int dotIndex = text.LastIndexOf('.');
			if (dotIndex <= separatorIndex || dotIndex == text.Length - 1) {
				return null;
			}
			return NormalizeExtension(text.Substring(dotIndex + 1));
		}

		public static string NormalizeExtension(string extension) {
			if (string.IsNullOrWhiteSpace(extension)) {
				return null;
			}
			// ".TXT" becomes "txt", and input made only of dots leaves an empty string and yields
			// null.
			string text = extension.Trim().TrimStart('.').ToLowerInvariant();
			if (text.Length != 0) {
				return text;
			}
			return null;
		}
	}
}
