/*
 * Holds one advanced setting, a string that is serialized to JSON under a dotted property name.
 */
using System;
using Newtonsoft.Json;

namespace Zenmevel.Core.Settings
{
    [Serializable]
    public class AdvancedSettings
    {
        [JsonProperty("LaunchApp.ExtraFolders")]
        public string LaunchAppExtraFolders { get; set; }
    }
}
