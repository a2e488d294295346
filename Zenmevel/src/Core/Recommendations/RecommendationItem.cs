/*
 * A file-system search result that also carries its recommendation source, date and rank, and that
 * offers hide and exclude-folder commands once it is attached to settings. Before Attach is called
 * the item is inert: it is not actionable, its hide hotkey is 0, it supplies no search providers
 * and its hide command does nothing. Each command records an exclusion in the settings and then
 * runs the change callback so the owner can refresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Zenmevel.Core.Actions;
using Zenmevel.Core.Search;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Recommendations {
	internal sealed class RecommendationItem : FileSystemSearchItem, ISearchProviderSource {
		private RecommendationSettings settings;

		private Action onChanged;

		private readonly string sourceLabel;

		private readonly RecommendationSourceKind sourceKind;

		private readonly string sourceDetail;

		private readonly DateTime modifiedDate;

		private readonly int rank;

		public string SourceLabel => sourceLabel;

		public RecommendationSourceKind SourceKind => sourceKind;

		public string SourceDetail => sourceDetail;

		public DateTime ModifiedDate => modifiedDate;

		public int Rank => rank;

		/// <summary>
		/// Requires both attached settings and a non-blank path.
		/// </summary>
		public bool IsActionable {
			get {
				if (settings != null) {
					return !string.IsNullOrWhiteSpace(Path);
				}
				return false;
			}
		}

		public uint HideHotkey => settings?.HideFileHotkey ?? 0;

		public RecommendationItem(string path, string label, RecommendationSourceKind kind, string detail, DateTime modified, int itemRank)
			: base(path, false, GetDisplayName(path), "") {
			sourceLabel = label;
			sourceKind = kind;
			sourceDetail = detail;
			modifiedDate = modified;
			rank = itemRank;
			// Copies the date into the base item, and tags analytics with a fixed entry, the
			// source label and the name of the kind.
			base.DateModified = modified;
			base.CustomAnalyticsInfo = new Dictionary<string, object> {
				{
					StringResources.GetString(6244),
					StringResources.GetString(6543)
				},
				{
					StringResources.GetString(6788),
					label
				},
				{
					StringResources.GetString(6868),
					kind.ToString()
				}
			};
		}

		public void Attach(RecommendationSettings recommendationSettings, Action changed) {
			settings = recommendationSettings;
			onChanged = changed;
		}

		public IEnumerable<ISearchProvider> GetDataSearchProviders() {
			if (settings != null) {
				// Yields a single command provider, and only after Attach has been called.
				yield return new CommandSearchProvider(this, settings);
			}
		}

		public Task HideFileAsync() {
			if (!IsActionable) {
				return Task.CompletedTask;
			}
			settings.Exclusions.AddFile(Path);
			onChanged?.Invoke();
			return Task.CompletedTask;
		}

		/// <summary>
		/// Needs only attached settings and a non-blank folder; unlike HideFileAsync, it does not
		/// check the item's own path. Both commands finish synchronously and return a completed
		/// task.
		/// </summary>
		public Task ExcludeFolderAsync(string folder) {
			if (settings == null || string.IsNullOrWhiteSpace(folder)) {
				return Task.CompletedTask;
			}
			settings.Exclusions.AddFolder(folder);
			onChanged?.Invoke();
			return Task.CompletedTask;
		}

		/// <summary>
		/// Falls back to the whole path when there is no file-name part, so "C:\Docs\" displays as
		/// itself while "C:\Docs\a.txt" displays as "a.txt".
		/// </summary>
		private static string GetDisplayName(string path) {
			if (string.IsNullOrWhiteSpace(path)) {
				return path;
			}
			string fileName = System.IO.Path.GetFileName(path);
			if (string.IsNullOrEmpty(fileName)) {
				return path;
			}
			return fileName;
		}
	}
}
