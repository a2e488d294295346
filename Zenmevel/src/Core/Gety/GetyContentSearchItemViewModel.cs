/*
 * Turns a Gety content hit into a Zenmevel file result. GetyPathSearchItem wraps the hit's path as
 * a FileSystemSearchItem named after the last path segment. GetyContentSearchItemViewModel keeps
 * the hit and query from construction and exposes the semantic-match flag, a Gety file preview and
 * one inline action. That action builds a search deep link from the stored query, passes it to the
 * injected opener, and then tracks a handoff click.
 */
using System;
using System.Collections.Generic;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.History;
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;
using Zenmevel.FileAppPlugin;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Gety
{
    internal sealed class GetyPathSearchItem : FileSystemSearchItem
    {
        private readonly GetyContentHit _hit;
        private readonly string _query;

        public GetyPathSearchItem(GetyContentHit hit, string query)
            : base(hit.Path, false, GetFileName(hit.Path), null)
        {
            _hit = hit;
            _query = query;
        }

        public GetyContentHit Hit => _hit;

        public string Query => _query;

        /// <summary>
        /// Either separator counts, so "C:\docs/a.txt" gives "a.txt"; a path without a separator
        /// comes back whole, and one ending in a separator gives an empty name.
        /// </summary>
        internal static string GetFileName(string path)
        {
            var i = path.LastIndexOfAny(new[] { '\\', '/' });
            return i < 0 ? path : path.Substring(i + 1);
        }
    }

    // ViewModel for Gety content search items in the Zenmevel UI.
    public class GetyContentSearchItemViewModel : PathSearchItemViewModel
    {
        private readonly GetyContentHit _hit;
        private readonly string _query;
        private readonly ITrackingEventHub _tracking;
        private readonly Action<string> _openDeepLink;
        private readonly IReadOnlyList<ISearchItemInlineAction> _inlineActions;

        /// <summary>
        /// The search item and the hit come in separately and are not checked against each other;
        /// the preview reads SearchItem.Path rather than the hit's path.
        /// </summary>
        internal GetyContentSearchItemViewModel(FileSystemSearchItem searchItem, GetyContentHit hit, string query,
            IOpenFolder openFolder, IOpenFile openFile, IDeadPathReporter deadPathReporter,
            ITrackingEventHub tracking, Action<string> openDeepLink)
            : base(searchItem, openFolder, openFile, deadPathReporter)
        {
            _hit = hit;
            _query = query;
            _tracking = tracking;
            _openDeepLink = openDeepLink;
            // Built once per item; the single action keeps a back reference so it can reach this
            // item's query, opener and tracking hub.
            _inlineActions = new ISearchItemInlineAction[] { new OpenInBrowserAction(this) };
        }

        public bool IsSemanticOnlyMatch => _hit.IsSemanticOnlyMatch;

        public string SemanticTagText => Loc.Get(LocKey.getysearcher_semantic_match_tag);

        public GetyContentHit Hit => _hit;

        public override IReadOnlyList<ISearchItemInlineAction> InlineActions => _inlineActions;

        /// <summary>
        /// A new preview view model is created on every call, pairing the result path with the full
        /// hit.
        /// </summary>
        public override object GetPreviewViewModel()
        {
            return new GetyFilePreviewViewModel(SearchItem.Path, _hit);
        }

        private sealed class OpenInBrowserAction : ISearchItemInlineAction
        {
            private readonly GetyContentSearchItemViewModel _owner;

            private static readonly IIcon ActionIcon = new StrokeVectorIcon("M4 17v-2a4 4 0 0 1 4-4h2m-6 6h2l7 4V2L10 7H6a3 3 0 0 0-3 3v4h1Zm14-5l-4 4m4 0-4-4", 24, 2);

            public OpenInBrowserAction(GetyContentSearchItemViewModel owner)
            {
                _owner = owner;
            }

            public string Tooltip => Loc.Get(LocKey.getysearcher_open_in_getysearcher);

            public IIcon Icon => ActionIcon;

            public uint Hotkey => 0;

            /// <summary>
            /// Runs synchronously and always returns an already completed task with None. Tracking
            /// comes after the open call, so if opening the link throws, no click is recorded;
            /// exceptions from either call are swallowed.
            /// </summary>
            public System.Threading.Tasks.Task<SearchItemInlineActionResult> Execute()
            {
                try
                {
                    _owner._openDeepLink(GetyUrls.BuildSearchDeepLink(_owner._query, "zenmevel"));
                    _owner._tracking.Track(new GetyHandoffClickedTrackingEvent
                    {
                        Trigger = "result_action",
                        Destination = "desktop"
                    });
                }
                catch
                {
                    // The Zenmevel result remains usable even if Gety is unavailable.
                }

                return System.Threading.Tasks.Task.FromResult(SearchItemInlineActionResult.None);
            }
        }
    }
}
