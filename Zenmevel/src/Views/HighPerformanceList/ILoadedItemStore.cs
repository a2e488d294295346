/*
 * Reads and replaces items already held in memory by index, using try-style lookups and an
 * enumeration of index and item pairs.
 */
using System.Collections.Generic;

namespace Zenmevel.Views.HighPerformanceList
{
    public interface ILoadedItemStore<T> where T : class
    {
        T GetItemWithoutFetching(int index);

        bool TryGetLoadedItem(int index, out T item);

        IEnumerable<(int Index, T Item)> EnumerateLoadedItems();

        bool TryReplaceLoadedItem(int index, T newItem);
    }
}
