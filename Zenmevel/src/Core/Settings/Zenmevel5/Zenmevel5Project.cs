/*
 * Binds one project entry from JSON, reading its name, keyword and path strings by the snake_case
 * keys given in the attributes.
 */
using System;
using Newtonsoft.Json;

namespace Zenmevel.Core.Settings.Zenmevel5
{
    [Serializable]
    public class Zenmevel5Project
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("keyword")]
        public string Keyword { get; set; }
        [JsonProperty("path")]
        public string Path { get; set; }
    }
}
