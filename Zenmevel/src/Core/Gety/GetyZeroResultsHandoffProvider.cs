/*
 * Decides which Gety rows to show when a search finds nothing, and reports searches that settled
 * without results. OnSearchCompleted keeps only the latest completion pending. That completion
 * reaches the repeated-miss tracker only when the next completion or fallback request comes at
 * least 500 ms later, so quickly superseded queries are not counted. GetFallbackItemsAsync flushes
 * that observation and needs a trigger, either a repeated miss or a content-intent query. With a
 * trigger, it shows a promo when Gety is not installed, a single handoff row when inline results
 * are off or Gety is not running, and otherwise CLI content hits, a quota row or a handoff row.
 * The clock, saving and URL opening are injected through the second constructor.
 */
namespace Zenmevel.Core.Gety;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Search;
using Zenmevel.Core.Settings;
using Zenmevel.Core.ViewModels;
using Zenmevel.FileAppPlugin;
using Zenmevel.Localization;
using Zenmevel.Core.History;

// Supplies Gety fallback items for searches without results, and observes completed searches
// so that repeated misses can be detected.
public class GetyZeroResultsHandoffProvider : IZeroResultsFallbackProvider
{
    /// <summary>
    /// Caps both the CLI request and the number of hits rendered.
    /// </summary>
    private const int ContentSearchResultLimit = 5;
    private const int ObservationDelayMs = 500;

    private readonly GetyIntegrationService _getyService;
    private readonly GetyHandoffGate _handoffGate;
    private readonly GetyRepeatedMissTracker _repeatedMissTracker;
    private readonly GetyCliClient _cliClient;
    private readonly ZenmevelSettings _settings;
    private readonly Action _save;
    private readonly ITrackingEventHub _trackingEventHub;
    private readonly IOpenFolder _openFolder;
    private readonly IOpenFile _openFile;
    private readonly IDeadPathReporter _deadPathReporter;
    private readonly Action<string> _openUrl;
    private readonly Func<DateTime> _now;
    /// <summary>
    /// Holds at most one unflushed completion; each new completion or fallback request flushes and
    /// replaces it.
    /// </summary>
    private (string Query, bool HasResults, DateTime CompletedAt)? _pendingObservation;

    /// <summary>
    /// Production wiring: saving goes to the settings file manager, URLs open through
    /// Process.Start, and the clock is local DateTime.Now.
    /// </summary>
    internal GetyZeroResultsHandoffProvider(
        GetyIntegrationService getyService,
        GetyHandoffGate handoffGate,
        GetyRepeatedMissTracker repeatedMissTracker,
        GetyCliClient cliClient,
        ZenmevelSettings settings,
        SettingsFileManager settingsFileManager,
        ITrackingEventHub trackingEventHub,
        IOpenFolder openFolder,
        IOpenFile openFile,
        IDeadPathReporter deadPathReporter)
        : this(
            getyService,
            handoffGate,
            repeatedMissTracker,
            cliClient,
            settings,
            settingsFileManager.Save,
            trackingEventHub,
            openFolder,
            openFile,
            deadPathReporter,
            url => System.Diagnostics.Process.Start(url),
            () => DateTime.Now)
    {
    }

    internal GetyZeroResultsHandoffProvider(
        GetyIntegrationService getyService,
        GetyHandoffGate handoffGate,
        GetyRepeatedMissTracker repeatedMissTracker,
        GetyCliClient cliClient,
        ZenmevelSettings settings,
        Action save,
        ITrackingEventHub trackingEventHub,
        IOpenFolder openFolder,
        IOpenFile openFile,
        IDeadPathReporter deadPathReporter,
        Action<string> openUrl,
        Func<DateTime> now)
    {
        _getyService = getyService;
        _handoffGate = handoffGate;
        _repeatedMissTracker = repeatedMissTracker;
        _cliClient = cliClient;
        _settings = settings;
        _save = save;
        _trackingEventHub = trackingEventHub;
        _openFolder = openFolder;
        _openFile = openFile;
        _deadPathReporter = deadPathReporter;
        _openUrl = openUrl;
        _now = now;
    }

    /// <summary>
    /// The previous completion is judged against this one's time: if it finished at 10.0 s and this
    /// one at 10.3 s, it is dropped; at 10.6 s, it is recorded with its own timestamp.
    /// </summary>
    public void OnSearchCompleted(string query, bool hasResults)
    {
        DateTime completedAt = _now();
        // Flushing uses this completion's timestamp, so the previous entry must be judged before
        // it is overwritten on the next line.
        FlushPendingObservation(completedAt);
        _pendingObservation = (query, hasResults, completedAt);
    }

    private void FlushPendingObservation(DateTime observedAt)
    {
        if (!_pendingObservation.HasValue)
            return;

        (string Query, bool HasResults, DateTime CompletedAt) pending = _pendingObservation.Value;
        _pendingObservation = null;
        // A query superseded before the delay elapsed is not a settled miss.
        if (observedAt - pending.CompletedAt >= TimeSpan.FromMilliseconds(ObservationDelayMs))
            _repeatedMissTracker.RecordSettledSearch(pending.Query, pending.HasResults, pending.CompletedAt);
    }

