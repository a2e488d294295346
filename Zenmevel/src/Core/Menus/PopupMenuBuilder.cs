/*
 * Builds popup menu view-model trees from the item lists stored in menu settings, turning each
 * configured item into a matching view model. CreateItem fetches the list for one menu type and
 * passes it to the recursive AddMenuItems. AddMenuItems follows references into other lists,
 * descends into submenus, and carries a small MenuState copy that marks when items come from the
 * favorites list. Folder and file openers given to items are wrapped in trackers that forward the
 * open call and then post an analytics event labelled with the top-level menu type and a favorite
 * or history task type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using Zenmevel.Common;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Commands;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.History;
using Zenmevel.Core.Menus.Models;
using Zenmevel.Core.Menus.ViewModels;
using Zenmevel.Core.Models;
using Zenmevel.Core.Services;
using Zenmevel.FileAppPlugin;
using static Zenmevel.Interop.Shell;
using Zenmevel.Localization;
using Zenmevel.Views;
using Zenmevel.Views.Icons;
using Zenmevel.Views.ViewModels;

namespace Zenmevel.Core.Menus;

internal class PopupMenuBuilder : IMenuItemFactory
{
    private readonly MenuSettings menuSettings;
    private readonly CommandListSettings commandListSettings;
    private readonly HookedWindowManager hookedWindowManager;
    private readonly IAddFavoriteDialogFactory addFavoriteDialogFactory;
    private readonly CommandViewModelDispatcher commandDispatcher;
    private readonly IHistoryPathDatabase historyDatabase;
    private readonly ITrackingEventHub eventHub;
    private readonly CommandContext commandContext;
    /// <summary>
    /// Task-type labels written into tracking events, telling favorites-driven opens apart from
    /// history-driven ones.
    /// </summary>
    private const string FavoriteTaskType = "favorite";
    private const string HistoryTaskType = "history";

    public PopupMenuBuilder(MenuSettings favorites, CommandListSettings recentFilesManager, IAddFavoriteDialogFactory addFavoriteDialogFactory,
        HookedWindowManager openedWindows, CommandCatalog commandFactory, IHistoryPathDatabase history, CommandContext popupBrowser, ITrackingEventHub trackingEventHub)
    {
        menuSettings = favorites;
        this.addFavoriteDialogFactory = addFavoriteDialogFactory;
        hookedWindowManager = openedWindows;
        // The dispatcher is bound to the same context that supplies the folder and file openers,
        // so commands and open actions act on one target.
        commandDispatcher = commandFactory.CreateViewModelDispatcher(popupBrowser);
        historyDatabase = history;
        commandContext = popupBrowser;

        commandListSettings = recentFilesManager;
        eventHub = trackingEventHub;
    }

    public PopupMenuItemViewModel CreateItem(MenuType menuType)
    {
        var itemsToShow = menuSettings.GetItems(menuType);
        var popupMenuList = new PopupMenuItemViewModel();
        // The walk starts outside the favorites context, so no favorites header appears unless a
        // reference into the Favorites list is followed.
        var fromFavoritesMenu = new MenuState();
        AddMenuItems(menuType, popupMenuList, itemsToShow, fromFavoritesMenu);
        return popupMenuList;
    }

    private void AddMenuItems(MenuType menuType, PopupMenuItemViewModel popupMenuList, IList<IMenuItem> itemsToShow,
        in MenuState currentMenu)
    {
        // The header is added before any of the list's items and receives the full item list
        // together with the menu settings.
        if (currentMenu.IsFavorites)
        {
            popupMenuList.Children.Add(
                new FavoritesGroupHeaderViewModel(commandContext.Environment, itemsToShow, addFavoriteDialogFactory, menuSettings));
        }

        foreach (var menuItem in itemsToShow)
        {
            switch (menuItem)
            {
                case ReferenceMenuItem reference:
                {
                    IList<IMenuItem> referredItems = menuSettings.GetItems(reference.MenuType);

                    // MenuState is a struct, so this copy changes the flag only for the referenced
                    // list while the caller's state stays as passed. Referenced items are
                    // flattened into the current list rather than nested, and menuType stays the
                    // top-level one for tracking.
                    var menu = currentMenu;
                    menu.IsFavorites = reference.MenuType == MenuType.Favorites;

                    AddMenuItems(menuType, popupMenuList, referredItems, menu);
                    break;
                }
                // Paths with this prefix become a shell folder item instead of an expandable
                // folder. This guard must stay above the general folder case because switch cases
                // are tried in order. A missing name falls back to a localized title.
                case FavoriteFolderMenuItem folder when folder.Path.StartsWith("::{26EE0668"):
                    popupMenuList.Children.Add(new ShellFolderMenuItemViewModel(folder.Path, folder.Name ?? Loc.Get(LocKey.OpenControlPanel),
                        TrackOpenFolder(menuType, FavoriteTaskType)));
                    break;
                case FavoriteFolderMenuItem folder:
                    popupMenuList.Children.Add(new ExpandableFolderMenuItemViewModel(folder.Name, folder.Path,
                        commandContext.OpenFolder, TrackOpenFile(menuType, FavoriteTaskType)));
                    break;
                // This case matches only when CommandType is non-null, and a null result from the
                // dispatcher drops the item without any entry.
                case BuiltinCommandMenuItem {CommandType: { } cmd}:
                    var cmdVM = commandDispatcher.CreateBuiltin(cmd, null);
                    if (cmdVM == null)
                    {
                        break;
                    }

                    popupMenuList.Children.Add(new CommandMenuItemViewModel(cmdVM));
                    break;
                case CustomCommandMenuItem commandItem:
                {
                    // A custom command id that no longer resolves, or a command the dispatcher
                    // declines, leaves no entry rather than failing the whole menu.
                    var customCommand = commandListSettings.FindCustomCommand(commandItem.CustomCommandId);
                    if (customCommand == null)
                    {
                        break;
                    }

                    var command = commandDispatcher.Create(customCommand, null);
                    if (command == null)
                    {
                        break;
                    }

                    popupMenuList.Children.Add(new CommandMenuItemViewModel(command));
                    break;
                }
                case SeparatorMenuItem:
                    popupMenuList.Children.Add(new PopupMenuSeparator());
                    break;
                case SpecialMenuItem {Type: SpecialMenuItemType.CurrentlyOpenedFolders}:
                    // The opened-folders submenu starts with a single loader child that receives
                    // its own parent and the hooked window list.
                    var openedFolders = new PopupMenuItemViewModel
                    {
                        Title = Loc.Get(LocKey.OpenedFolders),
                        Icon = new LazyNotifyTask<IIcon>(new PackIcon(PackIconKind.Open))
                    };
                    openedFolders.Children.Add(new LoadOpenedFoldersMenuItemViewModel(
                        openedFolders, hookedWindowManager.Windows, commandContext.OpenFolder, commandContext.OpenFile));
                    popupMenuList.Children.Add(openedFolders);
                    break;
                case SpecialMenuItem {Type: SpecialMenuItemType.FileDialogHistory}:
                    // History loaders get the list they sit in as parent. File-dialog history uses
                    // the current keyword and both trackers, while popup history gets only a
                    // folder tracker.
                    popupMenuList.Children.Add(new LoadFileDialogHistoryMenuItemViewModel(
                        popupMenuList, commandContext.Keyword, historyDatabase,
                        TrackOpenFolder(menuType, HistoryTaskType), TrackOpenFile(menuType, HistoryTaskType)));
                    break;
                case SpecialMenuItem {Type: SpecialMenuItemType.PopupHistory}:
                    popupMenuList.Children.Add(new LoadPopupHistoryMenuItemViewModel(popupMenuList, historyDatabase,
                        TrackOpenFolder(menuType, HistoryTaskType)));
                    break;
                case SubmenuItem submenu:
                {
                    IIcon icon = null;
                    // Only packed icons are used, and a missing icon or any other icon type falls
                    // back to the generic menu icon.
                    if (submenu.Icon?.Type == IconType.PackedIcon)
                    {
                        icon = new PackIcon(submenu.Icon.PackIcon);
                    }

                    icon ??= new PackIcon(PackIconKind.Menu);

                    var subPopup = new PopupMenuItemViewModel
                    {
                        Title = submenu.Name,
                        Icon = new LazyNotifyTask<IIcon>(icon)
                    };

                    // Children are filled before the submenu is attached. The submenu inherits the
                    // current favorites flag, so inside a favorites context it also gets its own
                    // header.
                    AddMenuItems(menuType, subPopup, submenu.Children, currentMenu);
                    popupMenuList.Children.Add(subPopup);
                    break;
                }
            }
        }
    }

    private IOpenFolder TrackOpenFolder(MenuType menuType, string taskType)
    {
        // Each call wraps the context's folder opener in a new tracker.
        return new FolderOpenTracker(commandContext.OpenFolder, eventHub, menuType, taskType);
    }

    private IOpenFile TrackOpenFile(MenuType menuType, string taskType)
    {
        return new FileOpenTracker(commandContext.OpenFile, eventHub, menuType, taskType);
    }

    private class FolderOpenTracker : IOpenFolder
    {
        private readonly IOpenFolder innerOpenFolder;
        private readonly ITrackingEventHub trackingHub;
        private readonly string menuTypeName;
        private readonly string taskTypeName;

        public FolderOpenTracker(IOpenFolder openFolder, ITrackingEventHub trackingEventHub, MenuType menuType, string taskType)
        {
            innerOpenFolder = openFolder;
            trackingHub = trackingEventHub;
            taskTypeName = taskType;
            // Tray icon and toolbar map to their own labels, and every other menu type is reported
            // as popup_search. Example: Toolbar gives "toolbar", while Favorites gives
            // "popup_search".
            switch (menuType)
            {
                case MenuType.TrayIcon:
                    menuTypeName = "tray_icon";
                    break;
                case MenuType.Toolbar:
                    menuTypeName = "toolbar";
                    break;
                default:
                    menuTypeName = "popup_search";
                    break;
            }
        }

        public Task<bool> OpenFolder(string path)
        {
            // The open is started first and its task is returned unawaited, so the event is posted
            // before the open finishes and whatever its result.
            var openTask = innerOpenFolder.OpenFolder(path);
            trackingHub.Track(new ExecuteMenuItemTrackingEvent
            {
                MenuType = menuTypeName,
                TaskType = taskTypeName,
                ItemType = "folder"
            });

            return openTask;
        }
    }

    private class FileOpenTracker : IOpenFile
    {
        private readonly IOpenFile innerOpenFile;
        private readonly ITrackingEventHub trackingHub;
        private readonly string menuTypeName;
        private readonly string taskTypeName;

        public FileOpenTracker(IOpenFile openFile, ITrackingEventHub trackingEventHub, MenuType menuType, string taskType)
        {
            innerOpenFile = openFile;
            trackingHub = trackingEventHub;
            taskTypeName = taskType;
            switch (menuType)
            {
                case MenuType.TrayIcon:
                    menuTypeName = "tray_icon";
                    break;
                case MenuType.Toolbar:
                    menuTypeName = "toolbar";
                    break;
                default:
                    menuTypeName = "popup_search";
                    break;
            }
        }

        public Task<bool> OpenFile(string path)
        {
            // This follows the same order as the folder tracker: start the open, post an event
            // with item type file, and return the pending task.
            var openTask = innerOpenFile.OpenFile(path);
            trackingHub.Track(new ExecuteMenuItemTrackingEvent
            {
                MenuType = menuTypeName,
                TaskType = taskTypeName,
                ItemType = "file"
            });
            return openTask;
        }
    }

    /// <summary>
    /// Passed by in and copied before any change, so each nested call sees its own flag without
    /// affecting its siblings or its caller.
    /// </summary>
    private struct MenuState
    {
        public bool IsFavorites;
    }
}
