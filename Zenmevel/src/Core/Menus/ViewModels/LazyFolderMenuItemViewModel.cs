/*
 * A folder menu item whose shell item is built on first use by combining two shell items, so that
 * work waits until ShellItem is first read. When a shell folder is given, a loader child is added
 * so the entry can expand into the folder's contents; the same condition turns on the base's
 * open-folder fallback, and the control-panel flag makes the directory check come first.
 */
using System;
using Zenmevel.Core.Utils;
using Zenmevel.FileAppPlugin;
using static Zenmevel.Interop.Shell;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Menus.ViewModels;

internal sealed class LazyFolderMenuItemViewModel : FolderMenuItemViewModelBase
{
    private readonly IShellFolder shellFolder;
    private readonly Lazy<ShellItem> lazyShellItem;
    private readonly bool fromControlPanel;

    public LazyFolderMenuItemViewModel(ShellItem shellIcon, ShellItem defaultIcon, string title, bool fromControlPanel, IShellFolder shellFolder,
        IOpenFolder popupBrowser) : base(popupBrowser)
    {
        Title = title;
        this.fromControlPanel = fromControlPanel;
        this.shellFolder = shellFolder;
        if (this.shellFolder != null)
        {
            Children.Add(new ShellFolderMenuLoader(this, this.shellFolder, popupBrowser));
        }

        lazyShellItem = new Lazy<ShellItem>(() => PidlHelpers.CombinePidls(shellIcon, defaultIcon));
    }

    protected override bool CheckDirectoryFirst => fromControlPanel;

    protected override bool UseOpenFolderFallback => shellFolder != null;

    protected override ShellItem ShellItem => lazyShellItem.Value;
}
