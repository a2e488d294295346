/*
 * Exposes engine recommendations as search results, but only for an empty query. The first engine
 * call is cached as a task and reused by later searches. That cache is cleared when the call fails
 * or is canceled, so the next search starts a new one. The load callback fires once, after the
 * first successful load. Each result item is attached to the settings and the change callback
 * before being returned under a header row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;
using Zenmevel.Localization;

namespace Zenmevel.Core.Recommendations;

internal sealed class RecommendationSearchProvider : ISearchProvider
{
    private readonly RecommendationEngine _engine;
    private readonly RecommendationSettings _settings;
    private readonly Action _onChanged;
    private readonly Action<IReadOnlyList<RecommendationItem>> _onLoaded;
    /// <summary>
    /// Holds the first engine call. Later searches await this same task, which keeps the token it
    /// was created with.
    /// </summary>
    private Task<IReadOnlyList<RecommendationItem>> _cachedTask;
    /// <summary>
    /// Set on the first successful load even when inactive settings suppress the callback, so the
    /// callback never fires later.
    /// </summary>
    private bool _loadReported;

    private static string HeaderText => Loc.Get(LocKey.FileApp_Recommendations_Header);

    public RecommendationSearchProvider(RecommendationEngine engine, RecommendationSettings settings = null, Action onChanged = null, Action<IReadOnlyList<RecommendationItem>> onLoaded = null)
    {
        _engine = engine;
        _settings = settings;
        _onChanged = onChanged;
        _onLoaded = onLoaded;
    }

    public async Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken token, ISearchSession session)
    {
        // Any non-empty query text yields no recommendations.
        if (!string.IsNullOrEmpty(query?.Query))
        {
            return new List<ISearchItem>();
        }

        IReadOnlyList<RecommendationItem> list;
        try
        {
            list = await GetRecommendationsTask(token);
        }
        catch (OperationCanceledException)
        {
            _cachedTask = null;
            return new List<ISearchItem>();
        }
        catch (Exception)
        {
            _cachedTask = null;
            throw;
        }

        // Cancellation that arrives after loading returns empty but keeps the cached task.
        if (token.IsCancellationRequested)
        {
            return new List<ISearchItem>();
        }

        if (!_loadReported)
        {
            _loadReported = true;
            if (_settings == null || _settings.IsActive)
            {
                _onLoaded?.Invoke(list);
            }
        }

        if (list.Count == 0)
        {
            return new List<ISearchItem>();
        }

        // Runs on every search, so cached items are attached again each time they are shown.
        if (_settings != null)
        {
            foreach (RecommendationItem item in list)
            {
                item.Attach(_settings, _onChanged);
            }
        }

        // The header row always comes first, followed by the items in engine order.
        return new List<ISearchItem>
        {
            new TitledSearchItem(HeaderText)
        }.Concat(list).ToList();
    }

    private Task<IReadOnlyList<RecommendationItem>> GetRecommendationsTask(CancellationToken token)
    {
        return _cachedTask ?? (_cachedTask = _engine.GetRecommendationsAsync(token));
    }
}
