using System.Collections.Generic;

namespace Zenmevel.Core.Search
{
    /// <summary>
    /// A search item that brings its own providers into the action mode opened on it.
    /// </summary>
    interface ISearchProviderSource
    {
        IEnumerable<ISearchProvider> GetDataSearchProviders();
    }
}
