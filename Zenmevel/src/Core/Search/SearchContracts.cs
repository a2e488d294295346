using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.History;

namespace Zenmevel.Core.Search
{
    public interface ISearchItem
    {
        uint PreferredHotkey { get; }

        HistoryKey GetHistoryKey();

        IDictionary<string, object> GetAnalyticsInfo();
    }

    public abstract class SearchItemBase : ISearchItem
    {
        public uint PreferredHotkey { get; set; }

        public IDictionary<string, object> CustomAnalyticsInfo { get; set; }

        public virtual HistoryKey GetHistoryKey()
        {
            return null;
        }

        public IDictionary<string, object> GetAnalyticsInfo()
        {
            var info = new Dictionary<string, object>();
            foreach (var pair in GetDefaultAnalyticsInfo() ?? new Dictionary<string, object>())
                info[pair.Key] = pair.Value;
            foreach (var pair in CustomAnalyticsInfo ?? new Dictionary<string, object>())
                info[pair.Key] = pair.Value;
            return info;
        }

        protected virtual IDictionary<string, object> GetDefaultAnalyticsInfo()
        {
            return null;
        }
    }

    public interface ISearchProvider
    {
        Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session);
    }

    public abstract class SearchProviderBase : ISearchProvider
    {
        public virtual Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
        {
            return Task.FromResult(new List<ISearchItem>());
        }
    }

    public interface ISearchSession
    {
        SearchSessionToken GetTokenFor(object owner);
    }

    /// <summary>Identifies one search session of one owner; raised when the session ends.</summary>
    public class SearchSessionToken
    {
        public event Action SessionDisposed;

        public void NotifySessionDisposed()
        {
            SessionDisposed?.Invoke();
        }
    }

    public class SearchQuery
    {
        public SearchQuery(string query)
        {
            Query = query;
        }

        public string Query { get; }
    }

    internal interface RankedItem : IRankedSearchItem
    {
    }

    public interface IPathItem
    {
        Task<string> GetPath();
    }

    public interface IKeywordAutoCompletion
    {
        string AutoCompletionKeyword { get; }
    }

    public interface ISearchModeCommand
    {
        string NewQuery { get; }

        bool UpdateSearchResults { get; }
    }
}
