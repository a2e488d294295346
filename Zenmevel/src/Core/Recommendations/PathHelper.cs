using System;

namespace Zenmevel.Core.Recommendations {
	internal static class PathHelper {
		public static string NormalizePath(string a) {
			if (string.IsNullOrWhiteSpace(a)) {
				return null;
			}
			return a.Trim().TrimEnd('\\');
		}

		public static bool IsSameOrChildPath(string a, string b) {
			string text = NormalizePath(a);
			string text2 = NormalizePath(b);
			if (text == null || text2 == null) {
				return false;
			}
			if (string.Equals(text, text2, StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			return text.StartsWith(text2.TrimEnd('\\') + StringResources.GetString(6645), StringComparison.OrdinalIgnoreCase);
		}

		public static string GetExtension(string a) {
			if (string.IsNullOrWhiteSpace(a)) {
				return null;
			}
			string text = a.Trim();
			int num = Math.Max(text.LastIndexOf('\\'), text.LastIndexOf('/'));
			int num2 = text.LastIndexOf('.');
			if (num2 <= num || num2 == text.Length - 1) {
				return null;
			}
			return NormalizeExtension(text.Substring(num2 + 1));
		}

		public static string NormalizeExtension(string a) {
			if (string.IsNullOrWhiteSpace(a)) {
				return null;
			}
			string text = a.Trim().TrimStart('.').ToLowerInvariant();
			if (text.Length != 0) {
				return text;
			}
			return null;
		}
	}
}
