/*
 * An inline action on a recommendation row that hides the file and asks the list to drop the row.
 * It uses the hide command's title as its tooltip and the item's hide hotkey.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using Zenmevel.Core.ViewModels;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Recommendations {
	internal sealed class RemoveRecommendationAction : ISearchItemInlineAction {
		private static readonly IIcon RemoveIcon = new StrokeVectorIcon(StringResources.GetString(6633), 24, 2.0);

		private readonly RecommendationItem item;

		public string Tooltip => CommandSearchProvider.HideCommandTitle;

		public IIcon Icon => RemoveIcon;

		public uint Hotkey => item.HideHotkey;

		public RemoveRecommendationAction(RecommendationItem recommendationItem) {
			item = recommendationItem;
		}

		/// <summary>
		/// Removal of the row is requested even when the item is not attached and nothing was
		/// hidden.
		/// </summary>
		public async Task<SearchItemInlineActionResult> Execute() {
			await item.HideFileAsync();
			return SearchItemInlineActionResult.RemoveSearchItem;
		}
	}
}
