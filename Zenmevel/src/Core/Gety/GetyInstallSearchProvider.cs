/*
 * Search provider that offers a single command to start the installed Gety app. Search adds the
 * command when the query is empty or occurs in the localized title. Running the command asks the
 * integration service for the installation and, if one exists, launches its executable. The launch
 * arguments carry the mode option and the bot query given at construction as the app option. A
 * missing install or a failed launch ends silently.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Actions;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Search;
using Zenmevel.Localization;
using CommandSearchItem = Zenmevel.Core.Actions.CommandSearchItem;

namespace Zenmevel.Core.Gety
{
    internal sealed class GetyInstallSearchProvider : ISearchProvider
    {
        private readonly string _botQuery;
        private readonly GetyIntegrationService _integration;
        private readonly Action<string, string> _launcher;

        public GetyInstallSearchProvider(string botQuery, GetyIntegrationService integration)
            : this(botQuery, integration, StartInMode)
        {
        }

        // Test seam: inject the launch action to avoid Process.Start in unit tests.
        internal GetyInstallSearchProvider(string botQuery, GetyIntegrationService integration, Action<string, string> launcher)
        {
            _botQuery = botQuery;
            _integration = integration;
            _launcher = launcher;
        }

        public Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
        {
            var items = new List<ISearchItem>();
            var title = Loc.Get(LocKey.getysearcher_start_in_mode_title);
            // The match is case-insensitive and untrimmed; a null SearchQuery counts as an empty
            // query, so the command is offered.
            if (ShouldOfferLaunchCommand(title, query?.Query))
            {
                // A new command item is created on every search, bound to Launch.
                items.Add(new CommandSearchItem(new DelegateCommandViewModel(title, Zenmevel.Views.Icons.PackIconKind.SearchFolder, Launch)));
            }

            return Task.FromResult(items);
        }

        private Task Launch()
        {
            var installation = _integration.GetInstallation();
            if (installation.IsInstalled)
            {
                try
                {
                    // The mode value is the quoted empty string, and the bot query is quoted as
                    // the app value. Any exception from the launcher is swallowed, so the command
                    // never fails visibly.
                    _launcher(installation.ExePath, "--mode " + GetyCliClient.QuoteArgument(string.Empty) + " --app " + GetyCliClient.QuoteArgument(_botQuery));
                }
                catch
                {
                    // The normal handoff flow will explain this when the user chooses Gety.
                }
            }

            return Task.CompletedTask;
        }

        private static void StartInMode(string fileName, string args)
        {
            // Process.Start may return null, hence the conditional Dispose; disposing only frees
            // the handle without waiting for the process. With CreateNoWindow set, no console
            // window is shown.
            Process.Start(new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = args,
                UseShellExecute = false,
                CreateNoWindow = true
            })?.Dispose();
        }

        private static bool ShouldOfferLaunchCommand(string title, string query)
        {
            return string.IsNullOrWhiteSpace(query) || title.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
