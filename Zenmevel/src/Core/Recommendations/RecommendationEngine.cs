/*
 * Gathers recommendations from two sources and merges them. Before each query, every candidate and
 * provider is refreshed concurrently. File recommendations then come from available, enabled
 * providers. Directory recommendations come from pinned, enabled candidates, whose recent files
 * the ranker queries and RecentDirectoryRecommendations filters. Both result lists go to
 * RecommendationBuilder together with the use counts, the three-day cutoff, a path-existence check
 * and the path-rule exclusion check. A failure in one source skips only that source. Cancellation
 * is always rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Recommendations;

internal sealed class RecommendationEngine
{
    /// <summary>
    /// Default result count for GetRecommendationsAsync. The same count is also passed to each
    /// provider and to the builder.
    /// </summary>
    public const int DefaultMaxResults = 4;
    /// <summary>
    /// Deepest folder level below a candidate root that RecentDirectoryRecommendations accepts.
    /// </summary>
    public const int DefaultMaxDepth = 2;
    /// <summary>
    /// Added to a candidate's UseCount to form the ranker query limit. A UseCount of 3 requests 13
    /// files.
    /// </summary>
    private const int ExtraResults = 10;
    /// <summary>
    /// Subtracted from the clock to form the cutoff passed to providers and to the builder.
    /// </summary>
    private static readonly TimeSpan RecentWindow = TimeSpan.FromDays(3.0);
    private readonly IReadOnlyList<IRecommendationCandidate> _candidates;
    private readonly IReadOnlyList<IRecommendationProvider> _providers;
    /// <summary>
    /// Maps each candidate key to its UseCount, built once at construction.
    /// </summary>
    private readonly IReadOnlyDictionary<string, int> _useCounts;
    private readonly IRecommendationRanker _ranker;
    private readonly RecommendationSettings _settings;
    private readonly Zenmevel.Core.PathRules.PathRuleService _pathRules;
    /// <summary>
    /// When null, each call creates a new RecentPathValidator instead.
    /// </summary>
    private readonly Func<string, bool> _pathExists;
    private readonly Func<DateTime> _clock;

    public RecommendationEngine(IEnumerable<IRecommendationCandidate> candidates, IEnumerable<IRecommendationProvider> providers, IRecommendationRanker ranker, RecommendationSettings settings, Zenmevel.Core.PathRules.PathRuleService pathRules)
        : this(candidates, providers, ranker, settings, null, () => DateTime.Now, pathRules)
    {
    }

    /// <summary>
    /// Copies the candidate and provider sequences once, treating null as empty. A missing path
    /// rule service is replaced with one built from null file search settings.
    /// </summary>
    internal RecommendationEngine(IEnumerable<IRecommendationCandidate> candidates, IEnumerable<IRecommendationProvider> providers, IRecommendationRanker ranker, RecommendationSettings settings, Func<string, bool> pathExists, Func<DateTime> clock, Zenmevel.Core.PathRules.PathRuleService pathRules = null)
    {
        _candidates = (candidates ?? Enumerable.Empty<IRecommendationCandidate>()).ToList();
        _providers = (providers ?? Enumerable.Empty<IRecommendationProvider>()).ToList();
        _useCounts = BuildUseCounts(_candidates);
        _ranker = ranker;
        _settings = settings;
        _pathRules = pathRules ?? new Zenmevel.Core.PathRules.PathRuleService((Zenmevel.Core.FileSearch.FileSearchSettings)null, settings);
        _pathExists = pathExists;
        _clock = clock ?? (() => DateTime.Now);
    }

    /// <summary>
    /// Starts a refresh without awaiting it, so the caller cannot tell when it finishes.
    /// </summary>
    public void RefreshAll()
    {
        _ = RefreshAllAsync(default(CancellationToken));
    }

    public async Task<IReadOnlyList<RecommendationItem>> GetRecommendationsAsync(CancellationToken token, int maxResults = DefaultMaxResults)
    {
        // Inactive settings return nothing without refreshing. Null settings count as active.
        if (_settings != null && !_settings.IsActive)
        {
            return new List<RecommendationItem>();
        }

        // The refresh completes before either source is queried.
        await RefreshAllAsync(token).ConfigureAwait(continueOnCapturedContext: false);
        DateTime now = _clock();
        DateTime since = now - RecentWindow;
        IReadOnlyList<string> sourceKeys = GetAvailableSourceKeys();
        // Both tasks are started before either is awaited, so providers and the ranker run
        // concurrently.
        Task<List<RecommendationItem>> fileTask = GetFileRecommendationsAsync(sourceKeys, maxResults, since, token);
        Task<List<RecommendationItem>> directoryTask = GetDirectoryRecommendationsAsync(sourceKeys, now, token);
        List<RecommendationItem> fileResults = await fileTask.ConfigureAwait(continueOnCapturedContext: false);
        List<RecommendationItem> directoryResults = await directoryTask.ConfigureAwait(continueOnCapturedContext: false);
        Func<string, bool> pathExists = _pathExists ?? new RecentPathValidator().IsExistingPath;
        return RecommendationBuilder.Build(fileResults, directoryResults, maxResults, 2, _useCounts, since, pathExists, IsExcludedByRules);
    }

    private async Task<List<RecommendationItem>> GetFileRecommendationsAsync(IReadOnlyList<string> sourceKeys, int maxResults, DateTime since, CancellationToken token)
    {
        List<RecommendationItem> results = new List<RecommendationItem>();
        foreach (IRecommendationProvider recent in _providers)
        {
            // Skips a provider that is unavailable or whose source key the settings do not
            // recommend.
            if (!recent.IsAvailable || !IsEnabled(recent.SourceKey, sourceKeys))
            {
                continue;
            }

            try
            {
                // Each provider may return up to maxResults items. The combined list is not
                // trimmed here; the builder applies the final limit.
                IReadOnlyList<RecommendationItem> collection = await recent.FetchItemsAsync(maxResults, since, token).ConfigureAwait(continueOnCapturedContext: false);
                results.AddRange(collection);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
            }
        }

        return results;
    }

    private async Task<List<RecommendationItem>> GetDirectoryRecommendationsAsync(IReadOnlyList<string> sourceKeys, DateTime now, CancellationToken token)
    {
        List<RecommendationItem> results = new List<RecommendationItem>();
        string recentFilesKey = GetRecentFilesKey();
        foreach (IRecommendationCandidate candidate in _candidates)
        {
            // Only pinned candidates whose key the settings enable are queried.
            if (!candidate.IsPinned || !IsEnabled(candidate.Key, sourceKeys))
            {
                continue;
            }

            token.ThrowIfCancellationRequested();
            try
            {
                // The file-type filter key applies only when the candidate itself is enabled.
                // Otherwise the ranker gets null.
                string filter = (candidate.IsEnabled ? recentFilesKey : null);
                IReadOnlyList<IndexedFile> files = await _ranker.QueryRecentFilesAsync(candidate.Tags, candidate.Age, filter, candidate.UseCount + ExtraResults, now, token).ConfigureAwait(continueOnCapturedContext: false);
                results.AddRange(RecentDirectoryRecommendations.GetRecentDirectoryRecommendations(files, candidate, now));
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
            }
        }

        return results;
    }

    /// <summary>
    /// Starts every candidate refresh and provider load at once and waits for all of them.
    /// Cancellation propagates, while any other failure is ignored so that the query can still run
    /// on whatever loaded.
    /// </summary>
    private async Task RefreshAllAsync(CancellationToken token)
    {
        List<Task> tasks = new List<Task>();
        foreach (IRecommendationCandidate item in _candidates)
        {
            tasks.Add(item.RefreshAsync(token));
        }

        foreach (IRecommendationProvider provider in _providers)
        {
            tasks.Add(provider.LoadAsync(token));
        }

        try
        {
            await Task.WhenAll(tasks).ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// A path is excluded when its rule match is blocked, excluded or ignored.
    /// </summary>
    private bool IsExcludedByRules(string path)
    {
        Zenmevel.Core.PathRules.PathRuleMatch match = _pathRules.Rules.Match(path, false);
        if (!match.IsBlocked)
        {
            return match.IsExcluded || match.IsIgnored;
        }

        return true;
    }

    /// <summary>
    /// With no settings, every source is enabled.
    /// </summary>
    private bool IsEnabled(string sourceKey, IReadOnlyList<string> sourceKeys)
        => _settings == null || _settings.ShouldRecommend(sourceKey, sourceKeys);

    /// <summary>
    /// Sorts the filters so the joined key does not depend on their order. Returns null when there
    /// are no filters.
    /// </summary>
    private string GetRecentFilesKey()
    {
        IReadOnlyCollection<string> paths = _settings?.RecentFiles?.GetFileTypeFilters();
        if (paths == null || paths.Count <= 0)
        {
            return null;
        }

        return string.Join(StringResources.GetString(8148), paths.OrderBy((string item) => item));
    }

    /// <summary>
    /// Lists available provider keys first, then pinned candidate keys. Duplicates are kept.
    /// </summary>
    private IReadOnlyList<string> GetAvailableSourceKeys()
    {
        List<string> list = new List<string>();
        foreach (IRecommendationProvider provider in _providers)
        {
            if (provider.IsAvailable)
            {
                list.Add(provider.SourceKey);
            }
        }

        foreach (IRecommendationCandidate candidate in _candidates)
        {
            if (candidate.IsPinned)
            {
                list.Add(candidate.Key);
            }
        }

        return list;
    }

    /// <summary>
    /// Skips null candidates and null keys, and compares keys ordinally. For a duplicate key, the
    /// last candidate's UseCount wins.
    /// </summary>
    private static IReadOnlyDictionary<string, int> BuildUseCounts(IEnumerable<IRecommendationCandidate> candidates)
    {
        Dictionary<string, int> dictionary = new Dictionary<string, int>(StringComparer.Ordinal);
        foreach (IRecommendationCandidate item in candidates)
        {
            if (item != null && item.Key != null)
            {
                dictionary[item.Key] = item.UseCount;
            }
        }

        return dictionary;
    }
}
