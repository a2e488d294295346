/*
 * Chooses a display mode by testing the count against the large threshold first, then the medium
 * one; a count equal to a threshold gets the lower mode.
 */
namespace Zenmevel.Core.FileSearchWindow;

internal static class PlacementCalculator
{
	public static IndexPlacement Place(int count, int mediumThreshold, int largeThreshold)
	{
		if (count > largeThreshold)
		{
			return new IndexPlacement(SearchDisplayMode.Extended, count);
		}
		if (count > mediumThreshold)
		{
			return new IndexPlacement(SearchDisplayMode.Compact, count);
		}
		return new IndexPlacement(SearchDisplayMode.Standard, count);
	}
}
