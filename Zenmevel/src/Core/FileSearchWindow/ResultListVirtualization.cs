/*
 * Keeps a virtualized result list in step with the file system. One helper clears the selection on
 * loaded items flagged as deleted. The other swaps loaded items whose paths are in a given set,
 * and no longer exist, for deleted clones. Both walk by index only the items the store currently
 * has loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zenmevel.Core.ViewModels;
using Zenmevel.Views.HighPerformanceList;

namespace Zenmevel.Core.FileSearchWindow;

static class DeletedItemSelection
{
	public static int DeselectDeletedItems(SelectionModel selection, ILoadedItemStore<PathSearchItemViewModel> loadedItems)
	{
		if (selection == null || loadedItems == null || selection.Count == 0)
			return 0;

		// Indices are gathered first and deselected afterward, so the selection is not changed
		// while the store is being enumerated; the list is allocated only once a match is found.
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
		// Null or non-deleted items and negative indices are rejected before the selection is
		// queried.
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

		// Matching ignores case, so "C:\A.txt" in paths matches an item path "c:\a.txt".
		var targetPaths = new HashSet<string>(paths, StringComparer.OrdinalIgnoreCase);
		// Callers may pass their own existence check; the default queries the disk.
		pathExists ??= PathExists;

		var replaced = 0;
		foreach (var (index, item) in loadedItems.EnumerateLoadedItems())
		{
			if (item == null || item.IsDeleted)
				continue;

			var path = item.SearchItem.Path;
			if (string.IsNullOrEmpty(path) || !targetPaths.Contains(path))
				continue;
			// Items whose path still exists are left untouched.
			if (pathExists(item))
				continue;

			// Only replacements the store accepts are counted, so the result can be lower than the
			// number of matching items.
			if (loadedItems.TryReplaceLoadedItem(index, item.CloneAsDeleted()))
				replaced++;
		}

		return replaced;
	}

	private static bool PathExists(PathSearchItemViewModel item)
	{
		return item.SearchItem.IsFolder ? Directory.Exists(item.SearchItem.Path) : File.Exists(item.SearchItem.Path);
	}
}
