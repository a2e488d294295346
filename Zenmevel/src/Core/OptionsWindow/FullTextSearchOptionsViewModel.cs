/*
 * Backs an options page for full-text search: it reports whether Gety is installed and running,
 * and holds two toggles that are copied from ZenmevelSettings when the page is built and written
 * back only in Apply. Commands open either the Gety executable or a landing URL through an
 * injected opener delegate, or restore handoff prompts through GetyHandoffGate. Until Apply runs,
 * toggle edits live only in this view model.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Settings;

namespace Zenmevel.Core.OptionsWindow;

using Zenmevel.Core.Gety;
using Zenmevel.Core.Globals;
using Zenmevel.Localization;
using Views;
using Views.Icons;

public class FullTextSearchOptionsViewModel : TopLevelOptionsPageViewModel
{
    private readonly GetyIntegrationService _gety;
    private readonly GetyHandoffGate _handoffGate;
    private readonly ZenmevelSettings _settings;
    private readonly ITrackingEventHub _tracking;
    private readonly Action<string> _openUrl;

    private bool _isInstalled;
    private bool _isRunning;
    private bool _handoffEnabled;
    private bool _inlineResultsEnabled;
    private readonly ICommand _learnMoreCommand;
    private readonly ICommand _openGetyCommand;
    private readonly ICommand _restorePromptsCommand;

    /// <summary>
    /// Uses Process.Start as the opener for both executable paths and URLs; the other overload lets
    /// the caller pass a different opener.
    /// </summary>
    internal FullTextSearchOptionsViewModel(GetyIntegrationService gety, GetyHandoffGate handoffGate, ZenmevelSettings settings, ITrackingEventHub tracking)
        : this(gety, handoffGate, settings, tracking, path => Process.Start(path))
    {
    }

    internal FullTextSearchOptionsViewModel(
        GetyIntegrationService gety,
        GetyHandoffGate handoffGate,
        ZenmevelSettings settings,
        ITrackingEventHub tracking,
        Action<string> openUrl)
        : base(Loc.Get(LocKey.OptionsWindowAdvancedFullTextSearch), new StrokeVectorIcon(VectorIcons.FullTextSearch, 24, 2))
    {
        _gety = gety;
        _handoffGate = handoffGate;
        _settings = settings;
        _tracking = tracking;
        _openUrl = openUrl;

        // Installation and running state are read once, here, so they do not update while the page
        // stays open.
        Refresh();

        // The property setters raise change notifications, and the values stay local to the page
        // until Apply copies them back.
        HandoffEnabled = settings.GetyHandoffEnabled;
        InlineResultsEnabled = settings.GetyInlineResultsEnabled;

        _learnMoreCommand = new RelayCommand(LearnMore);
        _openGetyCommand = new RelayCommand(OpenGety);
        _restorePromptsCommand = new RelayCommand(RestorePrompts);
    }

    public bool IsInstalled
    {
        get => _isInstalled;
        private set
        {
            // The notification is skipped when the value is unchanged, so redundant assignments
            // don't raise PropertyChanged.
            if (_isInstalled == value)
            {
                return;
            }

            _isInstalled = value;
            OnPropertyChanged(nameof(IsInstalled));
        }
    }

    public bool IsRunning
    {
        get => _isRunning;
        private set
        {
            if (_isRunning == value)
            {
                return;
            }

            _isRunning = value;
            OnPropertyChanged(nameof(IsRunning));
        }
    }

    public bool HandoffEnabled
    {
        get => _handoffEnabled;
        set
        {
            if (_handoffEnabled == value)
            {
                return;
            }

            _handoffEnabled = value;
            OnPropertyChanged(nameof(HandoffEnabled));
        }
    }

    public bool InlineResultsEnabled
    {
        get => _inlineResultsEnabled;
        set
        {
            if (_inlineResultsEnabled == value)
            {
                return;
            }

            _inlineResultsEnabled = value;
            OnPropertyChanged(nameof(InlineResultsEnabled));
        }
    }

    public ICommand LearnMoreCommand => _learnMoreCommand;

    public ICommand OpenGetyCommand => _openGetyCommand;

    public ICommand RestorePromptsCommand => _restorePromptsCommand;

    public override void Apply(bool closeOptionsWindow)
    {
        if (_settings.GetyHandoffEnabled && !HandoffEnabled)
        {
            _tracking.Track(new GetyHandoffDisabledTrackingEvent
            {
                Source = "file_search"
            });
        }

        _settings.GetyHandoffEnabled = HandoffEnabled;
        _settings.GetyInlineResultsEnabled = InlineResultsEnabled;
    }

    private void Refresh()
    {
        IsInstalled = _gety.GetInstallation().IsInstalled;
        IsRunning = _gety.IsRunning();
    }

    private void OpenGety()
    {
        // Installation is queried again at click time rather than trusting IsInstalled from
        // construction.
        var installation = _gety.GetInstallation();
        if (!installation.IsInstalled)
        {
            return;
        }

        // Any exception from the opener is swallowed, so a failed launch does nothing visible.
        // ExePath is taken as non-null whenever IsInstalled is true.
        try
        {
            _openUrl(installation.ExePath!);
        }
        catch
        {
        }
    }

    private void LearnMore()
    {
        _openUrl(ZenmevelUrls.GetGetyHandoffLandingUrl("backup", "options-fulltextsearch"));
    }

    private void RestorePrompts()
    {
        _handoffGate.RestorePrompts();
        // This only ticks the page toggle; the setting changes only if Apply runs afterward.
        HandoffEnabled = true;
    }
}
