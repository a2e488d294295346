/*
 * Merges the built-in default search filters into the user's saved filter list, and runs file
 * searches that try a prioritized folder first. MergeBuiltInFilters walks the defaults in order.
 * It inserts any missing default, disabled, near its default position. When a saved built-in no
 * longer matches its default's query shape, it resets that entry to the default shape and keeps
 * the user's version as a separate non-built-in copy right after it. FileSearchProvider.Search
 * builds search parameters from the enabled filters, runs a first pass restricted to prior folders
 * when there are any, and then fills the remaining result slots with an unrestricted pass.
 */
namespace Zenmevel.Core.FileSearch;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Localization;
using Search;

internal static class BuiltInFilterMerger
{
    internal readonly struct MergeResult
    {
        public MergeResult(bool changed)
        {
            Changed = changed;
        }

        public bool Changed { get; }
    }

    /// <summary>
    /// Mutates settings.AllSearchFilters in place and reports only whether an entry was inserted;
    /// marking a matched entry as built-in does not count as a change.
    /// </summary>
    public static MergeResult MergeBuiltInFilters(FileSearchSettings settings)
    {
        var currentFilters = settings.AllSearchFilters;
        var defaultFilters = FileSearchSettings.GetDefaultFilters();
        var changed = false;
        for (var index = 0; index < defaultFilters.Count; index++)
        {
            var defaultFilter = defaultFilters[index];
            // Null entries are skipped, so a null slot never matches a default's Id.
            var existingIndex = currentFilters.FindIndex(filter => filter is not null && filter.Id == defaultFilter.Id);
            if (existingIndex < 0)
            {
                defaultFilter.Enabled = false;
                // The default's index is clamped to the list length, so a short list gets an
                // append: default index 4 with 2 current filters inserts at 2.
                currentFilters.Insert(Math.Min(index, currentFilters.Count), defaultFilter);
                changed = true;
                continue;
            }

            var existingFilter = currentFilters[existingIndex];
            existingFilter.IsBuiltIn = true;
            if (!HasDefaultShapeChanged(existingFilter, defaultFilter))
                continue;

            var userCopy = CreateUserCopy(existingFilter, defaultFilter);
            // The copy gets a new Guid in CreateUserCopy, so later defaults looked up by Id never
            // match it.
            currentFilters.Insert(existingIndex + 1, userCopy);
            changed = true;
        }

        return new MergeResult(changed);
    }

    /// <summary>
    /// Returns a non-built-in copy holding the user's current shape, name prefixed by the localized
    /// copy format, and resets the original built-in entry to the default's shape fields.
    /// </summary>
    private static SearchFilter CreateUserCopy(SearchFilter existingFilter, SearchFilter defaultFilter)
    {
        var userCopy = existingFilter.Copy();
        userCopy.Id = Guid.NewGuid();
        userCopy.IsBuiltIn = false;
        userCopy.Name = string.Format(Loc.Get(LocKey.CopyOfSearchFilter), existingFilter.Name);
        // The keyword stays with the copy: if it equals the default's keyword ignoring case, the
        // built-in's keyword becomes null, otherwise it takes the default's. For example, user
        // "doc" with default "DOC" gives null, while user "d" with default "doc" gives "doc". An
        // empty user keyword leaves the built-in's keyword untouched.
        if (!string.IsNullOrEmpty(userCopy.Keyword))
        {
            existingFilter.Keyword = string.Equals(userCopy.Keyword, defaultFilter.Keyword, StringComparison.OrdinalIgnoreCase)
                ? null
                : defaultFilter.Keyword;
        }

        existingFilter.SearchForFolders = defaultFilter.SearchForFolders;
        existingFilter.SearchForFiles = defaultFilter.SearchForFiles;
        existingFilter.ExtraQuery = defaultFilter.ExtraQuery;
        existingFilter.SearchInFolders = defaultFilter.SearchInFolders;
        existingFilter.DateModifiedRange = defaultFilter.DateModifiedRange;
        return userCopy;
    }

