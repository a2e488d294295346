/*
 * Reads the contents of a shell view through the hook client on the shell scheduler, either as a
 * list of named items or as one file-system path. Each read asks the hook to fill a parent shell
 * item and its child items for the view handle, using one request code for items and another for
 * text.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Hook;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Utils;

namespace Zenmevel.Core.HookedLists;

internal class ShellFolderList : HookedListBase, IWindowTextReader
{
    private readonly IntPtr viewHandle;
    
    public ShellFolderList(IntPtr handle, IntPtr parent, HookClient client, IntPtr view) : base(handle, parent, client)
    {
        viewHandle = view;
    }
    
    public override async Task<List<IHookedListItem>> GetItemsAsync()
    {
        return await Task.Factory.StartNew(LoadItems, CancellationToken.None, TaskCreationOptions.None,
            TaskSchedulers.ShellScheduler);
    }
    
    public Task<string> ReadTextAsync()
    {
        return Task.Factory.StartNew(ReadText, CancellationToken.None, TaskCreationOptions.None,
            TaskSchedulers.ShellScheduler);
    }
    
    private List<IHookedListItem> LoadItems()
    {
        var list = new List<IHookedListItem>();
        ShellItem parent = null;
        var childItems = new List<ShellItem>();
        // A failed read gives an empty list, never null, and so does a parent that resolves to no
        // shell folder.
        if (!hook.TryReadList(viewHandle, 2147483650U, ref parent, childItems))
            return list;
        var shellFolder = PidlHelpers.GetShellFolder(parent);
        if (shellFolder == null)
            return list;
        foreach (var ppidl in childItems) {
            var name = PidlHelpers.GetName(shellFolder, ppidl, 1U);
            // Children whose display name comes back null or empty are dropped, so the list can be
            // shorter than what the hook returned.
            if (!string.IsNullOrEmpty(name)) {
                var item = new ShellListItem(windowHandle, viewHandle, hook, parent, ppidl, name);
                list.Add(item);
            }
        }
        return list;
    }
    
    private string ReadText()
    {
        ShellItem parent = null;
        var list = new List<ShellItem>();
        if (!hook.TryReadList(viewHandle, 2147483649U, ref parent, list))
            return null;
        // Returns the first child, in hook order, whose combined item resolves to a non-empty
        // file-system path, or null if none does.
        foreach (var ppidl in list)
        {
            var path = PidlHelpers.GetFileSystemPath(PidlHelpers.CombinePidls(parent, ppidl).PIDL());
            if (!string.IsNullOrEmpty(path))
                return path;
        }
        return null;
    }
}
