/*
 * Two contracts: a reader that fetches window text asynchronously, and a hooked window. The hooked
 * window exposes its handle, an Activated event, and a hooked list built from window info.
 */
using System;
using System.Threading.Tasks;

namespace Zenmevel.Core.HookedWindows
{
    internal interface IWindowTextReader
    {
        Task<string> ReadTextAsync();
    }

    internal interface IHookedWindow
    {
        event EventHandler Activated;
        nint GetWindowHandle();
        HookedLists.HookedListBase GetHookedList(HookedLists.WindowInfo windowInfo);
    }
}
