/*
 * Holds aggregate search statistics and a filter that checks, ignoring case, whether a file name's
 * extension is in a semicolon-separated list. The constructor builds a table from hash to
 * extensions once. ContainsExtension hashes the characters after the name's last dot with the same
 * formula, so only the few lists that share a hash need a character-by-character check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmevel.Core.FileSearch
{
    internal class SearchStatistics
    {
        public IReadOnlyDictionary<string, ulong> ExtensionCounts { get; set; }
        public IReadOnlyDictionary<string, ulong> FolderCounts { get; set; }
        public ulong TotalSize { get; set; }
        public ulong FileCount { get; set; }
    }

    public class FileExtensionFilter
    {
        private string _extensions;
        private readonly Dictionary<long, List<string>> _hashToExts = new Dictionary<long, List<string>>();

        public FileExtensionFilter(string extensions)
        {
            Extensions = extensions;
            // Entries are lowercased, trimmed and stripped of leading dots, so " .TXT" is stored
            // as "txt". An empty entry, for example from a trailing ';', is stored as "" with hash
            // 0.
            foreach (var ext in extensions.ToLowerInvariant().Split(';').Select(e => e.Trim().TrimStart('.')))
            {
                long hash = 0;
                // Characters are folded from last to first so the value equals the one
                // ContainsExtension builds while scanning backwards. For "txt" the steps are 116,
                // then 116*131+120=15316, then 15316*131+116=2006512.
                for (int i = ext.Length - 1; i >= 0; i--)
                    hash = hash * 131 + ext[i];
                if (!_hashToExts.TryGetValue(hash, out var list))
                {
                    list = new List<string>();
                    _hashToExts[hash] = list;
                }
                list.Add(ext);
            }
        }

        public string Extensions { get => _extensions; set => _extensions = value; }

        public bool ContainsExtension(Zenmevel.Common.IStringPiece fileName)
        {
            long hash = 0;
            int extStart = -1;
            for (int i = fileName.Length - 1; i >= 0; i--)
            {
                var c = fileName[i];
                // The scan stops at the last dot, so for "a.tar.gz" only "gz" is hashed. A name
                // ending in '.' hashes nothing and matches only a stored empty entry.
                if (c == '.') { extStart = i + 1; break; }
                hash = hash * 131 + char.ToLowerInvariant(c);
            }
            if (extStart < 0)
                return false;

            if (!_hashToExts.TryGetValue(hash, out var candidates))
                return false;

            foreach (var ext in candidates)
            {
                if (ext.Length != fileName.Length - extStart) continue;
                bool match = true;
                for (int i = 0; i < ext.Length; i++)
                {
                    if (char.ToLowerInvariant(fileName[extStart + i]) != ext[i]) { match = false; break; }
                }
                if (match) return true;
            }
            return false;
        }

    }
}
