/*
 * Runs a PathDbSearchParam query inside an ISearchSession and asynchronously returns the resulting
 * PathDbSearchResult list.
 */
using Zenmevel.Common;
using Zenmevel.Core.Search;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Zenmevel.Core.FileSearch
{
    using System.Collections.Generic;

    interface ISearchSessionSearcher
    {
        Task<List<PathDbSearchResult>> SearchAsync(PathDbSearchParam param, ISearchSession session);
    }
}
