/*
 * Builds display text for a content snippet, with a bit mask marking its highlighted characters,
 * and builds search deep-link URLs from a query and a source tag.
 */
using System.Collections;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.History;
using Zenmevel.Core.Utils;
using Zenmevel.Core.ViewModels;
using Zenmevel.FileAppPlugin;
using Zenmevel.Localization;

namespace Zenmevel.Core.Gety
{
    internal static class SnippetTextBuilder
    {
        internal static (string Text, BitArray? Highlights) BuildSnippetText(GetySnippet? snippet)
        {
            if (snippet?.Text is null)
            {
                return (string.Empty, null);
            }

            var pagePrefix = snippet.PageNum.HasValue
                ? string.Format(Loc.Get(LocKey.Core_Gety_Place_Location_Page), snippet.PageNum.Value) + " "
                : string.Empty;

            // Line breaks and tabs become single spaces, which keeps the length unchanged so
            // highlight offsets still line up with the text.
            var snippetText = snippet.Text
                .Replace('\r', ' ')
                .Replace('\n', ' ')
                .Replace('\t', ' ');

            var text = pagePrefix + snippetText;
            var highlights = new BitArray(text.Length);

            foreach (var range in snippet.Highlights)
            {
                // Offsets shift by the page prefix and stop at the end of the text; for example, a
                // 7-character prefix turns range 3 to 6 into bits 10 to 12.
                for (var i = range.Start; i < range.End && pagePrefix.Length + i < text.Length; i++)
                {
                    highlights[pagePrefix.Length + i] = true;
                }
            }

            return (text, highlights);
        }
    }

    public static class GetyUrls
    {
        public const string SearchDeepLinkBase = "gety://client/search";

        public const string SourceZeroResults = "zenmevel_zero_results";

        public const string SourceFooter = "zenmevel_footer";

        public const string SourceMenu = "zenmevel_menu";

        public const string SourceInline = "zenmevel_inline";

        public const string SourceAction = "zenmevel_action";

        public const string SourceKeyword = "zenmevel_keyword";

        public static string BuildSearchDeepLink(string query, string source)
        {
            // The query is escaped, and null becomes an empty q. The source is appended unescaped
            // and left out when null or empty, so query a b with SourceInline gives
            // q=a%20b&source= followed by that constant.
            var url = SearchDeepLinkBase + "?q=" + System.Uri.EscapeDataString(query ?? string.Empty);
            if (!string.IsNullOrEmpty(source))
            {
                url += "&source=" + source;
            }

            return url;
        }
    }
}
