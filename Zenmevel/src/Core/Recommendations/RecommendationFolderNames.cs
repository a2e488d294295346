/*
 * Holds the folder-name identifiers of the recommendation sources, both as string constants and as
 * two read-only lists. The lists are built from resource strings, not from the constants. The user
 * list repeats the last five entries of the full list, in the same order.
 */
using System.Collections.Generic;

namespace Zenmevel.Core.Recommendations {
	internal static class RecommendationFolderNames {
		public const string WindowsRecent = "windows-recent";

		public const string ZenmevelHistory = "zenmevel-history";

		public const string DialogHistory = "dialog-history";

		public const string Downloads = "downloads";

		public const string Desktop = "desktop";

		public const string WeChatFiles = "wechat-files";

		public const string WeComFiles = "wecom-files";

		public const string FeishuFiles = "feishu-files";

		/// <summary>
		/// Built once when the type is initialized, and returned as the same instance by
		/// AllFolderNames on every call.
		/// </summary>
		private static readonly IReadOnlyList<string> allFolderNames = new string[8]
		{
			StringResources.GetString(7102),
			StringResources.GetString(7139),
			StringResources.GetString(7123),
			StringResources.GetString(6967),
			StringResources.GetString(7034),
			StringResources.GetString(7026),
			StringResources.GetString(7021),
			StringResources.GetString(7001)
		};

		private static readonly IReadOnlyList<string> userFolderNames = new string[5]
		{
			StringResources.GetString(6967),
			StringResources.GetString(7034),
			StringResources.GetString(7026),
			StringResources.GetString(7021),
			StringResources.GetString(7001)
		};

		public static IReadOnlyList<string> AllFolderNames => allFolderNames;

		public static IReadOnlyList<string> UserFolderNames => userFolderNames;
	}
}
