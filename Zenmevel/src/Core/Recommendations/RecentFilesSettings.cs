/*
 * Holds the persisted recommendation options: a master switch, the list of suggestion sources with
 * built-in defaults, and an extension filter. Sources are looked up by Id, compared ignoring case,
 * and IsSourceEnabled builds on GetSourcesByIds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Zenmevel.Core.Settings;

namespace Zenmevel.Core.Recommendations
{
    internal sealed class RecentFilesSettings
    {
        [JsonProperty("Enabled")]
        [DefaultValue(true)]
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Defaults come from the factory and are keyed by Id. Five entries share the
        /// DirectoryRecent kind and differ only by Id, so Id, not Kind, identifies a source.
        /// </summary>
        [JsonProperty("Sources", NullValueHandling = NullValueHandling.Ignore)]
        public DefaultItemsList<RecommendationSourceSetting, string> Sources = new(
            static () => new List<RecommendationSourceSetting>
            {
                new RecommendationSourceSetting { Id = StringResources.GetString(8059), Kind = RecommendationSourceKind.WindowsRecent },
                new RecommendationSourceSetting { Id = StringResources.GetString(10028), Kind = RecommendationSourceKind.ZenmevelHistory },
                new RecommendationSourceSetting { Id = StringResources.GetString(10007), Kind = RecommendationSourceKind.DialogHistory },
                new RecommendationSourceSetting { Id = StringResources.GetString(10101), Kind = RecommendationSourceKind.DirectoryRecent },
                new RecommendationSourceSetting { Id = StringResources.GetString(10083), Kind = RecommendationSourceKind.DirectoryRecent },
                new RecommendationSourceSetting { Id = StringResources.GetString(10075), Kind = RecommendationSourceKind.DirectoryRecent },
                new RecommendationSourceSetting { Id = StringResources.GetString(10070), Kind = RecommendationSourceKind.DirectoryRecent },
                new RecommendationSourceSetting { Id = StringResources.GetString(10050), Kind = RecommendationSourceKind.DirectoryRecent }
            },
            static source => source.Id,
            null,
            false);

        [JsonProperty("FileTypeFilter", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> FileTypeFilter { get; set; } = new();

        /// <summary>
        /// Not serialized, because it is a view over Sources, which is already written.
        /// </summary>
        [JsonIgnore]
        public List<RecommendationSourceSetting> SourceItems => Sources.Items;

        public IReadOnlyList<RecommendationSourceSetting> GetSourcesByIds(IEnumerable<string> includedKinds)
        {
            // A null filter means no restriction and returns every source.
            if (includedKinds == null)
                return SourceItems.ToList();

            // Blank values are dropped and duplicates merge ignoring case, so ["a", " ", "A"]
            // becomes {a}; an empty filter returns no sources.
            var kinds = new HashSet<string>(includedKinds.Where(static value => !string.IsNullOrWhiteSpace(value)), StringComparer.OrdinalIgnoreCase);
            return SourceItems.Where(source => kinds.Contains(source.Id)).ToList();
        }

        public bool IsSourceEnabled(string sourceId, IEnumerable<string> includedKinds)
        {
            if (string.IsNullOrWhiteSpace(sourceId))
                return false;

            // A source counts only if it passes the filter and its own Enabled flag is set.
            return GetSourcesByIds(includedKinds).Any(source =>
                source.Enabled && string.Equals(source.Id, sourceId, StringComparison.OrdinalIgnoreCase));
        }

        public IReadOnlyCollection<string> GetFileTypeFilters()
        {
            // A null list acts as empty; entries are normalized, those that normalize to null are
            // dropped, and duplicates are removed ignoring case.
            return new HashSet<string>(
                (FileTypeFilter ?? new List<string>())
                .Select(PathHelper.NormalizeExtension)
                .Where(static ext => ext != null),
                StringComparer.OrdinalIgnoreCase);
        }
    }
}
