/*
 * Represents one search-list entry that hands the typed query off, either to an installed external
 * app through a deep link or to a browser landing page. The constructor fixes the query, trigger,
 * variant and button mode, and Title and ActionText take their localized text from those values
 * unless overrides were passed. Execute calls OpenDestination, which launches through the injected
 * startProcess delegate, and then tracks a click event naming the route used. Outside app-button
 * mode the entry carries two nested inline actions that reach back into the owner's gate and
 * tracking hub, and each asks the host to remove the entry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Globals;
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Gety
{
    public class GetyHandoffSearchItemViewModel : SearchItemViewModelBase
    {
        private readonly string _query;
        private readonly string _trigger;
        private readonly string _variant;
        private readonly bool _appButton;
        private readonly string _titleOverride;
        private readonly string _buttonTextOverride;
        private readonly GetyIntegrationService _integrationService;
        private readonly GetyHandoffGate _gate;
        private readonly ITrackingEventHub _trackingEventHub;
        /// <summary>
        /// Launches a URL string and is the only way this class opens anything; an exception from
        /// it is caught only on the deep-link path.
        /// </summary>
        private readonly Action<string> _startProcess;

        private readonly IReadOnlyList<ISearchItemInlineAction>? _inlineActions;

        internal GetyHandoffSearchItemViewModel(
            string query, string trigger, string variant, bool appButton,
            GetyIntegrationService integrationService,
            GetyHandoffGate gate,
            ITrackingEventHub trackingEventHub,
            Action<string> startProcess,
            string? titleOverride = null,
            string? buttonTextOverride = null)
            : base(new GetyAnnotatedSearchItem(), false)
        {
            _query = query;
            _trigger = trigger;
            _variant = variant;
            _appButton = appButton;
            _integrationService = integrationService;
            _gate = gate;
            _trackingEventHub = trackingEventHub;
            _startProcess = startProcess;
            _titleOverride = titleOverride;
            _buttonTextOverride = buttonTextOverride;

            // App-button entries get EmptyInlineActions, so their row offers no dismiss or
            // disable; other entries get dismiss then disable, in that order.
            _inlineActions = appButton
                ? EmptyInlineActions
                : new ISearchItemInlineAction[] {new DismissAction(this), new DisableAction(this)};
        }

        /// <summary>
        /// An override wins. Otherwise app-button mode formats the query into the app text, and the
        /// other mode picks a prompt key; for example, trigger "zero_results" with variant
        /// "browser" gives the zero-results browser prompt.
        /// </summary>
        public override string Title => _titleOverride ?? (_appButton
            ? string.Format(Loc.Get(LocKey.Page_Settings_Plugins_FileApp_GetyTip_Handoff_Name_App), _query)
            : Loc.Get(GetPromptLocKey()));

        /// <summary>
        /// Uses the same precedence as Title, so a non-app-button entry whose _variant is "app"
        /// still gets the app-flavoured prompt action from GetBrowserActionLocKey.
        /// </summary>
        public string ActionText => _buttonTextOverride ?? Loc.Get(_appButton
            ? LocKey.Page_Settings_Plugins_FileApp_GetyTip_Action_App
            : GetBrowserActionLocKey());

        public override IReadOnlyList<ISearchItemInlineAction> InlineActions => _inlineActions!;

        public string Trigger => _trigger;

        public string Variant => _variant;

        public override Task Execute()
        {
            // The destination is opened before the click is tracked, so the event records the
            // route that actually ran ("app_deeplink" or "browser"); if the browser launch throws,
            // no event is tracked and the exception reaches the caller.
            string destination = OpenDestination();
            _trackingEventHub.Track(new GetyHandoffClickedTrackingEvent
            {
                Trigger = _trigger,
                Variant = _variant,
                Destination = destination
            });
            return Task.CompletedTask;
        }

        private string OpenDestination()
        {
            // The deep link is tried only for app-button entries, and only when the service's
            // installation check, cached for five seconds, reports an executable path.
            if (_appButton
                && _integrationService.GetInstallation().IsInstalled)
            {
                try
                {
                    _startProcess(GetyUrls.BuildSearchDeepLink(_query, GetAppButtonSource()));
                    return "app_deeplink";
                }
                catch
                {
                    // Fall through to the browser if the deep link cannot be dispatched.
                }
            }

            // This is reached by non-app-button entries, when the app is not detected, or after a
            // failed deep-link launch; the landing URL is built from trigger and variant, not from
            // the query.
            _startProcess(ZenmevelUrls.GetGetyHandoffLandingUrl(_trigger, _variant));
            return "browser";
        }

        /// <summary>
        /// Maps the trigger to a deep-link source tag, checked in order: a trigger starting with
        /// "folder_action" gives SourceAction, one starting with the SourceKeyword text gives
        /// SourceKeyword, and anything else, including null, gives SourceInline.
        /// </summary>
        private string GetAppButtonSource()
        {
            if (_trigger is not null && _trigger.StartsWith("folder_action"))
            {
                return GetyUrls.SourceAction;
            }

            if (_trigger is not null && _trigger.StartsWith(GetyUrls.SourceKeyword))
            {
                return GetyUrls.SourceKeyword;
            }

            return GetyUrls.SourceInline;
        }

        /// <summary>
        /// Trigger "zero_results" selects the zero-results wording, and any other trigger,
        /// including null, uses the general prompt; within each, only an exact, case-sensitive
        /// variant "app" gives the app text.
        /// </summary>
        private LocKey GetPromptLocKey()
        {
            if (_trigger == "zero_results")
            {
                return _variant == "app"
                    ? LocKey.Page_Settings_Plugins_FileApp_GetyTip_Prompt_ZeroResults_Name_App
                    : LocKey.Page_Settings_Plugins_FileApp_GetyTip_Prompt_ZeroResults_Name_Browser;
            }

            return _variant == "app"
                ? LocKey.Page_Settings_Plugins_FileApp_GetyTip_Prompt_Name_App
                : LocKey.Page_Settings_Plugins_FileApp_GetyTip_Prompt_Name_Browser;
        }

        /// <summary>
        /// Mirrors GetPromptLocKey with the action keys, so the prompt title and its button come
        /// from the same trigger and variant family.
        /// </summary>
        private LocKey GetBrowserActionLocKey()
        {
            if (_trigger == "zero_results")
            {
                return _variant == "app"
                    ? LocKey.Page_Settings_Plugins_FileApp_GetyTip_Prompt_ZeroResults_Action_App
                    : LocKey.Page_Settings_Plugins_FileApp_GetyTip_Prompt_ZeroResults_Action_Browser;
            }

            return _variant == "app"
                ? LocKey.Page_Settings_Plugins_FileApp_GetyTip_Prompt_Action_App
                : LocKey.Page_Settings_Plugins_FileApp_GetyTip_Prompt_Action_Browser;
        }

        private sealed class DismissAction : ISearchItemInlineAction
        {
            private static readonly IIcon _icon = new StrokeVectorIcon("M18 6 6 18M6 6l12 12", 24, 2);

            private readonly GetyHandoffSearchItemViewModel _owner;

            public DismissAction(GetyHandoffSearchItemViewModel owner)
            {
                _owner = owner;
            }

            public string Tooltip => Loc.Get(LocKey.Page_Settings_Plugins_FileApp_GetyTip_Dismiss_Tooltip);

            public IIcon Icon => _icon;

            public uint Hotkey => 0;

            /// <summary>
            /// DismissCount is read after RecordDismissed, so the tracked count is the gate's value
            /// once this dismissal is recorded; returning RemoveSearchItem tells the host to drop
            /// the row.
            /// </summary>
            public Task<SearchItemInlineActionResult> Execute()
            {
                _owner._gate.RecordDismissed();
                _owner._trackingEventHub.Track(new GetyHandoffDismissedTrackingEvent
                {
                    Trigger = _owner._trigger,
                    Variant = _owner._variant,
                    DismissCount = _owner._gate.DismissCount
                });

                return Task.FromResult(SearchItemInlineActionResult.RemoveSearchItem);
            }
        }

        private sealed class DisableAction : ISearchItemInlineAction
        {
            private static readonly IIcon _icon = new StrokeVectorIcon("M8 21h8a2 2 0 0 0 2-2v-6a2 2 0 0 0-2-2H8a2 2 0 0 0-2 2v6a2 2 0 0 0 2 2Zm2-11V7a4 4 0 0 1 8 0v3", 24, 2);

            private readonly GetyHandoffSearchItemViewModel _owner;

            public DisableAction(GetyHandoffSearchItemViewModel owner)
            {
                _owner = owner;
            }

            public string Tooltip => Loc.Get(LocKey.Page_Settings_Plugins_FileApp_GetyTip_Disable_Tooltip);

            public IIcon Icon => _icon;

            public uint Hotkey => 0;

            /// <summary>
            /// Disables the gate and tracks the source "search_prompt"; unlike dismissal, no
            /// trigger or variant is sent, and the row is removed the same way.
            /// </summary>
            public Task<SearchItemInlineActionResult> Execute()
            {
                _owner._gate.Disable();
                _owner._trackingEventHub.Track(new GetyHandoffDisabledTrackingEvent
                {
                    Source = "search_prompt"
                });

                return Task.FromResult(SearchItemInlineActionResult.RemoveSearchItem);
            }
        }
    }
}
