using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenmevel.Core.Settings.Zenmevel5
{
    /// <summary>
    /// The "type" values of a v5 menu item; the import reads each child as a JObject and picks its
    /// class by this value.
    /// </summary>
    public static class Zenmevel5MenuItemType
    {
        public const string Folder = "folder";
        public const string Separator = "separator";
        public const string LaunchApp = "launch_app";
        public const string Submenu = "submenu";
    }

    [Serializable]
    public class Zenmevel5SubmenuItem
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("children")]
        public List<JObject> Children { get; set; }
    }

    [Serializable]
    public class Zenmevel5FolderMenuItem
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("path")]
        public string Path { get; set; }
    }

    [Serializable]
    public class Zenmevel5LaunchAppMenuItem
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("path")]
        public string Path { get; set; }
        [JsonProperty("param")]
        public string Param { get; set; }
    }
}
