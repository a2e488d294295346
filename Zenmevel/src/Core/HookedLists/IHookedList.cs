/*
 * Contracts for a source of hooked lists that has one active entry, and for a list item. An item
 * has a name, opens, responds to a double-click, loads an icon at a given size, and reports a path
 * whose result may be null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using JetBrains.Annotations;

namespace Zenmevel.Core.HookedLists
{
    interface IHookedListSource
    {
        List<HookedListBase> Items { get; }
        HookedListBase ActiveItem { get; }
    }

    interface IHookedListItem
    {
        string Name { get; }
        Task OpenAsync();
        Task DoubleClickAsync();

        [ItemCanBeNull]
        Task<string> GetPath();

        Task<ImageSource> GetIconAsync(int size);
    }
}
