using System;
using System.Collections.Generic;
using System.Linq;
using static Zenmevel.Interop.Win32;

namespace Zenmevel.Core.Hook;

internal class WindowHookRegistry
{
    private struct HookEntry
    {
        internal nint Window;
        internal int ItemKey;
        internal nint TargetWindow;
        internal uint ThreadId;
        internal nint Result;
    }

    private List<HookEntry> entries = new List<HookEntry>();
    private readonly Func<nint, uint> threadOf;
    private readonly Func<nint, nint, nint, nint> sendToHost;

    public WindowHookRegistry()
        : this(window => GetWindowThreadProcessId(window, IntPtr.Zero),
            (target, wParam, lParam) => SendMessage(target, HookConstants.WindowMessageId, wParam, lParam))
    {
    }

    /// <summary>With the window's thread lookup and the send to the hook host given.</summary>
    internal WindowHookRegistry(Func<nint, uint> threadOf, Func<nint, nint, nint, nint> sendToHost)
    {
        this.threadOf = threadOf;
        this.sendToHost = sendToHost;
    }

    public bool TryRegisterWindow(nint window, int itemKey, nint targetWindow)
    {
        var query = new ThreadWindowQuery();
        query.ItemKey = itemKey;
        query.ThreadId = threadOf(window);
        try
        {
            var entry = entries.First(query.MatchesEntry);
            entry.Window = window;
            entries.Add(entry);
        }
        catch (InvalidOperationException)
        {
            var entry = new HookEntry
            {
                Window = window,
                ItemKey = query.ItemKey,
                TargetWindow = targetWindow,
                ThreadId = query.ThreadId
            };
            entry.Result = sendToHost(targetWindow,
                (IntPtr)HookConstants.PackWords(HookConstants.SetWindowFlagCode, (uint)query.ItemKey),
                (IntPtr)query.ThreadId);
            if (entry.Result == IntPtr.Zero) return false;
            entries.Add(entry);
        }

        return true;
    }

    public void UnregisterWindow(nint window, int itemKey)
    {
        var query = new RemoveQuery();
        query.Window = window;
        query.ItemKey = itemKey;
        var index = entries.FindIndex(query.MatchesWindowAndKey);
        if (index < 0) return;
        query.Entry = entries[index];
        if (entries.Count(query.MatchesThreadAndKey) == 1)
            sendToHost(query.Entry.TargetWindow, new IntPtr(HookConstants.ClearWindowFlagCode), query.Entry.Result);
        entries.RemoveAt(index);
    }

    private sealed class ThreadWindowQuery
    {
        public uint ThreadId;
        public int ItemKey;

        internal bool MatchesEntry(HookEntry entry)
        {
            return entry.ThreadId == ThreadId && entry.ItemKey == ItemKey;
        }
    }

    private sealed class RemoveQuery
    {
        public nint Window;
        public int ItemKey;
        public HookEntry Entry;

        internal bool MatchesWindowAndKey(HookEntry entry)
        {
            return entry.Window == Window && entry.ItemKey == ItemKey;
        }

        internal bool MatchesThreadAndKey(HookEntry entry)
        {
            return entry.ThreadId == Entry.ThreadId && entry.ItemKey == Entry.ItemKey;
        }
    }
}