    public async Task<IReadOnlyList<ISearchItemViewModel>> GetFallbackItemsAsync(string query, CancellationToken ct)
    {
        FlushPendingObservation(_now());

        // Only an explicit content-intent signal (content-search shortcut or repeated misses)
        // leads to a Gety fallback.
        string? shortcutTrigger = ClassifyTrigger(query);
        // A null return means no fallback rows at all.
        if (shortcutTrigger is null) return null;

        // Without an installation, the inline-results setting is not consulted; the promo may
        // still be null if the gate refuses it.
        if (!_getyService.GetInstallation().IsInstalled)
            return ShowPromo(query, shortcutTrigger, ct);

        if (!_settings.GetyInlineResultsEnabled || !_getyService.IsRunning())
            return ShowNone(query);

        GetyCliSearchResult result = await _cliClient.SearchAsync(query, ContentSearchResultLimit, ct);
        // Any status other than Ok or QuotaExceeded falls back to the plain handoff row.
        switch (result.Status)
        {
            case GetyCliStatus.Ok:
                return ShowCliResults(query, result, ct);
            case GetyCliStatus.QuotaExceeded:
                // The quota row is tracked with its own trigger and no variant, regardless of
                // which trigger led here.
                _trackingEventHub.Track(new GetyHandoffShownTrackingEvent { Trigger = GetyTrackingEvent.TriggerQuotaExceeded });
                return new ISearchItemViewModel[]
                {
                    MakeHandoffItem(query, GetyTrackingEvent.TriggerQuotaExceeded, promo: true,
                        capText: Loc.Get(LocKey.GetyQuotaExceeded)),
                };
            default:
                return ShowNone(query);
        }
    }

    private IReadOnlyList<ISearchItemViewModel>? ShowCliResults(string query, GetyCliSearchResult result, CancellationToken ct)
    {
        IReadOnlyList<GetyContentHit> hits = result.GetHits(ContentSearchResultLimit);
        // The empty-hits check runs before the cancellation check, so an empty answer still yields
        // the handoff row even when cancelled.
        if (hits.Count == 0) return ShowNone(query);

        // Search was cancelled while the CLI ran (a newer query won): its hits are not
        // this query's answer, so don't paint or track them.
        if (ct.IsCancellationRequested) return null;

        // The notice is built only after both early returns, so the first-use flag flips only when
        // hits are actually rendered.
        var items = new List<ISearchItemViewModel> { new GroupTitleSearchItemViewModel(new TitledSearchItem(ShowInlineNotice())) };
        foreach (GetyContentHit hit in hits)
        {
            var searchResult = new FileSystemSearchItem(hit.Path, false, GetyPathSearchItem.GetFileName(hit.Path), null);
            items.Add(new GetyContentSearchItemViewModel(searchResult, hit, query, _openFolder, _openFile, _deadPathReporter, _trackingEventHub, _openUrl));
        }
        // When there are more hits than shown, a row tells the total count.
        if (result.TotalCount > hits.Count)
            items.Add(MakeHandoffItem(query, GetyTrackingEvent.TriggerCapNotice, promo: true,
                capText: string.Format(Loc.Get(LocKey.GetyTotalMatchesCount), result.TotalCount)));
        // Tracked as content intent even when the trigger was a repeated miss.
        _trackingEventHub.Track(new GetyHandoffShownTrackingEvent { Trigger = GetyTrackingEvent.TriggerContentIntent });
        return items;
    }

    // The first inline render shows the full first-use notice once; later renders show the short line.
    // The flag is set before saving, so a failed save does not bring the full notice back.
    private string ShowInlineNotice()
    {
        if (_settings.GetyInlineNoticeShown)
            return Loc.Get(LocKey.GetyInlineNoticeShortLine);

        _settings.GetyInlineNoticeShown = true;
        try { _save(); } catch { /* best-effort persistence — the UI still shows the full notice */ }
        return Loc.Get(LocKey.GetyInlineNoticeLine);
    }

    /// <summary>
    /// Builds a single handoff row with the content-intent trigger and records no tracking event.
    /// </summary>
    private IReadOnlyList<ISearchItemViewModel> ShowNone(string query)
    {
        return new ISearchItemViewModel[]
        {
            MakeHandoffItem(query, GetyTrackingEvent.TriggerContentIntent, promo: true),
        };
    }

    /// <summary>
    /// The gate check, variant assignment, RecordShown and tracking run in that order, so a refused
    /// or cancelled promo neither counts toward the cap nor gets tracked.
    /// </summary>
    private IReadOnlyList<ISearchItemViewModel> ShowPromo(string query, string trigger, CancellationToken ct)
    {
        // The promo follows the shared display cap.
        if (ct.IsCancellationRequested || !_handoffGate.CanShowPromo())
            return null;
        string variant = _handoffGate.GetOrAssignVariant();
        _handoffGate.RecordShown();
        _trackingEventHub.Track(new GetyHandoffShownTrackingEvent { Trigger = trigger, Variant = variant });
        return new ISearchItemViewModel[]
        {
            MakeHandoffItem(query, trigger, promo: false, promoVariant: variant),
        };
    }

    /// <summary>
    /// Every handoff row shares the same service, gate, tracking hub and URL opener; the final
    /// constructor argument is always null here.
    /// </summary>
    private GetyHandoffSearchItemViewModel MakeHandoffItem(string query, string trigger, bool promo, string? promoVariant = null, string? capText = null)
    {
        return new GetyHandoffSearchItemViewModel(query, trigger, promoVariant, promo, _getyService, _handoffGate,
            _trackingEventHub, _openUrl, capText, null);
    }

    /// <summary>
    /// A repeated miss is checked first, so it wins over the content-intent test and fires even for
    /// queries the classifier would reject.
    /// </summary>
    private string? ClassifyTrigger(string query)
    {
        if (_repeatedMissTracker.IsRepeatedMiss(_now()))
            return GetyTrackingEvent.TriggerRepeatedMiss;

        if (!GetyContentIntentClassifier.IsContentIntent(query))
            return null;

        return GetyTrackingEvent.TriggerShortcut;
    }
}
