/*
 * Generic wrapper for imported JSON sections whose entries sit under an "items" array.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zenmevel.Core.Settings.Zenmevel5
{
    [Serializable]
    public class Zenmevel5ItemsList<T>
    {
        [JsonProperty("items")]
        public List<T> Items { get; set; }
    }
}
