using System;
using System.IO;

namespace Zenmevel.Core.Services
{
    public enum PathType
    {
        DiskIndexFile,
        Preferences,
        PathHistory,
        HistoryFolder,
        SearchHistory,
        UserImagesFolder,
        EngineLogFile
    }

    /// <summary>
    /// Where the program keeps its files: one folder under the user's application data.
    /// </summary>
    public static class PathService
    {
        public static string DataFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenmevel");

        public static string Get(PathType type)
        {
            Directory.CreateDirectory(DataFolder);
            var path = Path.Combine(DataFolder, type switch
            {
                PathType.DiskIndexFile => "DiskIndex.db",
                PathType.Preferences => "Settings.json",
                PathType.PathHistory => "PathHistory.db",
                PathType.HistoryFolder => "History",
                PathType.SearchHistory => "SearchHistory.json",
                PathType.UserImagesFolder => "Images",
                PathType.EngineLogFile => "Engine.log",
                _ => throw new ArgumentOutOfRangeException(nameof(type))
            });
            if (type is PathType.HistoryFolder or PathType.UserImagesFolder)
                Directory.CreateDirectory(path);
            return path;
        }
    }
}
