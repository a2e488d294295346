/*
 * Shape of one entry in the imported preferences' custom command list, mapping its snake_case JSON
 * keys onto properties for Json.NET.
 */
using System;
using Newtonsoft.Json;

namespace Zenmevel.Core.Settings.Zenmevel5
{
    [Serializable]
    public class Zenmevel5CustomCommand
    {
        /// <summary>
        /// Zenmevel5Settings.ImportCustomCommands skips any entry whose guid is non-empty; only
        /// entries without one are copied.
        /// </summary>
        [JsonProperty("guid")]
        public string Id { get; set; }

        [JsonProperty("display_title")]
        public string Title { get; set; }

        [JsonProperty("keyword")]
        public string Keyword { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("param")]
        public string Parameter { get; set; }

        [JsonProperty("working_dir")]
        public string WorkingDirectory { get; set; }

        [JsonProperty("run_as_admin")]
        public bool RunAsAdmin { get; set; }

        [JsonProperty("slient")]
        public bool Silent { get; set; }
    }
}
