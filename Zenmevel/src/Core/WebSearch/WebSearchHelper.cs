using System.IO;
using Zenmevel.Core.Settings;
using Zenmevel.Core.Services;

namespace Zenmevel.Core.WebSearch
{
    internal static class WebSearchHelper
    {
        // Marks a saved image path as relative to the user's images folder.
        public const string ImageFilePrefix = "images://";

        public static string ResolveImagePath(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith(ImageFilePrefix))
                return path;
            return Path.Combine(PathService.Get(PathType.UserImagesFolder), path.Substring(ImageFilePrefix.Length));
        }
    }
}
