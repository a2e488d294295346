/*
 * Partial ISearchProvider implementation keeping the injected search services in a read-only
 * field.
 */
using Zenmevel.Core.Search;

namespace Zenmevel.Core.Extension;

internal partial class SearchProvider : ISearchProvider
{
    private readonly ISearchServices searchServices;

    public SearchProvider(ISearchServices searchServices)
    {
        this.searchServices = searchServices;
    }
}
