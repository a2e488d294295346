using System;
using System.Collections.Generic;
using System.IO;
using Zenmevel.Core.ViewModels;
using Zenmevel.Views.HighPerformanceList;

namespace Zenmevel.Core.FileSearchWindow;

readonly struct IntRange
{
	public IntRange(int start, int end)
	{
		if (end < start)
			throw new ArgumentOutOfRangeException(nameof(end));

		Start = start;
		End = end;
	}

	public int Start { get; }
	public int End { get; }
	public int Length => End - Start + 1;
}

sealed class IntRangeSet
{
	private readonly List<IntRange> _ranges;
	private int _count;

	public IntRangeSet()
		: this([], 0) { }

	private IntRangeSet(List<IntRange> ranges, int count)
	{
		_ranges = ranges;
		_count = count;
	}

	public int Count => _count;

	public bool Contains(int index)
	{
		var position = GetInsertPosition(index) - 1;
		return position >= 0 && _ranges[position].End >= index;
	}

	public bool Add(int index)
	{
		return AddRange(index, index);
	}

	public bool AddRange(int start, int end)
	{
		if (end < start)
			return false;

		var mergedStart = start;
		var mergedEnd = end;
		var position = GetInsertPosition(start);

		if (position > 0)
		{
			var previous = _ranges[position - 1];
			if (Touches(previous.End, start))
				position--;
		}

		var coveredCount = 0;
		var removedCount = 0;
		var representative = default(IntRange);
		while (position < _ranges.Count)
		{
			var current = _ranges[position];
			if (!Touches(mergedEnd, current.Start))
				break;

			if (removedCount == 0)
				representative = current;

			removedCount++;
			coveredCount += current.Length;
			mergedStart = Math.Min(mergedStart, current.Start);
			mergedEnd = Math.Max(mergedEnd, current.End);
			_ranges.RemoveAt(position);
		}

		if (removedCount == 1 && representative.Start == mergedStart && representative.End == mergedEnd)
		{
			_ranges.Insert(position, representative);
			return false;
		}

		var merged = new IntRange(mergedStart, mergedEnd);
		_ranges.Insert(position, merged);
		_count += merged.Length - coveredCount;
		return true;
	}

	public bool Remove(int index)
	{
		return RemoveRange(index, index);
	}

	public bool RemoveRange(int start, int end)
	{
		if (end < start || _ranges.Count == 0)
			return false;

		var position = GetInsertPosition(start) - 1;
		if (position < 0)
			position = 0;

		var removed = false;
		while (position < _ranges.Count)
		{
			var current = _ranges[position];
			if (current.Start > end)
				break;
			if (current.End < start)
			{
				position++;
				continue;
			}

			removed = true;
			if (start <= current.Start && end >= current.End)
			{
				_ranges.RemoveAt(position);
				_count -= current.Length;
				continue;
			}

			if (start > current.Start && end < current.End)
			{
				var left = new IntRange(current.Start, start - 1);
				var right = new IntRange(end + 1, current.End);
				_ranges[position] = left;
				_ranges.Insert(position + 1, right);
				_count -= end - start + 1;
				break;
			}

			if (start <= current.Start)
			{
				var remainingStart = end + 1;
				_ranges[position] = new IntRange(remainingStart, current.End);
				_count -= remainingStart - current.Start;
				break;
			}

			var remainingEnd = start - 1;
			_ranges[position] = new IntRange(current.Start, remainingEnd);
			_count -= current.End - remainingEnd;
			position++;
		}

		return removed;
	}

	public void Clear()
	{
		_ranges.Clear();
		_count = 0;
	}

	public IEnumerable<int> EnumerateValues()
	{
		foreach (var range in _ranges)
		for (var index = range.Start; index <= range.End; index++)
			yield return index;
	}

	public IEnumerable<IntRange> EnumerateRanges()
	{
		foreach (var range in _ranges)
			yield return range;
	}

	public IntRangeSet Clone()
	{
		return new IntRangeSet(new List<IntRange>(_ranges), _count);
	}

	private int GetInsertPosition(int index)
	{
		var lower = 0;
		var upper = _ranges.Count;
		while (lower < upper)
		{
			var middle = lower + (upper - lower) / 2;
			if (_ranges[middle].Start <= index)
				lower = middle + 1;
			else
				upper = middle;
		}

		return lower;
	}

	private static bool Touches(int left, int right)
	{
		return (long)left + 1 >= right;
	}
}

static class DeletedItemSelection
{
	public static int DeselectDeletedItems(SelectionModel selection, ILoadedItemStore<PathSearchItemViewModel> loadedItems)
	{
		if (selection == null || loadedItems == null || selection.Count == 0)
			return 0;

		List<int> indices = null;
		foreach (var (index, item) in loadedItems.EnumerateLoadedItems())
		{
			if (!ShouldDeselect(selection, index, item))
				continue;

			indices ??= [];
			indices.Add(index);
		}

		if (indices == null)
			return 0;

		foreach (var index in indices)
			selection.Deselect(index);

		return indices.Count;
	}

	public static bool DeselectDeletedItem(SelectionModel selection, int index, PathSearchItemViewModel item)
	{
		if (!ShouldDeselect(selection, index, item))
			return false;

		selection.Deselect(index);
		return true;
	}

	private static bool ShouldDeselect(SelectionModel selection, int index, PathSearchItemViewModel item)
	{
		return selection != null && item?.IsDeleted == true && index >= 0 && selection.IsSelected(index);
	}
}

static class ItemPathReplacer
{
	public static int ReplaceItemsByPath(
		ILoadedItemStore<PathSearchItemViewModel> loadedItems,
		IReadOnlyCollection<string> paths,
		Func<PathSearchItemViewModel, bool> pathExists = null)
	{
		if (loadedItems == null || paths == null || paths.Count == 0)
			return 0;

		var targetPaths = new HashSet<string>(paths, StringComparer.OrdinalIgnoreCase);
		pathExists ??= PathExists;

		var replaced = 0;
		foreach (var (index, item) in loadedItems.EnumerateLoadedItems())
		{
			if (item == null || item.IsDeleted)
				continue;

			var path = item.SearchItem.Path;
			if (string.IsNullOrEmpty(path) || !targetPaths.Contains(path))
				continue;
			if (pathExists(item))
				continue;

			if (loadedItems.TryReplaceLoadedItem(index, item.euv()))
				replaced++;
		}

		return replaced;
	}

	private static bool PathExists(PathSearchItemViewModel item)
	{
		return item.SearchItem.IsFolder ? Directory.Exists(item.SearchItem.Path) : File.Exists(item.SearchItem.Path);
	}
}
