/*
 * Maps a JSON preferences document onto nested objects with Newtonsoft.Json, and each JsonProperty
 * attribute gives the snake_case key read into its property. The top-level class groups the
 * document into sections, each either a class nested here or a type from the sibling files. Keys
 * missing from the JSON leave their properties at default values: null for objects and lists, zero
 * for integers.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenmevel.Core.Settings.Zenmevel5
{
    [Serializable]
    public class Zenmevel5Preferences
    {
        [JsonProperty("version")]
        public int Version { get; set; }

        [JsonProperty("general")]
        public GeneralSettings General { get; set; }

        /// <summary>
        /// Action entries stay as raw JObject values, so their fields are not bound to a typed
        /// class and must be read by key.
        /// </summary>
        [JsonProperty("actions")]
        public Zenmevel5ItemsList<JObject> Actions { get; set; }

        [JsonProperty("keywords")]
        public KeywordSettings Keywords { get; set; }

        [JsonProperty("search")]
        public Zenmevel5SearchSettings Search { get; set; }

        [JsonProperty("projects")]
        public Zenmevel5ItemsList<Zenmevel5Project> Projects { get; set; }

        [JsonProperty("pro_license")]
        public ProLicense License { get; set; }

        [JsonProperty("menu_lists")]
        public Zenmevel5ItemsList<MenuList> MenuLists { get; set; }

        [JsonProperty("hotkey")]
        public HotkeySettings Hotkeys { get; set; }

        [JsonProperty("launch_apps")]
        public LaunchAppSettings LaunchApps { get; set; }

        [Serializable]
        public class GeneralSettings
        {
            [JsonProperty("default_file_manager")]
            public DefaultFileManagerSettings DefaultFileManager { get; set; }
        }

        [Serializable]
        public class DefaultFileManagerSettings
        {
            [JsonProperty("path")]
            public string Path { get; set; }
            [JsonProperty("param")]
            public string Param { get; set; }
        }

        [Serializable]
        public class ProLicense
        {
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("email")]
            public string Email { get; set; }
            [JsonProperty("regcode")]
            public string RegCode { get; set; }
        }

        [Serializable]
        public class MenuList
        {
            [JsonProperty("id")]
            public int Id { get; set; }
            /// <summary>
            /// Each menu list pairs an integer id with a single root item of type
            /// Zenmevel5SubmenuItem.
            /// </summary>
            [JsonProperty("root_item")]
            public Zenmevel5SubmenuItem Root { get; set; }
        }

        [Serializable]
        public class KeywordSettings
        {
            /// <summary>
            /// Binds "custom_commands" to Zenmevel5CustomCommand entries, while "web_search" goes
            /// to Websites as Zenmevel5Website entries.
            /// </summary>
            [JsonProperty("custom_commands")]
            public List<Zenmevel5CustomCommand> CustomCommands { get; set; }
            [JsonProperty("web_search")]
            public List<Zenmevel5Website> Websites { get; set; }
        }

        [Serializable]
        public class HotkeySettings
        {
            /// <summary>
            /// Each hotkey is read as a plain integer, not as a key name or structured object.
            /// </summary>
            [JsonProperty("popup_menu")]
            public int PopupMenu { get; set; }
            /// <summary>
            /// "enter_actions" binds to a property named Actions, which is separate from the
            /// top-level Actions list of the preferences.
            /// </summary>
            [JsonProperty("enter_actions")]
            public int Actions { get; set; }
            [JsonProperty("next_item")]
            public int NextItem { get; set; }
            [JsonProperty("previous_item")]
            public int PreviousItem { get; set; }
        }

        [Serializable]
        public class LaunchAppSettings
        {
            /// <summary>
            /// User folders sit three levels deep, at launch_apps.search_folders.user, as an array
            /// of objects that each hold only a path, e.g.
            /// {"search_folders":{"user":[{"path":"..."}]}}.
            /// </summary>
            [JsonProperty("search_folders")]
            public SearchFolderSettings SearchFolders { get; set; }

            [Serializable]
            public class SearchFolderSettings
            {
                [JsonProperty("user")]
                public List<LaunchAppFolderEntry> UserFolders { get; set; }

                [Serializable]
                public class LaunchAppFolderEntry
                {
                    [JsonProperty("path")]
                    public string Path { get; set; }
                }
            }
        }
    }
}
