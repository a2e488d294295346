using System;
using System.Collections.Generic;
using System.Linq;
using Zenmevel.Common;
using Zenmevel.Common.StringMatcher;
using Zenmevel.Core.StringMatcher;

namespace Zenmevel.Core.FileSearch
{
    /// <summary>
    /// Turns a typed file query into search parameters: a leading search-filter keyword (as the
    /// launcher completes it, "keyword ") applies that filter, then QueryParser splits the rest
    /// into words (the matcher and word tokens), "phrases" (exact tokens), negated terms, folder
    /// segments before a slash (folder part matchers) and a drive scope.
    /// </summary>
    internal static class FileSearchPlanner
    {
        public static PathDbSearchParam CreateSearchParam(string query, IEnumerable<SearchFilter> searchFilters, string driveRoot, List<string> priorFolders)
        {
            query ??= string.Empty;
            var param = new PathDbSearchParam { DriveRoot = driveRoot, PriorFolders = priorFolders };

            var filter = searchFilters?.FirstOrDefault(f => !string.IsNullOrEmpty(f.Keyword) &&
                query.StartsWith(f.Keyword + " ", StringComparison.OrdinalIgnoreCase));
            if (filter != null)
            {
                query = query.Substring(filter.Keyword.Length + 1);
                if (!string.IsNullOrWhiteSpace(filter.ExtraQuery))
                    query = query + " " + filter.ExtraQuery;
                param.SearchFiles = filter.SearchForFiles;
                param.SearchFolders = filter.SearchForFolders;
                param.FileExtensions = filter.Extensions;
                var folders = (filter.SearchInFolders ?? string.Empty)
                    .Split(new[] { ';', '|' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(f => f.Trim()).Where(f => f.Length > 0).ToList();
                if (folders.Count > 0)
                {
                    param.PriorFolders = folders;
                    param.OnlySearchInPriorFolders = true;
                }
            }

            var parsed = QueryParser.Parse(query);
            var words = new List<string>();
            var tokens = new List<SearchQueryToken>();
            foreach (var term in parsed.Terms)
            {
                if (term.Type == SearchResultKind.KeyValue)
                    continue;
                if (term.Type == SearchResultKind.RawString && !term.IsNegated)
                    words.Add(term.Text);
                tokens.Add(new SearchQueryToken
                {
                    Text = term.Text,
                    Negated = term.IsNegated,
                    Kind = term.Type == SearchResultKind.QuotedRawString ? SearchQueryTokenKind.Exact : SearchQueryTokenKind.Filter
                });
            }

            param.StringMatcher = new WordStringMatcher(string.Join(" ", words));
            param.QueryTokens = tokens;
            if (parsed.Groups.Count > 0)
                param.FolderPartMatchers = parsed.Groups
                    .Select(g => g.Select(part => (IStringMatcher)new WordStringMatcher(part)).ToList()).ToList();
            if (parsed.Scope != null && param.DriveRoot == null)
                param.DriveRoot = parsed.Scope;
            param.MatchesNothing = !param.SearchFiles && !param.SearchFolders;
            return param;
        }
    }
}
