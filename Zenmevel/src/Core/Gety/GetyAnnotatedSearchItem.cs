/*
 * Carries the query, display text, icon key, tooltip and highlight state for one search result,
 * all settable after construction, on top of SearchItemBase.
 */
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;
using Zenmevel.Localization;

namespace Zenmevel.Core.Gety
{
    internal class GetyAnnotatedSearchItem : SearchItemBase
    {
        public string Query { get; set; }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public bool IsHighlighted { get; set; }

        public string IconKey { get; set; }

        public string Tooltip { get; set; }
    }
}
