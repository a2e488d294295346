/*
 * One imported custom index: a folder path and its refresh interval in minutes.
 */
using System;
using Newtonsoft.Json;

namespace Zenmevel.Core.Settings.Zenmevel5
{
    [Serializable]
    public class Zenmevel5CustomIndex
    {
        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("update_minutes")]
        public int UpdateMinutes { get; set; }
    }
}
