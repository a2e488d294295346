namespace Zenmevel.Core.FileSearch
{
    /// <summary>Sort keys of a sorted file search.</summary>
    public enum SortBy
    {
        NoSort,
        Score,
        FileName,
        DateModified,
        Size,
        Path,
    }

    /// <summary>What a search started in the engine answers: its session and the hit count.</summary>
    public class SearchResultsSummary
    {
        public string SessionId { get; set; }
        public int TotalCount { get; set; }
    }
}
