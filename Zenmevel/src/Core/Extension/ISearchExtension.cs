using System.Collections.Generic;
using Zenmevel.Core.Search;

namespace Zenmevel.Core.Extension;

/// <summary>An extension that opens its own launcher search mode.</summary>
internal interface ISearchExtension
{
    string Name { get; }

    bool ShowPreview { get; }

    ISearchProvider CreateSearchProvider();
}

/// <summary>Hands extra providers to the launcher's default mode.</summary>
internal interface ISearchProviderSupplier
{
    IEnumerable<ISearchProvider> GetSearchProviders();
}

/// <summary>The program's search services as an extension's search bar reaches them.</summary>
internal interface ISearchServices
{
}

/// <summary>What an extension asks of the search bar it opens.</summary>
internal class SearchBarArgs
{
}
