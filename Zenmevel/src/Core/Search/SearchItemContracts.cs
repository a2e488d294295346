/*
 * Small capabilities a search item or stage can carry. They are a string key, an integer rank, a
 * sink that records a result with its query, position and source name, an async filter over a
 * whole list of items, and access to a string matcher.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Common.StringMatcher;

namespace Zenmevel.Core.Search
{
    internal interface IKeyedSearchItem
    {
        string Key { get; }
    }

    internal interface IRankedSearchItem
    {
        int Rank { get; }
    }

    internal interface IResultReporter
    {
        void ReportResult(ISearchItem item, string query, int index, string source);
    }

    internal interface ISearchFilter
    {
        Task<List<ISearchItem>> FilterAsync(List<ISearchItem> items, CancellationToken cancellationToken);
    }

    internal interface IMatcherHolder
    {
        IStringMatcher Matcher { get; }
    }
}
