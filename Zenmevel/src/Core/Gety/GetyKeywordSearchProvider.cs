/*
 * Supplies search results from the external app for a keyword query after a short debounce. Search
 * wraps SearchCore so that cancellation and unexpected errors both yield an empty list. SearchCore
 * checks installation and then running state through GetyIntegrationService, and only when both
 * pass does it ask GetyCliClient for hits. It then turns the reply status into path items or a
 * single annotated prompt item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Globals;
using Zenmevel.Core.Search;
using Zenmevel.Localization;
using NLog;

namespace Zenmevel.Core.Gety
{
    public class GetyKeywordSearchProvider : ISearchProvider
    {
        private const int SearchLimit = 10;

        private static readonly ILogger _classLogger = NLog.LogManager.GetCurrentClassLogger();

        private readonly GetyIntegrationService _integrationService;

        private readonly GetyCliClient _client;

        private readonly ITrackingEventHub _trackingEventHub;

        private int _debounceMilliseconds = 300;

        /// <summary>
        /// The number of milliseconds to wait before doing any work; the internal setter lets it be
        /// changed, for example to 0 to skip the wait.
        /// </summary>
        internal int DebounceDelayMs
        {
            get => _debounceMilliseconds;
            set => _debounceMilliseconds = value;
        }

        internal GetyKeywordSearchProvider(
            GetyIntegrationService integrationService,
            GetyCliClient client,
            ITrackingEventHub trackingEventHub)
        {
            _integrationService = integrationService;
            _client = client;
            _trackingEventHub = trackingEventHub;
        }

        public async Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
        {
            try
            {
                // A null SearchQuery passes a null string, which SearchCore treats as blank.
                return await SearchCore(query?.Query, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // A cancelled token during the debounce or the client call ends up here, returning
                // no items instead of throwing.
                return new List<ISearchItem>();
            }
            catch (Exception e)
            {
                _classLogger.Debug(e, "Gety keyword search failed unexpectedly.");
                return new List<ISearchItem>();
            }
        }

        private async Task<List<ISearchItem>> SearchCore(string query, CancellationToken cancellationToken)
        {
            var items = new List<ISearchItem>();

            if (string.IsNullOrWhiteSpace(query))
            {
                return items;
            }

            // The cancellable delay runs before any installation or pipe check, so quickly
            // superseded queries cost no detection work.
            await Task.Delay(DebounceDelayMs, cancellationToken);

            // When the app is not installed, one unhighlighted annotated item with Subtitle
            // "not_installed" is returned, and the client is never called.
            if (!_integrationService.GetInstallation().IsInstalled)
            {
                items.Add(new GetyAnnotatedSearchItem
                {
                    Query = query,
                    Title = GetyUrls.SourceKeyword,
                    Subtitle = "not_installed",
                    IsHighlighted = false,
                    IconKey = Loc.Get(LocKey.Page_Settings_Plugins_FileApp_GetyTip_Prompt_Name_App)
                });
                return items;
            }

            // When the app is installed but not answering, a highlighted annotated item without a
            // subtitle is returned instead of searching.
            if (!_integrationService.IsRunning())
            {
                items.Add(new GetyAnnotatedSearchItem
                {
                    Query = query,
                    Title = GetyUrls.SourceKeyword,
                    IsHighlighted = true
                });
                return items;
            }

            GetyCliSearchResult result = await _client.SearchAsync(query, SearchLimit, cancellationToken);
            switch (result.Status)
            {
                case GetyCliStatus.Ok:
                    // The client is asked for SearchLimit results, but every hit it returns is
                    // kept here. When TotalCount exceeds the hit count, for example 42 total with
                    // 10 hits, an extra item carries the more-results text formatted with 42.
                    IReadOnlyList<GetyContentHit> hits = result.GetHits(int.MaxValue);
                    items.AddRange(hits.Select(hit => (ISearchItem)new GetyPathSearchItem(hit, query)));
                    if (result.TotalCount > hits.Count)
                    {
                        items.Add(new GetyAnnotatedSearchItem
                        {
                            Query = query,
                            Title = GetyUrls.SourceKeyword,
                            IsHighlighted = true,
                            IconKey = string.Format(Loc.Get(LocKey.Core_Gety_Handoff_Subtitle_MoreResults), result.TotalCount)
                        });
                    }

                    // The shown event is tracked only for an Ok reply, even one with zero hits.
                    _trackingEventHub.Track(new GetyHandoffShownTrackingEvent
                    {
                        Trigger = GetyUrls.SourceKeyword
                    });
                    break;

                case GetyCliStatus.QuotaExceeded:
                    items.Add(new GetyAnnotatedSearchItem
                    {
                        Query = query,
                        Title = "pro_local_search_quota",
                        IsHighlighted = true,
                        IconKey = Loc.Get(LocKey.Core_Gety_Quota_Subtitle)
                    });
                    break;

                // Any other status falls back to the same highlighted item used when the service
                // is not running.
                default:
                    items.Add(new GetyAnnotatedSearchItem
                    {
                        Query = query,
                        Title = GetyUrls.SourceKeyword,
                        IsHighlighted = true
                    });
                    break;
            }

            return items;
        }
    }
}
