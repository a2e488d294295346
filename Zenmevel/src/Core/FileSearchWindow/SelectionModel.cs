/*
 * Tracks which of totalCount items are selected, along with an anchor and a current index, where
 * -1 means none. In ExplicitSet mode, selectedRanges holds the selection. In the other mode, every
 * item counts as selected except those in excludedRanges, so select-all never has to list every
 * index. Single-item edits raise a Delta event naming that index. Wholesale changes raise the
 * shared Bulk event. SetTotalCount must be called before any index is accepted, because every
 * index is bounds-checked against it.
 */
using System;
using System.Collections.Generic;

namespace Zenmevel.Core.FileSearchWindow;

public sealed class SelectionModel
{
	private readonly IntRangeSet selectedRanges = new IntRangeSet();

	private readonly IntRangeSet excludedRanges = new IntRangeSet();

	private SelectionMode mode = SelectionMode.ExplicitSet;

	private int totalCount;

	private int anchor = -1;

	private int currentIndex = -1;

	public SelectionMode Mode => mode;

	public int TotalCount => totalCount;

	/// <summary>
	/// Outside explicit mode, the count is derived: for example, 10 items with 2 excluded gives 8.
	/// </summary>
	public int Count
	{
		get
		{
			if (mode != SelectionMode.ExplicitSet)
			{
				return totalCount - excludedRanges.Count;
			}
			return selectedRanges.Count;
		}
	}

	public int CurrentIndex => currentIndex;

	public int Anchor
	{
		get
		{
			return anchor;
		}
		set
		{
			anchor = value;
		}
	}

	public event EventHandler<SelectionChangedEventArgs>? SelectionChanged;

	/// <summary>
	/// Out-of-range input is stored as -1. The result reports whether the stored value changed, and
	/// no event is raised.
	/// </summary>
	public bool SetCurrentIndex(int index)
	{
		int normalized = NormalizeIndex(index);
		if (currentIndex == normalized)
		{
			return false;
		}
		currentIndex = normalized;
		return true;
	}

	public void SetTotalCount(int totalCount)
	{
		if (totalCount < 0)
		{
			throw new ArgumentOutOfRangeException(StringResources.GetString(59583));
		}
		// Any new count, even an unchanged one, discards the selection, anchor and current index.
		this.totalCount = totalCount;
		ResetSelection(raiseEvent: true);
	}

	public bool IsSelected(int index)
	{
		if (index < 0 || index >= totalCount)
		{
			return false;
		}
		if (mode != SelectionMode.ExplicitSet)
		{
			return !excludedRanges.Contains(index);
		}
		return selectedRanges.Contains(index);
	}

	public void Toggle(int index)
	{
		if (index < 0 || index >= totalCount)
		{
			return;
		}
		// In inverted mode, the index's membership in the exclusion set is flipped, so adding it
		// there deselects the item. The flag returned by the set operation decides whether an
		// event fires.
		bool changed = ((mode != SelectionMode.ExplicitSet) ? (excludedRanges.Contains(index) ? excludedRanges.Remove(index) : excludedRanges.Add(index)) : (selectedRanges.Contains(index) ? selectedRanges.Remove(index) : selectedRanges.Add(index)));
		anchor = index;
		currentIndex = index;
		if (changed)
		{
			RaiseDelta(new int[1] { index });
		}
	}

	public void Select(int index)
	{
		if (index < 0 || index >= totalCount)
		{
			return;
		}
		// Unlike Toggle, this leaves the anchor and the current index where they were.
		bool changed = ((mode == SelectionMode.ExplicitSet) ? selectedRanges.Add(index) : excludedRanges.Remove(index));
		if (changed)
		{
			RaiseDelta(new int[1] { index });
		}
	}

	public void Deselect(int index)
	{
		if (index < 0 || index >= totalCount)
		{
			return;
		}
		bool changed = ((mode == SelectionMode.ExplicitSet) ? selectedRanges.Remove(index) : excludedRanges.Add(index));
		if (changed)
		{
			RaiseDelta(new int[1] { index });
		}
	}

	public void SelectSingle(int index)
	{
		if (index < 0 || index >= totalCount)
		{
			ResetSelection(raiseEvent: true);
			return;
		}
		// Raises Bulk even when this same index was already the only one selected.
		mode = SelectionMode.ExplicitSet;
		selectedRanges.Clear();
		excludedRanges.Clear();
		selectedRanges.Add(index);
		anchor = index;
		currentIndex = index;
		RaiseBulk();
	}

