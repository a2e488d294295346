/*
 * A hooked list whose item query always completes at once with a new empty list. The base class
 * still registers the window and raises its events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenmevel.Core.Hook;

namespace Zenmevel.Core.HookedLists;

internal class EmptyHookedList : HookedListBase
{
    public EmptyHookedList(IntPtr handle, IntPtr parent, HookClient client) : base(handle, parent, client)
    {
    }
    
    public override Task<List<IHookedListItem>> GetItemsAsync()
    {
        return Task.FromResult(new List<IHookedListItem>());
    }
}
