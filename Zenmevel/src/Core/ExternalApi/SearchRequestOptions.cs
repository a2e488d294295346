/*
 * Read-only carrier for request values after ParseRequest has validated them, read by SearchAsync
 * to fill the search parameters. HasTypeFilter tells an explicit type list apart from the default
 * where SearchFiles and SearchFolders are both true; the lists are stored by reference, not
 * copied.
 */
using System.Collections.Generic;

namespace Zenmevel.Core.ExternalApi;

internal class SearchRequestOptions
{
    public string Query { get; }
    public int Limit { get; }
    public int Offset { get; }
    public List<string> PriorFolders { get; }
    public bool SearchFiles { get; }
    public bool SearchFolders { get; }
    public bool HasTypeFilter { get; }
    public List<string> Extensions { get; }

    public SearchRequestOptions(
        string query,
        int limit,
        int offset,
        List<string> priorFolders,
        bool searchFiles,
        bool searchFolders,
        bool hasTypeFilter,
        List<string> extensions)
    {
        Query = query;
        Limit = limit;
        Offset = offset;
        PriorFolders = priorFolders;
        SearchFiles = searchFiles;
        SearchFolders = searchFolders;
        HasTypeFilter = hasTypeFilter;
        Extensions = extensions;
    }
}
