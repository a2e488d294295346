/*
 * Imports settings from an older Preferences.json into the current settings objects, guarded by a
 * flag on ZenmevelSettings. Import locates the file and sets the flag. ImportFromFile deserializes
 * the file into Zenmevel5Preferences and, for format version 2 only, runs the section importers in
 * a fixed order before saving through the shared SettingsFileManager. Each importer appends to or
 * overwrites the live objects passed to the constructor, so a failure partway through leaves
 * earlier sections changed in memory but unsaved. Menu launch items, custom commands and custom
 * actions all become CustomCommand entries with fresh GUIDs.
 */
using NLog;
using Zenmevel.Common.FolderIndex;
using Zenmevel.Core.Actions;
using Zenmevel.Core.Commands;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.Instances;
using Zenmevel.Core.Menus;
using Zenmevel.Core.Menus.Models;
using Zenmevel.Core.SavedImage;
using Zenmevel.Core.Services;
using Zenmevel.Core.Utils;
using Zenmevel.Core.WebSearch;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zenmevel.Core.Settings.Zenmevel5
{
    internal class Zenmevel5Settings
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These are the live settings objects that the importers edit; the constructor stores
        /// references, so changes appear wherever these instances are shared.
        /// </summary>
        private SettingsFileManager settingsFileManager;
        private ZenmevelSettings zenmevelSettings;
        private FileSearchSettings searchSettings;
        private MenuSettings menuSettings;
        private CommandListSettings commandListSettings;
        private ActionRegistry actionRegistry;
        private WebSearchSettings webSearchSettings;

        public Zenmevel5Settings(ZenmevelSettings zenmevelSettings, FileSearchSettings searchSettings, MenuSettings subMenu, CommandListSettings commands, ActionRegistry customActions, WebSearchSettings customWebsites, SettingsFileManager handler)
        {
            this.zenmevelSettings = zenmevelSettings;
            this.searchSettings = searchSettings;
            this.menuSettings = subMenu;
            this.commandListSettings = commands;
            this.actionRegistry = customActions;
            this.webSearchSettings = customWebsites;
            this.settingsFileManager = handler;
        }

        public void Import()
        {
            if (zenmevelSettings.Zenmevel5SettingsImported)
            {
                return;
            }
            // The flag is set before the attempt, so a missing file or a failed import still
            // counts as done and isn't retried on later calls.
            zenmevelSettings.Zenmevel5SettingsImported = true;

            try
            {
                var filePath = FindPreferencesFile();
                if (!string.IsNullOrEmpty(filePath))
                {
                    ImportFromFile(filePath);
                }
            }
            catch (Exception e)
            {
                logger.Debug($"Error while loading Zenmevel 5 preferences: {e}");
            }
        }

        /// <summary>
        /// ImportFromFile skips the flag check, so it can import a chosen file again; repeated runs
        /// append duplicate commands, actions, projects and indexes.
        /// </summary>
        internal void ImportFromFile(string filePath)
        {
            try
            {
                logger.Debug("Importing settings from " + filePath);

                Zenmevel5Preferences preferences = JsonConvert.DeserializeObject<Zenmevel5Preferences>(File.ReadAllText(filePath));
                // Only version 2 is understood; other versions return with nothing changed or
                // saved. A null deserialization result throws at this check and is caught below.
                if (preferences.Version != 2)
                {
                    return;
                }

                // Menus run before custom commands, so commands created from LaunchApp menu items
                // come first in the command list. If a step throws, the remaining steps and the
                // Save are skipped.
                ImportGeneralSettings(preferences);
                ImportMenus(preferences);
                ImportCustomCommands(preferences);
                ImportSearchSettings(preferences);
                ImportProjects(preferences);
                ImportActions(preferences);
                ImportWebsites(preferences);
                settingsFileManager.Save();
            }
            catch (Exception e)
            {
                logger.Debug($"Error while loading Zenmevel 5 preferences: {e}");
            }
        }

        private string FindPreferencesFile()
        {
            // The application's own directory is checked before the per-user ApplicationData copy;
            // null means neither file exists.
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Preferences.json");

            if (!File.Exists(filePath))
            {
                filePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenmevel 5"), "Preferences.json");
                if (!File.Exists(filePath))
                {
                    return null;
                }
            }

            return filePath;
        }

        private void ImportSearchSettings(Zenmevel5Preferences preferences)
        {
            // Each index is appended as a minute interval, e.g. update_minutes 30 gives
            // UpdateInterval 30 with Minute units, with no duplicate check.
            if (preferences.Search?.CustomIndexes != null)
            {
                foreach (var customIndex in preferences.Search.CustomIndexes)
                {
                    CustomFolderIndex customFolderIndex = new CustomFolderIndex
                    {
                        Path = customIndex.Path,
                        UpdateType = CustomIndexUpdateType.Interval,
                        UpdateIntervalType = CustomIndexUpdateIntervalType.Minute,
                        UpdateInterval = customIndex.UpdateMinutes
                    };
                    searchSettings.CustomFolderIndexes.Add(customFolderIndex);
                }
            }

            // Comparing the nullable result with false means a missing Search or Filters section,
            // or UseDefaults true, skips the filter import.
            if (preferences.Search?.Filters?.UseDefaults == false)
            {
                var filters = preferences.Search?.Filters?.Items;
                if (filters != null)
                {
                    foreach (var item in filters)
                    {
                        var shouldAdd = true;
                        // The scan also sees filters added earlier in this loop, so a keyword
                        // repeated in the import keeps only its first entry; the comparison is
                        // ordinal and case-sensitive.
                        foreach (var searchFilter in searchSettings.AllSearchFilters)
                        {
                            if (item.Keyword == searchFilter.Keyword)
                            {
                                shouldAdd = false;
                                break; // Keyword should be unique
                            }
                        }
                        if (shouldAdd)
                        {
                            searchSettings.AllSearchFilters.Add(new SearchFilter
                            {
                                Name = item.Name,
                                Keyword = item.Keyword,
                                SearchForFiles = item.SearchForFiles,
                                SearchForFolders = item.SearchForFolders,
                                Extensions = item.Extensions,
                                SearchInFolders = item.SearchInFolder
                            });
                        }
                    }
                }
            }
        }

        private void ImportGeneralSettings(Zenmevel5Preferences preferences)
        {
            // The folder opener is replaced only when a path is given; its parameter is then
            // copied even if it is null.
            var fileManager = preferences.General?.DefaultFileManager;
            if (!string.IsNullOrEmpty(fileManager?.Path))
            {
                zenmevelSettings.OpenFolderPath = fileManager.Path;
                zenmevelSettings.OpenFolderParam = fileManager.Param;
            }
            if (preferences.Hotkeys != null)
            {
                // Only positive values replace the current binding; zero or negative ones keep it.
                if (preferences.Hotkeys.PopupMenu > 0)
                {
                    zenmevelSettings.ShowPopupMenuHotkey = ConvertHotkey(preferences.Hotkeys.PopupMenu);
                }

                if (preferences.Hotkeys.Actions > 0)
                {
                    zenmevelSettings.OpenActionsHotkey = ConvertHotkey(preferences.Hotkeys.Actions);
                }

                if (preferences.Hotkeys.NextItem > 0)
                {
                    zenmevelSettings.NextItemHotkey = ConvertHotkey(preferences.Hotkeys.NextItem);
                }

                if (preferences.Hotkeys.PreviousItem > 0)
                {
                    zenmevelSettings.PreviousItemHotkey = ConvertHotkey(preferences.Hotkeys.PreviousItem);
                }
            }

            // These are assigned unconditionally, so a file without a license section sets all
            // three values to null.
            zenmevelSettings.Zenmevel5LicenseName = preferences.License?.Name;
            zenmevelSettings.Zenmevel5LicenseEmail = preferences.License?.Email;
            zenmevelSettings.Zenmevel5LicenseKey = preferences.License?.RegCode;

            var launchAppFolders = preferences.LaunchApps?.SearchFolders?.UserFolders;
            if (launchAppFolders != null)
            {
                // Each path is trimmed and stripped of trailing backslashes, empty ones are
                // dropped, and the rest are joined with CRLF, replacing the previous value; e.g.
                // [" C:\Apps\ ", null] gives "C:\Apps".
                zenmevelSettings.Advanced.LaunchAppExtraFolders = string.Join("\r\n", launchAppFolders.Select(folder => (folder.Path ?? "").Trim().TrimEnd('\\')).Where(folder => !string.IsNullOrEmpty(folder)));
            }
        }

        private void ImportProjects(Zenmevel5Preferences preferences)
        {
            var projects = preferences.Projects?.Items;
            if (projects == null)
            {
                return;
            }

            // Projects that share a keyword merge into one filter: the first supplies the name,
            // and later paths are appended with "|". For example, two "w" projects at A and B give
            // SearchInFolders "A|B". These are appended without checking keywords already in
            // AllSearchFilters.
            List<SearchFilter> searchFilters = new List<SearchFilter>();
            foreach (var project in projects)
            {
                var added = false;
                foreach (var filter in searchFilters)
                {
                    if (filter.Keyword == project.Keyword)
                    {
                        filter.SearchInFolders += "|" + project.Path;
                        added = true;
                        break;
                    }
                }

                if (!added)
                {
                    searchFilters.Add(new SearchFilter
                    {
                        Name = project.Name,
                        Keyword = project.Keyword,
                        SearchInFolders = project.Path,
                        SearchForFiles = true,
                        SearchForFolders = true
                    });
                }
            }

            searchSettings.AllSearchFilters.AddRange(searchFilters);
        }

        private void ImportMenus(Zenmevel5Preferences preferences)
        {
            var submenus = preferences.MenuLists?.Items;
            if (submenus == null)
            {
                return;
            }

            // Temporary root whose children are appended to the favorites; the root itself and its
            // name are discarded.
            var submenu = new SubmenuItem();

            // Id 100 supplies the top-level favorites, and id 300 is wrapped in a child submenu.
            // The first list with each id is used, and other ids are ignored.
            var primarySubmenu = submenus.FirstOrDefault(menu => menu.Id == 100)?.Root;
            if (primarySubmenu != null)
            {
                ConvertSubmenu(primarySubmenu, submenu);
            }

            var secondarySubmenu = submenus.FirstOrDefault(menu => menu.Id == 300)?.Root;
            if (secondarySubmenu != null)
            {
                var siblingSubmenu = new SubmenuItem
                {
                    Name = LocalizationService.Get(LocalizationKeys.crx)
                };

                ConvertSubmenu(secondarySubmenu, siblingSubmenu);

                // An empty secondary list adds no empty submenu.
                if (siblingSubmenu.Children.Count > 0)
                {
                    submenu.Children.Add(siblingSubmenu);
                }
            }

            this.menuSettings.FavoriteItems.Items.AddRange(submenu.Children);
        }

        private void ConvertSubmenu(Zenmevel5SubmenuItem fromMenu, SubmenuItem toMenu)
        {
            // A name the caller already set, such as the localized one for the secondary list, is
            // kept.
            if (toMenu.Name == null)
            {
                toMenu.Name = fromMenu.Name;
            }

            if (fromMenu.Children == null)
            {
                return;
            }

            foreach (var child in fromMenu.Children)
            {
                // Any item carrying a "visible" key is skipped, whatever its value.
                if (child["visible"] != null)
                {
                    continue;
                }

                // Items with an unknown or missing type match no case and are dropped.
                switch (child["type"]?.ToString())
                {
                    case Zenmevel5MenuItemType.Folder:
                        {
                            var item = child.ToObject<Zenmevel5FolderMenuItem>();
                            toMenu.Children.Add(new FavoriteFolderMenuItem
                            {
                                Name = item.Name,
                                Path = item.Path
                            });

                            break;
                        }
                    case Zenmevel5MenuItemType.Separator:
                        {
                            toMenu.Children.Add(new SeparatorMenuItem());
                            break;
                        }
                    case Zenmevel5MenuItemType.LaunchApp:
                        {
                            // Merge LaunchApp into CustomCommand
                            var item = child.ToObject<Zenmevel5LaunchAppMenuItem>();
                            // The command is added to the command list with a new GUID, and the
                            // menu item refers to it only through that id.
                            var command = new CustomCommand
                            {
                                Id = Guid.NewGuid(),
                                Title = item.Name,
                                Path = item.Path,
                                Parameter = item.Param
                            };
                            commandListSettings.Commands.Add(command);

                            toMenu.Children.Add(new CustomCommandMenuItem
                            {
                                CustomCommandId = command.Id
                            });

                            break;
                        }
                    case Zenmevel5MenuItemType.Submenu:
                        {
                            var item = child.ToObject<Zenmevel5SubmenuItem>();
                            var submenu = new SubmenuItem();
                            // Recursion builds nested menus depth first; the nested submenu takes
                            // the source name when it has none of its own.
                            ConvertSubmenu(item, submenu);
                            toMenu.Children.Add(submenu);

                            break;
                        }
                        // Ignore custom action and builtin actions
                }
            }
        }

        private uint ConvertHotkey(int hotkey)
        {
            // Keeps the low byte as the key code and the next byte as modifiers, dropping higher
            // bits; e.g. 0x20341 gives modifier 0x03 and key 0x41, so 0x341.
            var vk = hotkey & 0xff;
            var modifier = (hotkey >> 8) & 0xff;
            return (uint)((modifier << 8) | vk);
        }

        private void ImportActions(Zenmevel5Preferences preferences)
        {
            var actions = preferences.Actions?.Items;
            if (actions == null)
            {
                return;
            }

            foreach (var action in actions)
            {
                // Ignore builtin actions
                if (!string.IsNullOrEmpty(action["id"]?.ToString()))
                {
                    continue;
                }

                if (action["type"]?.ToString() != Zenmevel5ActionType.Custom)
                {
                    continue;
                }

                // Each match becomes a new CustomCommand in the action registry rather than the
                // command list; a hotkey of 0 is still 0 after ConvertHotkey.
                var item = action.ToObject<Zenmevel5CustomAction>();
                actionRegistry.Actions.Add(new CustomCommand
                {
                    Id = Guid.NewGuid(),
                    Keyword = item.Keyword,
                    Hotkey = ConvertHotkey(item.Hotkey),
                    Title = item.Title,
                    Path = item.Path,
                    Parameter = ConvertParameter(item.Parameter),
                    RunAsAdmin = item.RunAsAdmin,
                    Silent = item.Silent
                });
            }
        }

        private void ImportCustomCommands(Zenmevel5Preferences preferences)
        {
            var commands = preferences.Keywords?.CustomCommands;
            if (commands == null)
            {
                return;
            }

            foreach (var command in commands)
            {
                // Ignore builtin commands
                if (!string.IsNullOrEmpty(command.Id))
                {
                    continue;
                }

                // Each entry without an id is appended with a fresh GUID, with no check against
                // existing keywords.
                commandListSettings.Commands.Add(new CustomCommand
                {
                    Id = Guid.NewGuid(),
                    Title = command.Title,
                    Keyword = command.Keyword,
                    Path = command.Path,
                    Parameter = ConvertParameter(command.Parameter),
                    WorkingDirectory = command.WorkingDirectory,
                    RunAsAdmin = command.RunAsAdmin,
                    Silent = command.Silent
                });
            }
        }

        private void ImportWebsites(Zenmevel5Preferences preferences)
        {
            var websites = preferences.Keywords?.Websites;
            if (websites == null)
            {
                return;
            }

            foreach (var website in websites)
            {
                // Ignore builtin websites
                if (string.IsNullOrEmpty(website.Id))
                {
                    // Entries without an id become new sites and get their icon imported; entries
                    // with an id update the matching existing site in the else branch.
                    webSearchSettings.Websites.Add(new WebsiteItem
                    {
                        Keyword = website.Keyword,
                        Title = website.Title,
                        Url = website.Url,
                        Icon = ImportIcon(website.Icon)
                    });
                }
                else
                {
                    try
                    {
                        // A malformed id throws in Guid.Parse, and an id matching no site throws
                        // in First; the catch skips just that entry. Only non-empty fields
                        // overwrite the existing values.
                        var id = Guid.Parse(website.Id);
                        var builtInWebsite = webSearchSettings.Websites.First(w => w.Id == id);

                        if (!string.IsNullOrEmpty(website.Title))
                        {
                            builtInWebsite.Title = website.Title;
                        }

                        if (!string.IsNullOrEmpty(website.Url))
                        {
                            builtInWebsite.Url = website.Url;
                        }

                        if (!string.IsNullOrEmpty(website.Keyword))
                        {
                            builtInWebsite.Keyword = website.Keyword;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Debug($"Error while importing builtin command settings: {e}");
                    }
                }
            }
        }

        private ISavedImage ImportIcon(JObject iconDesc)
        {
            try
            {
                // Only favicon icons are imported; any other type or a missing description gives
                // no icon.
                if (iconDesc?["type"]?.ToString() != "favicon")
                {
                    return null;
                }

                var data = iconDesc["favicon"]?.ToString();
                if (string.IsNullOrEmpty(data))
                {
                    return null;
                }

                // Restores base64 padding the stored text may lack: a length of 6 (6 % 4 == 2)
                // gets "==" to make 8, and a length of 7 gets "=". A remainder of 1 is left as is,
                // so FromBase64String throws and the catch returns null.
                if (data.Length % 4 == 2)
                {
                    data += "==";
                }
                else if (data.Length % 4 == 3)
                {
                    data += "=";
                }

                var pngData = Convert.FromBase64String(data);
                // The bytes are written unchanged under a new GUID name with a .png extension. The
                // returned path is that file name behind WebSearchHelper.ImageFilePrefix, not the
                // full folder path.
                var fileName = Guid.NewGuid().ToString() + ".png";
                File.WriteAllBytes(Path.Combine(PathService.Get(PathType.UserImagesFolder), fileName), pngData);

                return new PathSavedImage
                {
                    Path = WebSearchHelper.ImageFilePrefix + fileName
                };
            }
            catch (Exception e)
            {
                // Any failure yields null, so the website is still added, just without an icon.
                logger.Debug($"Error while importing favicon from Zenmevel 5: {e}");
                return null;
            }
        }

        private string ConvertParameter(string param)
        {
            // Different format
            param = param?.Replace("{expanded_path}", "{expandedPath}");
            // Only this one placeholder is renamed; null stays null, and any other text passes
            // through unchanged.
            return param;
        }
    }
}
