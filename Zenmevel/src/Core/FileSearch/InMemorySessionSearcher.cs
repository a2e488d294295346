/*
 * Records path entries in a list as AddPath is called, keeping the folder path, its file-name part
 * and whether it is a folder.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenmevel.Common;
using Zenmevel.Core.Search;

namespace Zenmevel.Core.FileSearch
{
    /// <summary>
    ///     内存中的 ISearchSessionSearcher。AddPath 记录路径条目，
    ///     SearchAsync 始终返回空结果。
    /// </summary>
    internal class InMemorySessionSearcher : ISearchSessionSearcher
    {
        /// <summary>
        /// Entries stay in insertion order, and the same path added twice is stored twice.
        /// </summary>
        private readonly List<PathEntry> _entries = new();

        private struct PathEntry
        {
            public string FolderPath;
            public string FileName;
            public bool IsFolder;
        }

        public void AddPath(string folderPath, bool isFolder)
        {
            // FileName is the last path segment: "C:\docs\a.txt" gives "a.txt", and a path ending
            // in a separator gives an empty name.
            var entry = new PathEntry
            {
                FolderPath = folderPath,
                IsFolder = isFolder,
                FileName = System.IO.Path.GetFileName(folderPath)
            };
            _entries.Add(entry);
        }

        public void RemovePath(string filePath)
        {
        }

        public Task<List<PathDbSearchResult>> SearchAsync(
            PathDbSearchParam param, ISearchSession session)
        {
            // Completes at once with a new list on each call.
            return Task.FromResult(new List<PathDbSearchResult>());
        }
    }
}
