/*
 * Holds the JSON-serialized options for recommendations: a master switch, a hotkey, path
 * exclusions and recent-file settings. Each setter ignores an unchanged value and otherwise raises
 * change notifications through the base section. ShouldRecommend and IsExcluded let callers query
 * the combined state.
 */
using System.ComponentModel;
using Zenmevel.Common;
using Zenmevel.Core.Search;
using Zenmevel.Core.Settings;
using Zenmevel.Views.Icons;
using Newtonsoft.Json;

namespace Zenmevel.Core.Recommendations {
	internal sealed class RecommendationSettings : SettingSection<RecommendationSettings> {
		private bool enabled = true;

		/// <summary>
		/// Defaults to Ctrl+H, packed into one uint by HotkeyUtils.MakeHotkey.
		/// </summary>
		private uint hideFileHotkey = HotkeyUtils.MakeHotkey(System.Windows.Input.Key.H, System.Windows.Input.ModifierKeys.Control);

		private PathFilter exclusions = new PathFilter();

		private RecentFilesSettings recentFiles = new RecentFilesSettings();

		[JsonProperty("Enabled")]
		[DefaultValue(true)]
		public bool Enabled {
			get {
				return enabled;
			}
			set {
				if (enabled == value)
					return;

				enabled = value;
				// IsActive is derived from Enabled, so its listeners are notified before those of
				// Enabled itself.
				RaisePropertyChanged(IndexerPropertyName.IsActive);
				RaisePropertyChanged(IndexerPropertyName.Enabled);
			}
		}

		[JsonProperty("HideFileHotkey")]
		public uint HideFileHotkey {
			get {
				return hideFileHotkey;
			}
			set {
				if (hideFileHotkey == value)
					return;

				hideFileHotkey = value;
				RaisePropertyChanged(IndexerPropertyName.HideFileHotkey);
			}
		}

		/// <summary>
		/// NullValueHandling.Ignore skips a JSON null, so the preinitialized instance stays instead
		/// of becoming null.
		/// </summary>
		[JsonProperty("Exclusions", NullValueHandling = NullValueHandling.Ignore)]
		public PathFilter Exclusions {
			get {
				return exclusions;
			}
			set {
				if (object.Equals(exclusions, value))
					return;

				exclusions = value;
				RaisePropertyChanged(IndexerPropertyName.Exclusions);
			}
		}

		[JsonProperty("RecentFiles", NullValueHandling = NullValueHandling.Ignore)]
		public RecentFilesSettings RecentFiles {
			get {
				return recentFiles;
			}
			set {
				if (object.Equals(recentFiles, value))
					return;

				recentFiles = value;
				RaisePropertyChanged(IndexerPropertyName.IsActive);
				RaisePropertyChanged(IndexerPropertyName.RecentFiles);
			}
		}

		[JsonIgnore]
		public bool IsActive => Enabled && RecentFiles.Enabled;

		public RecommendationSettings()
			: base(StringResources.GetString(6848)) {
		}

		public bool ShouldRecommend(string sourceId, System.Collections.Generic.IEnumerable<string> includedKinds) {
			// Both switches must be on. For example, Enabled true with RecentFiles.Enabled false
			// returns false without consulting the source.
			if (!IsActive) {
				return false;
			}
			return RecentFiles.IsSourceEnabled(sourceId, includedKinds);
		}

		public bool IsExcluded(string path) {
			return Exclusions.IsExcluded(path);
		}
	}
}
