/*
 * Binds one search filter from JSON: a name and keyword, two flags for whether folders and files
 * match, and the extensions and target folder as strings.
 */
using System;
using Newtonsoft.Json;

namespace Zenmevel.Core.Settings.Zenmevel5
{
    [Serializable]
    public class Zenmevel5SearchFilter
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("keyword")]
        public string Keyword { get; set; }
        [JsonProperty("search_for_folders")]
        public bool SearchForFolders { get; set; }
        [JsonProperty("search_for_files")]
        public bool SearchForFiles { get; set; }
        /// <summary>
        /// "file_extensions" is read as one string, not a list.
        /// </summary>
        [JsonProperty("file_extensions")]
        public string Extensions { get; set; }
        [JsonProperty("search_in")]
        public string SearchInFolder { get; set; }
    }
}