    /// <summary>
    /// Compares only the query shape; Name, Keyword and Enabled are ignored, so renaming or
    /// re-keying a built-in never triggers a copy.
    /// </summary>
    private static bool HasDefaultShapeChanged(SearchFilter existingFilter, SearchFilter defaultFilter)
    {
        if (existingFilter.SearchForFolders != defaultFilter.SearchForFolders ||
            existingFilter.SearchForFiles != defaultFilter.SearchForFiles ||
            !SameOptionalText(existingFilter.ExtraQuery, defaultFilter.ExtraQuery) ||
            !SameOptionalText(existingFilter.SearchInFolders, defaultFilter.SearchInFolders))
        {
            return true;
        }

        return existingFilter.DateModifiedRange != defaultFilter.DateModifiedRange;
    }

    /// <summary>
    /// Null, empty and whitespace count as equal; otherwise the texts are trimmed and compared
    /// ordinally, so " a " matches "a" but "A" does not.
    /// </summary>
    private static bool SameOptionalText(string existingText, string defaultText)
    {
        if (string.IsNullOrWhiteSpace(existingText))
            return string.IsNullOrWhiteSpace(defaultText);

        return string.Equals(existingText.Trim(), defaultText?.Trim(), StringComparison.Ordinal);
    }
}

internal class FileSearchProvider : ISearchProvider
{
    private readonly FileSearchEngine _database;
    private readonly Task<string> _prioritizedFolderPathTask;
    private readonly int _maxResults;
    private readonly FileSearchSettings _settings;

    public FileSearchProvider(FileSearchEngine database, Task<string> prioritizedFolderPathTask, int maxResults, FileSearchSettings settings)
    {
        _database = database;
        _prioritizedFolderPathTask = prioritizedFolderPathTask;
        _maxResults = maxResults;
        _settings = settings;
    }

    public async Task<List<ISearchItem>> Search(SearchQuery searchQuery, CancellationToken ct, ISearchSession context)
    {
        var search = searchQuery.Query;
        var param = FileSearchPlanner.CreateSearchParam(search, _settings.EnabledSearchFilters, null, null);
        param.CancellationToken = ct;
        param.MaxResults = _maxResults;

        // The same awaited folder path is reused on every search; a null result means no
        // prioritized folder.
        var prioritizedFolderPath = await _prioritizedFolderPathTask;
        if (param.PriorFolders == null && prioritizedFolderPath != null)
            param.PriorFolders = new List<string> { prioritizedFolderPath };

        // If the filters themselves asked for prior-folder-only search, the single pass below runs
        // instead of the two-pass flow.
        if (param.PriorFolders != null && !param.OnlySearchInPriorFolders)
        {
            param.OnlySearchInPriorFolders = true;
            var priorResults = await _database.SearchPathDb(param, context.GetTokenFor(this));

            if (priorResults.Count < param.MaxResults)
            {
                param.PriorFolders = null;
                param.OnlySearchInPriorFolders = false;
                // The second pass only asks for the remaining slots: MaxResults 20 with 7 prior
                // hits requests 13 more.
                param.MaxResults -= priorResults.Count;

                var results = priorResults;
                results.AddRange(await _database.SearchPathDb(param, context.GetTokenFor(this)));
                priorResults = results;
            }

            // Deleted entries are dropped after the slot arithmetic, so the list can be shorter
            // than MaxResults; every item carries the prioritized folder as SecondaryText,
            // whichever pass found it.
            return priorResults.Where(r => !r.IsDeleted).Select(r => new FileSystemSearchItem(r, search){SecondaryText = prioritizedFolderPath, StringMatcher = param.StringMatcher}).ToList<ISearchItem>();
        }

        return (await _database.SearchPathDb(param, context.GetTokenFor(this))).Where(r => !r.IsDeleted).Select(r => new FileSystemSearchItem(r, search){SecondaryText = prioritizedFolderPath, StringMatcher = param.StringMatcher}).ToList<ISearchItem>();
    }
}
