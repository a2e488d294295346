/*
 * Saved settings for one suggestion source; Id, Kind and Enabled are persisted as JSON.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Zenmevel.Core.Recommendations;

[Serializable]
sealed class RecommendationSourceSetting
{
    public string Id { get; set; }
    public RecommendationSourceKind Kind { get; set; }
    /// <summary>
    /// Computed from Kind and never saved.
    /// </summary>
    [JsonIgnore]
    public bool IsDirectorySource => Kind == RecommendationSourceKind.DirectoryRecent;

    /// <summary>
    /// The initializer keeps a source on when saved data omits Enabled.
    /// </summary>
    [DefaultValue(true)]
    public bool Enabled { get; set; } = true;
}
