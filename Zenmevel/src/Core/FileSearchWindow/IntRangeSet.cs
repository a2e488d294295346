using System;
using System.Collections.Generic;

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

