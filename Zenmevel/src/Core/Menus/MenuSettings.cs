/*
 * Holds the menu configuration. It builds the toolbar and popup menus on demand and keeps two
 * editable item lists, favorites and commands, each given a factory of default items and a Guid
 * key selector. Callers get any menu through GetItems by MenuType. The fixed menus embed
 * ReferenceMenuItem entries that name the Favorites or Commands menu instead of copying their
 * items. Only the favorites list is persisted: LoadSetting passes the stored "Favorites" object to
 * its LoadDiff, and SaveSetting writes its SaveDiff back under the same key.
 */
using System;
using System.Collections.Generic;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Menus.Models;
using Zenmevel.Core.Models;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;
using Newtonsoft.Json.Linq;

namespace Zenmevel.Core.Menus
{
    /// <summary>
    /// Plugs into the settings system as the "Menu" section through ISaveSetting; the Changed event
    /// fires only when RaiseChanged is called explicitly.
    /// </summary>
    class MenuSettings : Settings.ISaveSetting
    {
        /// <summary>
        /// This key is shared by LoadSetting and SaveSetting, so renaming it stops previously saved
        /// favorites from being read back.
        /// </summary>
        private const string FavoritesItemsFieldName = "Favorites";
        private const string CommandsItemsFieldName = "Commands";

        /// <summary>
        /// Both lists identify items by their Guid Id, which is why every default item below
        /// carries a fixed Guid rather than a fresh one.
        /// </summary>
        private readonly Settings.DefaultItemsList<IMenuItem, Guid> favorites;
        private readonly Settings.DefaultItemsList<IMenuItem, Guid> commands;

        public MenuSettings()
        {
            // The factory is passed as a method group, so the default favorites are produced by
            // GetDefaultFavorites whenever the list asks for them, not built here.
            favorites = new(
                GetDefaultFavorites,
                item => item.Id,
                new[]
                {
                    typeof(FavoriteFolderMenuItem),
                    typeof(SubmenuItem),
                    typeof(BuiltinCommandMenuItem),
                    typeof(CustomCommandMenuItem),
                    typeof(SeparatorMenuItem)
                },
                false);

            // The commands list gets the same key selector but a single-type array, unlike the
            // five types given to favorites.
            commands = new(
                GetDefaultCommands,
                item => item.Id,
                new[] { typeof(BuiltinCommandMenuItem) },
                false);
        }

        public event EventHandler? Changed;

        public string SettingSectionName => "Menu";

        public Settings.DefaultItemsList<IMenuItem, Guid> FavoriteItems => favorites;

        /// <summary>
        /// Loading is tolerant: a token that is not an object, or an object without a "Favorites"
        /// object, leaves the current favorites untouched instead of throwing.
        /// </summary>
        public void LoadSetting(JToken settingToken)
        {
            if (settingToken is not JObject obj)
                return;

            if (obj[FavoritesItemsFieldName] is JObject items)
                favorites.LoadDiff(items);
        }

        /// <summary>
        /// Writes only the favorites diff, so the commands list always starts from its defaults on
        /// each run.
        /// </summary>
        public JToken SaveSetting()
        {
            return new JObject
            {
                [FavoritesItemsFieldName] = favorites.SaveDiff()
            };
        }

        /// <summary>
        /// Passes null as the event args; with no subscribers the null-conditional call does
        /// nothing.
        /// </summary>
        public void RaiseChanged()
        {
            Changed?.Invoke(this, null);
        }

        /// <summary>
        /// Toolbar and Popup return a new list on every call, while Favorites and Commands return
        /// the stored lists' Items; an unrecognised MenuType yields null, so callers must check for
        /// it.
        /// </summary>
        public IList<IMenuItem>? GetItems(MenuType type)
        {
            return type switch
            {
                MenuType.Toolbar => GetToolbarMenu(),
                MenuType.Popup => GetPopupMenu(),
                MenuType.Favorites => favorites.Items,
                MenuType.Commands => commands.Items,
                _ => null
            };
        }

        private IList<IMenuItem> GetPopupMenu()
        {
            // Order here is the display order: favorites via reference, Recent submenu holding the
            // popup history, currently opened folders, PowerShell, the More submenu holding the
            // commands reference, then Options, with separators between the groups.
            return new List<IMenuItem>
            {
                new ReferenceMenuItem { MenuType = MenuType.Favorites },
                new SeparatorMenuItem(),
                new SubmenuItem
                {
                    Name = Loc.Get(LocKey.Recent),
                    Icon = new(PackIconKind.Clock),
                    Children = new List<IMenuItem>
                    {
                        new SpecialMenuItem(SpecialMenuItemType.PopupHistory)
                    }
                },
                new SpecialMenuItem(SpecialMenuItemType.CurrentlyOpenedFolders),
                new SeparatorMenuItem(),
                new BuiltinCommandMenuItem { CommandType = BuiltinCommandType.OpenPowerShell },
                new SubmenuItem
                {
                    Name = Loc.Get(LocKey.More),
                    Icon = new(PackIconKind.Maintenance),
                    Children = new List<IMenuItem>
                    {
                        new ReferenceMenuItem { MenuType = MenuType.Commands }
                    }
                },
                new SeparatorMenuItem(),
                new BuiltinCommandMenuItem { CommandType = BuiltinCommandType.Options }
            };
        }

