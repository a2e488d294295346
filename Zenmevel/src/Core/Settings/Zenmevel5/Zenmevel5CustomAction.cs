using System;
using Newtonsoft.Json;

namespace Zenmevel.Core.Settings.Zenmevel5
{
    /// <summary>
    /// The "type" values of a v5 action; only custom ones are imported.
    /// </summary>
    public static class Zenmevel5ActionType
    {
        public const string Custom = "custom";
    }

    /// <summary>
    /// A user-defined v5 action; its field names follow Zenmevel5CustomCommand.
    /// </summary>
    [Serializable]
    public class Zenmevel5CustomAction
    {
        [JsonProperty("keyword")]
        public string Keyword { get; set; }

        [JsonProperty("hotkey")]
        public int Hotkey { get; set; }

        [JsonProperty("display_title")]
        public string Title { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("param")]
        public string Parameter { get; set; }

        [JsonProperty("run_as_admin")]
        public bool RunAsAdmin { get; set; }

        [JsonProperty("slient")]
        public bool Silent { get; set; }
    }
}
