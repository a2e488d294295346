/*
 * Models file and folder search results and collapses duplicates. FileSystemSearchItem holds one
 * result, built either from a path database result or from explicit values. PathItemMerger keys
 * each item by its lower-cased path and, for keyword items, by each lower-cased keyword. Register
 * gathers every stored item that shares any of those keys and folds them into one instance with
 * Merge. Every key of the new item and of the absorbed items then points at that instance, and
 * Items yields each merged instance once.
 */
using Zenmevel.Common;
using Zenmevel.Core.History;
using System;
using System.Threading.Tasks;
using Zenmevel.Common.StringMatcher;
using System.Collections.Generic;
using System.Linq;

namespace Zenmevel.Core.Search
{
    class FileSystemSearchItem : SearchItemBase, IPathItem, IMatcherHolder, IRankedSearchItem
    {
        private bool _hasCustomDisplayName;
        private string _displayName;
        private readonly string _path;
        private readonly bool _isFolder;
        private string _usedKeyword;

        public FileSystemSearchItem(string path, bool isFolder, string displayName, string usedKeyword)
        {
            _path = path;
            _isFolder = isFolder;
            DisplayName = displayName;
            UsedKeyword = usedKeyword;
            // Values passed in directly count as a custom display name; the constructor below
            // resets this flag after chaining here.
            _hasCustomDisplayName = true;
        }

        public FileSystemSearchItem(PathDbSearchResult result, string usedKeyword) :
            this(result.Path, result.IsFolder, result.FileName, usedKeyword)
        {
            // Here the display name is only the file name, so Merge will not let it overwrite
            // another item's name.
            _hasCustomDisplayName = false;

            Size = result.Size;
            DateModified = result.DateModified;
            MatchScore = result.MatchScore;
            CombinedScore = result.CombinedScore;
            InPriorFolder = result.InPriorFolder;
            IndexerType = result.IndexerType;
            IsDeleted = result.IsDeleted;
        }

        public bool HasCustomDisplayName => _hasCustomDisplayName;

        public string DisplayName { get => _displayName; set => _displayName = value; }
        public string Path => _path;
        public bool IsFolder => _isFolder;
        public string UsedKeyword { get => _usedKeyword; set => _usedKeyword = value; }

        public IStringMatcher StringMatcher { get; set; }
        IStringMatcher IMatcherHolder.Matcher => StringMatcher;
        public string SecondaryText { get; set; }

        public ulong? Size { get; set; }
        public DateTime DateModified { get; set; }

        /// <summary>
        /// Defaults to 1, so an item without a computed score still ranks at 1 through
        /// IRankedSearchItem.Rank.
        /// </summary>
        public int MatchScore { get; set; } = 1;
        int IRankedSearchItem.Rank => MatchScore;

        public ulong CombinedScore { get; set; }
        public bool InPriorFolder { get; set; }

        public IndexerType? IndexerType { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Builds a copy with IsDeleted set to true and leaves this item unchanged; the string
        /// matcher reference is shared, not copied.
        /// </summary>
        internal FileSystemSearchItem CloneAsDeleted()
        {
            return new FileSystemSearchItem(Path, IsFolder, DisplayName, UsedKeyword)
            {
                _hasCustomDisplayName = _hasCustomDisplayName,
                StringMatcher = StringMatcher,
                SecondaryText = SecondaryText,
                Size = Size,
                DateModified = DateModified,
                MatchScore = MatchScore,
                CombinedScore = CombinedScore,
                InPriorFolder = InPriorFolder,
                IndexerType = IndexerType,
                IsDeleted = true
            };
        }

        public override HistoryKey GetHistoryKey()
        {
            // The Id is lower-cased, so paths that differ only in case share one history entry.
            return new HistoryKey
            {
                Type = "FileSearch",
                Id = Path.ToLowerInvariant(),
                UsedKeyword = UsedKeyword
            };
        }

        public Task<string> GetPath()
        {
            return Task.FromResult(Path);
        }
    }

    class PathItemMerger
    {
        /// <summary>
        /// Several keys can map to the same instance, which is why Items applies Distinct.
        /// </summary>
        private readonly Dictionary<string, FileSystemSearchItem> _resultsDict = new Dictionary<string, FileSystemSearchItem>();

