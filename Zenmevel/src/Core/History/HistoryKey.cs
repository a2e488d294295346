/*
 * Serializable key for a history item whose JSON names are fixed by attributes, so UsedKeyword and
 * UsedParameters are written as Keyword and Parameters.
 */
using System;
using Newtonsoft.Json;

namespace Zenmevel.Core.History
{
    [Serializable]
    public class HistoryKey
    {
        [JsonProperty("Type")]
        public string Type { get; set; }

        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Keyword")]
        public string UsedKeyword { get; set; }

        [JsonProperty("Parameters")]
        public string UsedParameters { get; set; }

        /// <summary>
        /// Compares only Type and Id and ignores keyword and parameters; other must not be null.
        /// </summary>
        public bool IsSameItem(HistoryKey other)
        {
            return other.Type == Type && other.Id == Id;
        }
    }
}
