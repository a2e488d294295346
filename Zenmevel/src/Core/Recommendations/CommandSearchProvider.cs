/*
 * Supplies the commands offered for one recommendation: hiding the file always, and excluding its
 * parent folder when one can be derived from the path. Search filters these commands by the query
 * text and returns an already completed task. Each command delegates to the recommendation item's
 * own hide or exclude method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Actions;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Search;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;
using CommandSearchItem = Zenmevel.Core.Actions.CommandSearchItem;

namespace Zenmevel.Core.Recommendations
{
    internal sealed class CommandSearchProvider : ISearchProvider
    {
        private readonly RecommendationItem _result;
        private readonly RecommendationSettings? _settings;

        public static string HideCommandTitle => Loc.Get(LocKey.RecommendationHideFile, LocStringType.Default);
        public static string OpenFolderCommandTitle => Loc.Get(LocKey.RecommendationExcludeFolder, LocStringType.Default);

        public CommandSearchProvider(RecommendationItem result, RecommendationSettings? settings)
        {
            _result = result;
            _settings = settings;
        }

        public Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
        {
            // A null or blank query keeps every command.
            var results = GetItems()
                .Where(item => MatchesQuery(item.CommandViewModel.Title, query?.Query))
                .Cast<ISearchItem>()
                .ToList();

            return Task.FromResult(results);
        }

        private IEnumerable<CommandSearchItem> GetItems()
        {
            // The hide command takes its hotkey from settings, or 0 when settings are absent; the
            // folder command gets none.
            yield return new CommandSearchItem(
                new DelegateCommandViewModel(HideCommandTitle, PackIconKind.Cancel, DismissCandidateAsync))
            {
                PreferredHotkey = _settings?.HideFileHotkey ?? 0u,
                IsEnabled = true
            };

            // Because GetItems is an iterator, the folder is recomputed on each Search.
            string? parentFolder = GetFolderPath();
            if (!string.IsNullOrWhiteSpace(parentFolder))
            {
                yield return new CommandSearchItem(
                    new DelegateCommandViewModel(OpenFolderCommandTitle, PackIconKind.Cancel, () => DismissFolderAsync(parentFolder)))
                {
                    IsEnabled = true
                };
            }
        }

        private Task DismissCandidateAsync()
        {
            return _result.HideFileAsync();
        }

        private Task DismissFolderAsync(string folder)
        {
            return _result.ExcludeFolderAsync(folder);
        }

        private string? GetFolderPath()
        {
            if (string.IsNullOrWhiteSpace(_result.Path))
                return null;

            // GetDirectoryName returns null for a root such as C:\, so no folder command is
            // offered there; C:\docs\a.txt gives C:\docs.
            return Path.GetDirectoryName(_result.Path);
        }

        private static bool MatchesQuery(string title, string query)
        {
            // Matching is a case-insensitive substring test against the localized title, so
            // results depend on the display language.
            return string.IsNullOrWhiteSpace(query) ||
                   title.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