	public void SelectRange(int from, int to, bool replace)
	{
		if (totalCount == 0)
		{
			return;
		}
		// Orders and clamps the bounds. For example, from 8 and to 3 with 5 items gives start 3
		// and end 4.
		int start = Math.Max(0, Math.Min(from, to));
		int end = Math.Min(totalCount - 1, Math.Max(from, to));
		if (start > end)
		{
			return;
		}
		// Both anchor and current move to the clamped "to" end, so callers that keep their own
		// anchor have to restore it after this call.
		int newCurrent = ClampIndex(to);
		bool changed;
		if (replace)
		{
			mode = SelectionMode.ExplicitSet;
			excludedRanges.Clear();
			// Replacing a lone selected index with that same single index is treated as no change,
			// so no event fires.
			if (selectedRanges.Count == 1 && selectedRanges.Contains(start) && start == end)
			{
				changed = false;
			}
			else
			{
				selectedRanges.Clear();
				changed = selectedRanges.AddRange(start, end);
			}
		}
		else
		{
			// Without replace, an inverted selection takes the range out of the exclusions;
			// otherwise the range is added to selectedRanges.
			changed = ((mode != SelectionMode.InvertedSet) ? selectedRanges.AddRange(start, end) : excludedRanges.RemoveRange(start, end));
		}
		anchor = newCurrent;
		currentIndex = newCurrent;
		if (changed)
		{
			RaiseBulk();
		}
	}

	public void SelectAll()
	{
		if (totalCount == 0)
		{
			ResetSelection(raiseEvent: true);
			return;
		}
		// If everything is already selected with no exclusions, no event fires.
		bool changed = mode != SelectionMode.InvertedSet || excludedRanges.Count != 0;
		mode = SelectionMode.InvertedSet;
		selectedRanges.Clear();
		excludedRanges.Clear();
		// The anchor is dropped, while a valid current index is kept and an invalid one moves to
		// 0.
		anchor = -1;
		if (currentIndex < 0 || currentIndex >= totalCount)
		{
			currentIndex = 0;
		}
		if (changed)
		{
			RaiseBulk();
		}
	}

	public void Clear()
	{
		ResetSelection(raiseEvent: true);
	}

	public IEnumerable<int> EnumerateIndices()
	{
		return CreateSnapshot().EnumerateSelected();
	}

	public bool TryGetSingleSelectedIndex(out int index)
	{
		index = -1;
		// Checking the count first means each scan below only needs its first hit.
		if (Count != 1)
		{
			return false;
		}
		if (mode == SelectionMode.ExplicitSet)
		{
			using IEnumerator<IntRange> enumerator = selectedRanges.EnumerateRanges().GetEnumerator();
			if (enumerator.MoveNext())
			{
				index = enumerator.Current.Start;
				return true;
			}
			return false;
		}
		// Walks the exclusion ranges looking for the first gap. For example, total 5 with 0-1 and
		// 3-4 excluded gives 2.
		int next = 0;
		using (IEnumerator<IntRange> enumerator = excludedRanges.EnumerateRanges().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				IntRange range = enumerator.Current;
				if (next < range.Start)
				{
					index = next;
					return true;
				}
				next = range.End + 1;
			}
		}
		// The single item can lie after the last exclusion: total 3 with 0-1 excluded gives 2.
		if (next >= totalCount)
		{
			return false;
		}
		index = next;
		return true;
	}

	internal SelectionSnapshot CreateSnapshot()
	{
		// Passes the results of Clone() on both range sets instead of the live fields.
		return new SelectionSnapshot(mode, totalCount, selectedRanges.Clone(), excludedRanges.Clone());
	}

	private void ResetSelection(bool raiseEvent)
	{
		// Read before clearing, so the event fires only if something was actually selected.
		bool hadSelection = Count > 0;
		mode = SelectionMode.ExplicitSet;
		selectedRanges.Clear();
		excludedRanges.Clear();
		anchor = -1;
		currentIndex = -1;
		if (raiseEvent & hadSelection)
		{
			RaiseBulk();
		}
	}

	private int NormalizeIndex(int index)
	{
		if (index < 0 || index >= totalCount)
		{
			return -1;
		}
		return index;
	}

	/// <summary>
	/// Unlike NormalizeIndex, this pulls an out-of-range value to the nearest end, and returns -1
	/// only when there are no items.
	/// </summary>
	private int ClampIndex(int index)
	{
		if (totalCount == 0)
		{
			return -1;
		}
		if (index < 0)
		{
			return 0;
		}
		if (index >= totalCount)
		{
			return totalCount - 1;
		}
		return index;
	}

	private void RaiseDelta(IReadOnlyList<int> affectedIndices)
	{
		SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(SelectionChangeKind.Delta, affectedIndices));
	}

	private void RaiseBulk()
	{
		// Every bulk change reuses the same static args instance.
		SelectionChanged?.Invoke(this, SelectionChangedEventArgs.Bulk);
	}
}
