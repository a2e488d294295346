/*
 * Binds one web search entry from JSON, reading the "guid" key into the string Id. The icon stays
 * an unparsed JObject whose fields must be read by key.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenmevel.Core.Settings.Zenmevel5
{
    [Serializable]
    public class Zenmevel5Website
    {
        [JsonProperty("guid")]
        public string Id { get; set; }
        [JsonProperty("keyword")]
        public string Keyword { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("url")]
        public string Url { get; set; }
        [JsonProperty("icon")]
        public JObject Icon { get; set; }
    }
}
