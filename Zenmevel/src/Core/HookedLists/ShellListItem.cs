/*
 * One named entry of a shell view, able to select itself in the view, activate its owner window,
 * and lazily resolve its path and icon. The parent and child shell items are combined into one
 * full item only on first use. The path and the icon are both cached after the first request.
 * Selection goes through the hook client, and the path is read on the shell scheduler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Zenmevel.Core.Hook;
using Zenmevel.Core.Utils;
using static Zenmevel.Interop.Shell;

namespace Zenmevel.Core.HookedLists;

internal class ShellListItem : IHookedListItem
{
    private IntPtr windowHandle;
    private IntPtr viewHandle;
    private HookClient hook;
    private ShellItem parent;
    private ShellItem child;
    private Lazy<ShellItem> fullItem;
    private bool pathLoaded;
    private string path;
    private bool iconLoaded;
    private ImageSource icon;
    private static NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();
    private readonly string name;
    
    public ShellListItem(IntPtr window, IntPtr view, HookClient client, ShellItem parentItem, ShellItem childItem, string itemName)
    {
        name = itemName;
        windowHandle = window;
        viewHandle = view;
        hook = client;
        parent = parentItem;
        child = childItem;
        fullItem = new Lazy<ShellItem>(CombineItem);
    }
    
    public string Name => name;
    
    public async Task OpenAsync()
    {
        await Task.Run(SelectItem);
    }
    
    private ShellItem CombineItem()
    {
        return PidlHelpers.CombinePidls(parent, child);
    }
    
    private void SelectItem()
    {
        // Selects this item alone, scrolls it into view and makes it the focused item in the view,
        // while SVSI_NOTAKEFOCUS asks that keyboard focus not move.
        const SVSIF flags = SVSIF.SVSI_SELECT | SVSIF.SVSI_DESELECTOTHERS | SVSIF.SVSI_ENSUREVISIBLE |
                            SVSIF.SVSI_FOCUSED | SVSIF.SVSI_TRANSLATEPT | SVSIF.SVSI_NOTAKEFOCUS;
        // Selection passes only the child item, relative to the view's folder, not the combined
        // full item.
        hook.SelectDialogItem(viewHandle, child.PIDL(), (uint)flags);
    }
    
    private void ActivateOwner()
    {
        hook.ActivateWindow(windowHandle, viewHandle);
    }
    
    public async Task DoubleClickAsync()
    {
        // The item is selected before the owner is activated, so the view already shows the
        // selection when it comes forward.
        await OpenAsync();
        await Task.Run(ActivateOwner);
    }
    
    public async Task<string> GetPath()
    {
        if (pathLoaded) {
            return path;
        }
        path = await Task.Factory.StartNew(ReadPath, CancellationToken.None, TaskCreationOptions.None,
            TaskSchedulers.ShellScheduler);
        // The flag is set even when ReadPath returns null, so a missing path is cached and not
        // read again.
        pathLoaded = true;
        return path;
    }
    
    private string ReadPath()
    {
        return PidlHelpers.GetFileSystemPath(fullItem.Value.PIDL());
    }
    
    public async Task<ImageSource> GetIconAsync(int size)
    {
        if (iconLoaded) {
            return icon;
        }
        // The flag is set before the load is awaited, so each later call returns the stored field
        // rather than loading again.
        iconLoaded = true;
        Logger.Debug(StringResources.GetString(53215) + Name);
        var image =
            await ImageLoader.Default.GetIcon(fullItem.Value, size, size, ImageLoader.ImageKind.Icon);
        icon = image;
        Logger.Debug(string.Format(StringResources.GetString(53042), Name, icon));
        return icon;
    }
}
