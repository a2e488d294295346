using System.ComponentModel;

namespace Zenmevel
{
    /// <summary>
    /// Cached change arguments for the property names that view models and settings raise.
    /// </summary>
    internal static class IndexerPropertyName
    {
        internal static readonly PropertyChangedEventArgs Path = new("Path");
        internal static readonly PropertyChangedEventArgs Enabled = new("Enabled");
        internal static readonly PropertyChangedEventArgs HideFileHotkey = new("HideFileHotkey");
        internal static readonly PropertyChangedEventArgs IndexingInfo = new("IndexingInfo");
        internal static readonly PropertyChangedEventArgs IsIndexFinished = new("IsIndexFinished");
        // RecommendationSettings raises these when Enabled, Exclusions or RecentFiles change.
        internal static readonly PropertyChangedEventArgs IsActive = new("IsActive");
        internal static readonly PropertyChangedEventArgs Exclusions = new("Exclusions");
        internal static readonly PropertyChangedEventArgs RecentFiles = new("RecentFiles");
    }
}
