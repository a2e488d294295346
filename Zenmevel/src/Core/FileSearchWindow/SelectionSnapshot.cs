/*
 * A read-only view of a selection's mode, total count and range sets. It answers count, membership
 * and enumeration by the same rules as SelectionModel.
 */
using System.Collections.Generic;

namespace Zenmevel.Core.FileSearchWindow;

internal sealed class SelectionSnapshot
{
	private readonly IntRangeSet selectedRanges;

	private readonly IntRangeSet excludedRanges;

	private readonly SelectionMode mode;

	private readonly int totalCount;

	public SelectionMode Mode => mode;

	public int TotalCount => totalCount;

	public int Count
	{
		get
		{
			if (Mode != SelectionMode.ExplicitSet)
			{
				return TotalCount - excludedRanges.Count;
			}
			return selectedRanges.Count;
		}
	}

	internal SelectionSnapshot(SelectionMode mode, int totalCount, IntRangeSet selectedRanges, IntRangeSet excludedRanges)
	{
		this.mode = mode;
		this.totalCount = totalCount;
		this.selectedRanges = selectedRanges;
		this.excludedRanges = excludedRanges;
	}

	public bool IsSelected(int index)
	{
		if (index < 0 || index >= TotalCount)
		{
			return false;
		}
		if (Mode != SelectionMode.ExplicitSet)
		{
			return !excludedRanges.Contains(index);
		}
		return selectedRanges.Contains(index);
	}

	/// <summary>
	/// This is a lazy iterator, so the range sets are read only as the caller enumerates.
	/// </summary>
	public IEnumerable<int> EnumerateSelected()
	{
		if (mode == SelectionMode.ExplicitSet)
		{
			foreach (int item in selectedRanges.EnumerateValues())
			{
				yield return item;
			}
			yield break;
		}
		// In inverted mode, yields the gaps before and between exclusion ranges, then the tail up
		// to the total. For example, total 6 with 1-2 excluded yields 0, 3, 4 and 5.
		int next = 0;
		foreach (IntRange range in excludedRanges.EnumerateRanges())
		{
			for (; next < range.Start; next++)
			{
				yield return next;
			}
			next = range.End + 1;
		}
		for (; next < totalCount; next++)
		{
			yield return next;
		}
	}
}
