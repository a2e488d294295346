/*
 * Turns a target index with toggle and extend flags, or a step away from the current index, into
 * SelectionModel calls. Each method returns the new current index.
 */
namespace Zenmevel.Core.FileSearchWindow;

internal static class SelectionOperations
{
	public static int ApplySelection(SelectionModel? selection, int currentIndex, int targetIndex, bool toggle, bool extend)
	{
		if (selection == null || targetIndex < 0 || targetIndex >= selection.TotalCount)
		{
			return currentIndex;
		}
		if (extend)
		{
			// The anchor falls back to the current index, then to the target. It is written again
			// after SelectRange because that call moves the anchor to the target.
			int anchor = ((selection.Anchor >= 0) ? selection.Anchor : ((currentIndex >= 0) ? currentIndex : targetIndex));
			selection.Anchor = anchor;
			// Extending with toggle adds the range to the existing selection, while a plain extend
			// replaces the selection.
			selection.SelectRange(anchor, targetIndex, !toggle);
			selection.Anchor = anchor;
		}
		else if (toggle)
		{
			selection.Toggle(targetIndex);
		}
		else
		{
			selection.SelectSingle(targetIndex);
		}
		return targetIndex;
	}

	public static int MoveSelection(SelectionModel? selection, int currentIndex, int count, int delta, bool extend)
	{
		if (count <= 0)
		{
			return -1;
		}
		int start = currentIndex;
		if (start < 0)
		{
			// With no current index, a forward move starts at 0 and a backward move starts at the
			// end. For example, count 5 and delta -1 gives start 4 and target 3.
			start = ((delta >= 0) ? 0 : (count - 1));
		}
		int target = start + delta;
		if (target < 0)
		{
			target = 0;
		}
		else if (target >= count)
		{
			target = count - 1;
		}
		if (!extend)
		{
			selection?.SelectSingle(target);
			return target;
		}
		// The target is still returned when the selection is null, so the caller's cursor moves
		// anyway.
		int anchor = ((selection?.Anchor >= 0) ? selection.Anchor : ((currentIndex >= 0) ? currentIndex : target));
		if (selection != null)
		{
			selection.Anchor = anchor;
		}
		selection?.SelectRange(anchor, target, replace: true);
		if (selection != null)
		{
			selection.Anchor = anchor;
		}
		return target;
	}
}
