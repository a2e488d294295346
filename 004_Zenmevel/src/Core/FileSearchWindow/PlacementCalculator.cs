namespace Zenmevel.Core.FileSearchWindow;

internal static class PlacementCalculator
{
	public static IndexPlacement Place(int count, int mediumThreshold, int largeThreshold)
	{
		if (count > largeThreshold)
		{
			return new IndexPlacement(SearchDisplayMode.Large, count);
		}
		if (count > mediumThreshold)
		{
			return new IndexPlacement(SearchDisplayMode.Medium, count);
		}
		return new IndexPlacement(SearchDisplayMode.Small, count);
	}
}