        /// <summary>
        /// Unlike the popup, every top-level entry here is a submenu, and Recent uses the file
        /// dialog history instead of the popup history.
        /// </summary>
        private IList<IMenuItem> GetToolbarMenu()
        {
            return new List<IMenuItem>
            {
                new SubmenuItem
                {
                    // Loc.Get runs each time the menu is built, so names come from the
                    // localization lookup at call time rather than being cached.
                    Name = Loc.Get(LocKey.Favorites),
                    Icon = new(PackIconKind.StarOutline),
                    Children = new List<IMenuItem>
                    {
                        new ReferenceMenuItem { MenuType = MenuType.Favorites }
                    }
                },
                new SubmenuItem
                {
                    Name = Loc.Get(LocKey.Recent),
                    Icon = new(PackIconKind.Clock),
                    Children = new List<IMenuItem>
                    {
                        new SpecialMenuItem(SpecialMenuItemType.FileDialogHistory)
                    }
                },
                new SubmenuItem
                {
                    Name = Loc.Get(LocKey.More),
                    Icon = new(PackIconKind.Maintenance),
                    Children = new List<IMenuItem>
                    {
                        new ReferenceMenuItem { MenuType = MenuType.Commands }
                    }
                },
            };
        }

        /// <summary>
        /// Paths keep the %UserProfile% variable unexpanded; expansion is left to whoever uses the
        /// path.
        /// </summary>
        private List<IMenuItem> GetDefaultFavorites()
        {
            var defaultList = new List<IMenuItem>
            {
                new FavoriteFolderMenuItem
                {
                    Id = new("87dc6a50-65cc-42e0-ba59-f6e59c3715c8"),
                    DefaultName = LocKey.Downloads,
                    Path = @"%UserProfile%\Downloads"
                },
                new FavoriteFolderMenuItem
                {
                    Id = new("33d15acb-e53c-4cce-a166-6c99102e6ae6"),
                    DefaultName = LocKey.Documents,
                    Path = @"%UserProfile%\Documents"
                },
            };

            // When the OS major version is 10 or higher, Pictures is inserted at index 0, giving
            // the order Pictures, Downloads, Documents; otherwise only Downloads and Documents
            // remain.
            if (Environment.OSVersion.Version.Major >= 10)
            {
                defaultList.Insert(0,
                    new FavoriteFolderMenuItem
                    {
                        Id = new("34622f18-7c54-43a5-b3fd-54ac3ec81e50"),
                        DefaultName = LocKey.Pictures,
                        Path = @"%UserProfile%\Pictures"
                    }
                );
            }
            
            return defaultList;
        }

        /// <summary>
        /// The separator also gets a fixed Id, since the commands list keys every entry by Guid.
        /// </summary>
        private List<IMenuItem> GetDefaultCommands()
        {
            return new()
            {
                new BuiltinCommandMenuItem
                {
                    CommandType = BuiltinCommandType.QuickSwitch,
                    Id = new("23d56fd2-a666-486f-bdf5-4d7eee279e84")
                },
                new BuiltinCommandMenuItem
                {
                    CommandType = BuiltinCommandType.CopyFolderPath,
                    Id = new("228a60c3-5a0b-4d2d-88b6-d48818fd5730")
                },
                new BuiltinCommandMenuItem
                {
                    CommandType = BuiltinCommandType.OpenPowerShell,
                    Id = new("eaea9db6-f788-45f0-81f9-909095c73300")
                },
                new SeparatorMenuItem { Id = new("ffc8f316-a38d-4b29-bfab-f67cee3a0ba5") },
                new BuiltinCommandMenuItem
                {
                    CommandType = BuiltinCommandType.ToggleShowFileExtension,
                    Id = new("eed0f50a-2134-420a-8177-651a316ef7c4")
                },
                new BuiltinCommandMenuItem
                {
                    CommandType = BuiltinCommandType.ConfigureZenmevelForApp,
                    Id = new("0c002a72-7fd0-4bae-8727-41b6e9ca892c")
                },
            };
        }
    }
}
