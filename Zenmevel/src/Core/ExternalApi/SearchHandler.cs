/*
 * Serves an external search request from start to finish. ParseRequest validates and normalizes
 * the raw HttpSearchRequest into SearchRequestOptions, throwing an HttpApiException with the
 * validation-failed code at the first bad value. SearchAsync then builds a PathDbSearchParam
 * through FileSearchPlanner, applies folder, type and extension filters, runs the search on the
 * results source under a new session token, reads one page by offset and limit, drops deleted
 * entries and maps the rest to response items. The token is told the session ended in a finally
 * block, whether the search completes, fails or is cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Common;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.Search;

namespace Zenmevel.Core.ExternalApi;

internal class SearchHandler
{
    /// <summary>
    /// Used when the request omits a limit; values outside 1 to MaxLimit are rejected, not clamped.
    /// </summary>
    private const int DefaultLimit = 10;
    private const int MaxLimit = 100;

    private readonly ISearchResultsSource searchSource;
    private readonly FileSearchSettings settings;

    public SearchHandler(
        ISearchResultsSource searchSource,
        FileSearchSettings settings)
    {
        // A null results source fails at construction, while null settings are replaced by
        // defaults, so settings is never null later.
        this.searchSource = searchSource
            ?? throw new ArgumentNullException(
                StringResources.GetString(59928));
        this.settings = settings
            ?? new FileSearchSettings();
    }

    public async Task<HttpSearchResponseData>
        SearchAsync(
            HttpSearchRequest request,
            CancellationToken
                cancellationToken)
    {
        // Parsing runs before the session token exists, so a validation error leaves no session to
        // end.
        SearchRequestOptions options = ParseRequest(request);
        SearchSessionToken
            searchSessionToken =
                new SearchSessionToken();
        try
        {
            PathDbSearchParam searchParam =
                FileSearchPlanner
                    .CreateSearchParam(
                        options.Query,
                        settings.EnabledSearchFilters,
                        null,
                        null);
            searchParam.MaxResults = -1;
            searchParam.CancellationToken =
                cancellationToken;

            // Given folders make the search run only inside them; an empty list leaves the
            // planner's scope as is.
            if (options.PriorFolders.Count > 0)
            {
                searchParam.PriorFolders = options.PriorFolders;
                searchParam.OnlySearchInPriorFolders =
                    true;
            }

            // Only an explicit type list overrides the planner's file and folder flags.
            if (options.HasTypeFilter)
            {
                searchParam.SearchFiles = options.SearchFiles;
                searchParam.SearchFolders = options.SearchFolders;
            }

            // Several extensions go into FileExtensions as one string joined by a resource
            // separator.
            if (options.Extensions.Count > 0)
            {
                searchParam.FileExtensions =
                    string.Join(
                        StringResources.GetString(39200),
                        options.Extensions);
            }

            // The search runs once for this session token, and GetSearchResults then reads the
            // requested page from that same session.
            SearchResultsSummary
                summary =
                    await searchSource.SearchAsync(
                        searchParam,
                        searchSessionToken);
            cancellationToken.ThrowIfCancellationRequested();
            List<PathDbSearchResult>
                searchResults =
                    await searchSource.GetSearchResults(
                        searchSessionToken,
                        options.Offset,
                        options.Limit);
            // Deleted entries are removed after paging, so Count can fall below Limit while more
            // matches remain: a page of 10 with 2 deleted gives Count 8, and Total still comes
            // from the summary, or 0 if it is null.
            List<HttpSearchResultItem> results = searchResults
                .Where(r => !r.IsDeleted)
                .Select(ToResultItem)
                .ToList();

            return new HttpSearchResponseData
            {
                Query = options.Query,
                Total = summary?.TotalCount ?? 0,
                Offset = options.Offset,
                Limit = options.Limit,
                Count = results.Count,
                Results = results
            };
        }
        finally
        {
            searchSessionToken.NotifySessionDisposed();
        }
    }

    /// <summary>
    /// Checks run in a fixed order (request, query, limit, offset, types, folders, extensions) and
    /// the first failure throws. Example: Limit null becomes 10, Limit 0 or 101 is rejected, Offset
    /// null becomes 0, Offset -1 is rejected, and a query of only spaces trims to empty and is
    /// rejected.
    /// </summary>
    internal static SearchRequestOptions ParseRequest(
        HttpSearchRequest request)
    {
        if (request == null)
        {
            throw ValidationError(
                StringResources.GetString(59906));
        }

        string query =
            request.Query?.Trim();
        if (string.IsNullOrEmpty(query))
        {
            throw ValidationError(
                StringResources.GetString(60326));
        }

        int limit =
            request.Limit
                ?? DefaultLimit;
        if (limit < 1 || limit > MaxLimit)
        {
            throw ValidationError(
                string.Format(
                    StringResources.GetString(65067),
                    MaxLimit));
        }

        int offset =
            request.Offset
                ?? 0;
        if (offset < 0)
        {
            throw ValidationError(StringResources.GetString(40009));
        }

        (bool SearchFiles, bool SearchFolders)?
            types = ParseTypes(
                request.Types);
        List<string> searchIn =
            NormalizeSearchFolders(
                request.SearchIn);
        List<string> extensions =
            NormalizeExtensions(
                request.Extensions);

        // Without a type list both files and folders are searched and HasTypeFilter is false, so
        // SearchAsync keeps the planner's defaults.
        return new SearchRequestOptions(
            query,
            limit,
            offset,
            searchIn,
            types?.SearchFiles ?? true,
            types?.SearchFolders ?? true,
            types.HasValue,
            extensions);
    }

    /// <summary>
    /// Returns null, meaning no type filter, when the list is null or holds only null or blank
    /// entries. Other entries are trimmed, lowercased and deduplicated, and each must equal one of
    /// two resource names or the request is rejected; the result flags which names were present.
    /// </summary>
    private static (bool SearchFiles, bool SearchFolders)?
        ParseTypes(IEnumerable<string> types)
    {
        if (types == null)
        {
            return null;
        }

        List<string> normalized = types
            .Where(i => i != null)
            .Select(
                i => i.Trim().ToLowerInvariant())
            .Where(i => !string.IsNullOrEmpty(i))
            .Distinct(
                StringComparer.OrdinalIgnoreCase)
            .ToList();
        if (normalized.Count == 0)
        {
            return null;
        }

        foreach (string type in normalized)
        {
            if (type != StringResources.GetString(40344)
                && type != StringResources.GetString(40222))
            {
                throw ValidationError(StringResources.GetString(40284));
            }
        }

        return (
            SearchFiles:
                normalized.Contains(
                    StringResources.GetString(40344)),
            SearchFolders:
                normalized.Contains(
                    StringResources.GetString(40222)));
    }

    /// <summary>
    /// Each folder must be non-blank and rooted, then is expanded with Path.GetFullPath so segments
    /// such as .. are resolved; duplicates differing only in case are dropped, keeping first-seen
    /// order. A null list means no folder restriction.
    /// </summary>
    private static List<string> NormalizeSearchFolders(
        IEnumerable<string> folders)
    {
        if (folders == null)
        {
            return new List<string>();
        }

        var result =
            new List<string>();
        foreach (string folder in folders)
        {
            string trimmed =
                folder?.Trim();
            if (string.IsNullOrEmpty(trimmed))
            {
                throw ValidationError(
                    StringResources.GetString(40597));
            }

            if (!Path
                .IsPathRooted(trimmed))
            {
                throw ValidationError(
                    StringResources.GetString(40944));
            }

            string fullPath;
            try
            {
                // Only the listed path errors become validation failures; other exceptions from
                // GetFullPath propagate unchanged.
                fullPath =
                    Path
                        .GetFullPath(trimmed);
            }
            catch (Exception ex)
                when (ex
                        is ArgumentException
                    || ex
                            is NotSupportedException
                    || ex
                            is PathTooLongException)
            {
                throw ValidationError(
                    StringResources.GetString(40728));
            }

            result.Add(fullPath);
        }

        return result
            .Distinct(
                StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Each extension is trimmed, stripped of all leading dots and lowercased, so " .TXT" becomes
    /// txt and "..md" becomes md. A bare "." ends up empty and is rejected, as is any value holding
    /// a slash, backslash, semicolon, * or ?.
    /// </summary>
    private static List<string>
        NormalizeExtensions(
            IEnumerable<string> extensions)
    {
        if (extensions == null)
        {
            return new List<string>();
        }

        var result =
            new List<string>();
        foreach (string extension in extensions)
        {
            string normalized =
                extension?.Trim();
            if (string.IsNullOrEmpty(normalized))
            {
                throw ValidationError(
                    StringResources.GetString(39110));
            }

            normalized =
                normalized
                    .TrimStart('.')
                    .ToLowerInvariant();
            if (normalized.Length == 0
                || normalized.IndexOfAny(
                        new[] { '\\', '/', ';', '*', '?' })
                        >= 0)
            {
                throw ValidationError(
                    StringResources.GetString(39331));
            }

            result.Add(normalized);
        }

        return result
            .Distinct(
                StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Name falls back to the last segment of Path when FileName is empty. Folders and items
    /// without a size get a null SizeBytes, and size and score are capped at long.MaxValue before
    /// the cast. An unset DateModified gives a null ModifiedAt; otherwise the value is converted to
    /// local time and wrapped with the local offset.
    /// </summary>
    private static HttpSearchResultItem ToResultItem(
        PathDbSearchResult result)
    {
        return new HttpSearchResultItem
        {
            Path = result.Path,
            Name =
                string.IsNullOrEmpty(result.FileName)
                    ? Path.GetFileName(
                        result.Path)
                    : result.FileName,
            Type =
                result.IsFolder
                    ? StringResources.GetString(39381)
                    : StringResources.GetString(39386),
            SizeBytes =
                result.IsFolder || !result.Size.HasValue
                    ? null
                    : (long)Math.Min(
                        result.Size.Value,
                        long.MaxValue),
            ModifiedAt =
                result.DateModified
                    == default
                        ? null
                        : new DateTimeOffset(
                            result.DateModified
                                .ToLocalTime()),
            Score =
                (long)Math.Min(
                    result.CombinedScore,
                    long.MaxValue)
        };
    }

    /// <summary>
    /// Builds but does not throw the exception; callers write throw ValidationError(...) so flow
    /// analysis knows the branch ends.
    /// </summary>
    private static HttpApiException ValidationError(
        string message)
    {
        return new HttpApiException(
            HttpApiErrorCode.REQUEST_VALIDATION_FAILED,
            message);
    }
}
