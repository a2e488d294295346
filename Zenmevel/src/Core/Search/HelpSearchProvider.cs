/*
 * Turns a query that looks like a web address into one result that opens it in the default
 * browser. Search asks GetUrlFromQuery for an address and, when one comes back, adds a single
 * WebSearchItem; otherwise the list stays empty. The work is synchronous, so the list is wrapped
 * in a completed task.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Localization;

namespace Zenmevel.Core.Search
{
    class HelpSearchProvider : ISearchProvider
    {
        /// <summary>
        /// Compiled once and shared by all instances; IsMatch is unanchored, so a match anywhere in
        /// the query is enough.
        /// </summary>
        private static readonly Regex _regex = new Regex(
    @"(?:https?\:\/\/|www\.)" + // protocol/subdomain doesn't matter
    @"(?:[a-z0-9\-\u0080-\u00ff]{2,}\.)+" +
    @"(?:[a-z]{2,}|[\-\u0080-\u00ff]{3,}|xn\-\-[a-z0-9]{2,})" +
    @"(\:[0-9]{2,5})?" + // Port number optional
    @"(\/(?:" +
    "(?:[a-z0-9\\" +
    "-_\\\\\\[\\]\\(\\)?\\:\\.!,\\'\\*\\$&%#{}@+=\\/\\~\x0080-\x00ff])|" + // Allowed characters
    @"(?:%[a-f0-9]{2})" + // URL encoding support
    @")*)?" + // End path
    @"(?:\?(?:[?%a-z0-9\-_\\+&@#;`.\:\/=,$()\[\]*~!]|(?:%[a-f0-9]{2}))*)?" + // GET Query
    @"(?:#(?:[?&a-z0-9\-_\[\]\\+()%$~!`*?@':;,.=\/#]|(?:%[a-f0-9]{2}))*)?", // # Anchor
        RegexOptions.Compiled | RegexOptions.IgnoreCase
    );

        public Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancelToken,
                                              ISearchSession session)
        {
            var items = new List<ISearchItem>();

            var url = GetUrlFromQuery(query.Query);
            if (url != null)
            {
                // The caption shows the query as typed, while the item carries the possibly
                // prefixed address.
                var urlResult = string.Format(Loc.Get(LocKey.UseDefaultBrowserToOpenSearchResult), query.Query);

                items.Add(new WebSearchItem(
                    urlResult,
                    url,
                    null, query.Query, null, null));
            }

            return Task.FromResult(items);
        }

        internal static string GetUrlFromQuery(string query)
        {
            // Absolute http or https URIs are returned unchanged; any other scheme, such as ftp,
            // falls through to the pattern check.
            if (Uri.TryCreate(query, UriKind.Absolute, out var result))
            {
                if (result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps)
                {
                    return query;
                }
            }

            if (_regex.IsMatch(query))
            {
                return Uri.UriSchemeHttps + Uri.SchemeDelimiter + query;
            }

            return null;
        }
    }
}
