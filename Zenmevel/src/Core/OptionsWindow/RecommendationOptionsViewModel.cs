using System;
using System.Collections.Generic;
using System.Linq;
using Zenmevel.Core.Recommendations;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>
    /// The "Recommendation" section (<see cref="RecommendationSettings"/>): the master switch, the
    /// recent-files switch and sources, and the excluded folders and file types.
    /// </summary>
    public class RecommendationOptionsViewModel : TopLevelOptionsPageViewModel
    {
        private readonly RecommendationSettings _settings;

        internal RecommendationOptionsViewModel(RecommendationSettings settings)
            : base(Loc.Get(LocKey.FileApp_Recommendations_Header), new PackIcon(PackIconKind.Clock))
        {
            _settings = settings;
            Enabled = settings.Enabled;
            RecentFilesEnabled = settings.RecentFiles.Enabled;
            Sources = settings.RecentFiles.SourceItems.Select(s => new SourceOption { Id = s.Id, Enabled = s.Enabled }).ToList();
            ExcludedFolders = string.Join(Environment.NewLine, settings.Exclusions.Folders);
            FileTypeFilter = string.Join(";", settings.RecentFiles.FileTypeFilter ?? new List<string>());
        }

        public bool Enabled { get; set; }

        public bool RecentFilesEnabled { get; set; }

        public IReadOnlyList<SourceOption> Sources { get; }

        /// <summary>One folder a line.</summary>
        public string ExcludedFolders { get; set; }

        /// <summary>Extensions separated by ';'.</summary>
        public string FileTypeFilter { get; set; }

        public override void Apply(bool closeOptionsWindow)
        {
            _settings.Enabled = Enabled;
            _settings.RecentFiles.Enabled = RecentFilesEnabled;
            foreach (var source in _settings.RecentFiles.SourceItems)
            {
                var option = Sources.FirstOrDefault(s => s.Id == source.Id);
                if (option != null) source.Enabled = option.Enabled;
            }
            _settings.Exclusions.Folders = Split(ExcludedFolders, '\r', '\n');
            _settings.RecentFiles.FileTypeFilter = Split(FileTypeFilter, ';');
        }

        private static List<string> Split(string text, params char[] separators) =>
            (text ?? "").Split(separators, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0).ToList();

        /// <summary>A recent-files source and whether it is on.</summary>
        public class SourceOption
        {
            public string Id { get; set; }

            public bool Enabled { get; set; }
        }
    }
}