        public void Register(FileSystemSearchItem sr)
        {
            // For example, a keyword item with path C:\Docs and keyword Docs yields the keys
            // "c:\docs" and "docs".
            var normalizedPaths = GetAllNeighboringPaths(sr).ToList();
            // Distinct is needed because two keys may resolve to the same stored item.
            var existingResults = normalizedPaths.Select(Find).Where(r => r != null).Distinct().ToList();
            // Merge changes and returns whichever item wins, so the result can be an existing item
            // rather than sr.
            var merged = existingResults.Aggregate(sr, Merge);

            // Keys of the absorbed items are also re-pointed, so none of them still maps to an
            // item that lost the merge.
            foreach (var normalizedPath in normalizedPaths.Concat(existingResults.SelectMany(GetAllNeighboringPaths)))
            {
                _resultsDict[normalizedPath] = merged;
            }
        }

        public void Remove(string path)
        {
            // Drops every key derived from the found item: its path and, if it is a
            // KeywordSearchItem, its keywords.
            if (_resultsDict.TryGetValue(Normalize(path), out var divergentResult))
            {
                foreach (var neighboringPath in GetAllNeighboringPaths(divergentResult).ToList())
                {
                    _resultsDict.Remove(neighboringPath);
                }
            }
        }

        public IEnumerable<FileSystemSearchItem> Items => _resultsDict.Values.Distinct();

        /// <summary>
        /// ShouldMergeResult(y, x) being true means y is kept and x's data flows into it; the kept
        /// item is changed in place.
        /// </summary>
        private static FileSystemSearchItem Merge(FileSystemSearchItem x, FileSystemSearchItem y)
        {
            var sr1 = x;
            var sr2 = y;
            if (ShouldMergeResult(y, x))
            {
                sr1 = y;
                sr2 = x;
            }

            // A custom name from the losing item replaces the kept item's name, even if the kept
            // item also has one.
            if (sr2.HasCustomDisplayName)
            {
                sr1.DisplayName = sr2.DisplayName;
            }

            // Keyword and indexer type are copied over only when the kept item lacks them.
            if (sr1.UsedKeyword == null)
            {
                sr1.UsedKeyword = sr2.UsedKeyword;
            }

            if (!sr1.IndexerType.HasValue)
            {
                sr1.IndexerType = sr2.IndexerType;
            }

            // The later modification date wins.
            if (sr2.DateModified > sr1.DateModified)
            {
                sr1.DateModified = sr2.DateModified;
            }

            // For example, scores 3 and 7 give 7, and InPriorFolder becomes true if either item
            // has it set.
            sr1.MatchScore = Math.Max(sr1.MatchScore, sr2.MatchScore);
            sr1.InPriorFolder |= sr2.InPriorFolder;

            return sr1;
        }

        private static bool ShouldMergeResult(FileSystemSearchItem interest, FileSystemSearchItem @new)
        {
            if (interest is KeywordSearchItem &&
                !(@new is KeywordSearchItem))
            {
                return true;
            }

            if (!(interest is KeywordSearchItem)
                && @new is KeywordSearchItem)
            {
                return false;
            }

            if (interest is AutoCompletionSearchItem) return true;

            if (@new is AutoCompletionSearchItem) return false;

            if (interest != null && (interest is IKeywordAutoCompletion || interest is IKeyedSearchItem))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lazy iterator: the path comes first, then each keyword of a KeywordSearchItem, all
        /// lower-cased.
        /// </summary>
        private static IEnumerable<string> GetAllNeighboringPaths(FileSystemSearchItem sr)
        {
            var normalizedPath = Normalize(sr.Path);
            yield return normalizedPath;

            if (!(sr is KeywordSearchItem keywordItem)) yield break;

            foreach (var keyword in keywordItem.Keywords)
            {
                yield return Normalize(keyword);
            }
        }

        private static string Normalize(string path)
        {
            // Lower-cases without regard to culture, so lookups ignore case; a null path throws.
            return path.ToLowerInvariant();
        }

        private FileSystemSearchItem Find(string normalizedPath)
        {
            // Returns null on a miss, and Register filters these nulls out.
            if (!_resultsDict.TryGetValue(normalizedPath, out var result))
            {
                return null;
            }

            return result;
        }
    }
}
