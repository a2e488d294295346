/*
 * Decides whether a path is hidden from suggestions by checking it against three user lists: exact
 * files, folders and extensions. Newtonsoft.Json loads and saves these lists through the public
 * properties. Every list replacement goes through a setter that bumps a revision counter exposed
 * as Version, so holders can notice edits by comparing reads. AddFile and AddFolder never change a
 * list in place; they build a new list and assign it, and the match methods copy the current list
 * reference to a local before reading it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;

namespace Zenmevel.Core.Recommendations
{
    internal sealed class PathFilter
    {
        private int _revision;
        private List<string> _files = new();
        private List<string> _folders = new();
        private List<string> _fileExtensions = new();

        /// <summary>
        /// NullValueHandling.Ignore keeps a null in the JSON from replacing the empty default list.
        /// </summary>
        [JsonProperty("Files", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Files
        {
            get => _files;
            set
            {
                _files = value;
                MarkChanged();
            }
        }

        [JsonProperty("Folders", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Folders
        {
            get => _folders;
            set
            {
                _folders = value;
                MarkChanged();
            }
        }

        [JsonProperty("FileExtensions", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> FileExtensions
        {
            get => _fileExtensions;
            set
            {
                _fileExtensions = value;
                MarkChanged();
            }
        }

        /// <summary>
        /// Left out of the JSON, and read with Volatile so that a value raised by Interlocked on
        /// another thread is seen.
        /// </summary>
        [JsonIgnore]
        internal int Version => Volatile.Read(ref _revision);

        public bool IsExcluded(string path)
        {
            // A blank path counts as excluded, so it is never suggested.
            if (string.IsNullOrWhiteSpace(path))
                return true;

            return MatchesFile(path) || MatchesFolder(path) || MatchesExtension(path);
        }

        public void AddFile(string path)
        {
            // The setter always runs here, so Version rises even when the path was blank or
            // already listed.
            Files = AddPath(Files, path);
        }

        public void AddFolder(string path)
        {
            Folders = AddPath(Folders, path);
        }

        private bool MatchesFile(string path)
        {
            var files = Files;
            if (files == null || files.Count == 0)
                return false;

            string normalizedPath = PathHelper.NormalizePath(path);
            // Both sides are normalized and compared ignoring case, so entries that differ only in
            // letter case match.
            return files.Any(file => string.Equals(PathHelper.NormalizePath(file), normalizedPath, StringComparison.OrdinalIgnoreCase));
        }

        private bool MatchesFolder(string path)
        {
            var folders = Folders;
            if (folders == null || folders.Count == 0)
                return false;

            return folders.Where(folder => !string.IsNullOrWhiteSpace(folder))
                .Any(folder => PathHelper.IsSameOrChildPath(path, folder));
        }

        private bool MatchesExtension(string path)
        {
            string extension = PathHelper.GetExtension(path);
            if (extension is null)
                return false;

            var extensions = FileExtensions;
            if (extensions == null || extensions.Count == 0)
                return false;

            return extensions.Select(PathHelper.NormalizeExtension)
                .Where(ext => ext != null)
                .Contains(extension, StringComparer.OrdinalIgnoreCase);
        }

        private static List<string> AddPath(List<string> values, string path)
        {
            var list = values ?? new List<string>();
            if (string.IsNullOrWhiteSpace(path))
                return list;

            string normalizedPath = PathHelper.NormalizePath(path);
            if (list.Any(value => string.Equals(PathHelper.NormalizePath(value), normalizedPath, StringComparison.OrdinalIgnoreCase)))
                return list;

            // Copying instead of adding in place leaves any list a reader already holds unchanged,
            // and the path is stored as given, not normalized; adding D:\Docs\a.pdf to an empty
            // list returns a new one-item list.
            return new List<string>(list) { path };
        }

        private void MarkChanged()
        {
            Interlocked.Increment(ref _revision);
        }
    }
}
