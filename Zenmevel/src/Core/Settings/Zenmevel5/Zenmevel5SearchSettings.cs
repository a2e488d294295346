/*
 * Binds the search section of the preferences: a list of custom index entries and a filter block
 * holding filter items and a defaults flag.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zenmevel.Core.Settings.Zenmevel5
{
    [Serializable]
    public class Zenmevel5SearchSettings
    {
        [JsonProperty("custom_index")]
        public List<Zenmevel5CustomIndex> CustomIndexes { get; set; }
        [JsonProperty("filters")]
        public SearchFilterSettings Filters { get; set; }

        [Serializable]
        public class SearchFilterSettings
        {
            [JsonProperty("items")]
            public List<Zenmevel5SearchFilter> Items { get; set; }
            /// <summary>
            /// The initializer makes UseDefaults true when "use_defaults" is missing, because
            /// Newtonsoft sets only properties whose keys appear in the JSON.
            /// </summary>
            [JsonProperty("use_defaults")]
            public bool UseDefaults { get; set; } = true;
        }
    }
}
