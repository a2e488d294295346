using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using Zenmevel.Common;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.Recommendations;

namespace Zenmevel.Core.PathRules
{
    /// <summary>
    /// How the path rules see one path: blocked by the fixed system rules, excluded by the user from
    /// recommendations, or ignored by the file search priorities.
    /// </summary>
    internal struct PathRuleMatch
    {
        public bool IsBlocked;
        public bool IsExcluded;
        public bool IsIgnored;
    }

    /// <summary>
    /// Matches paths against the rules as the settings hold them now.
    /// </summary>
    internal sealed class PathRuleMatcher
    {
        readonly FileSearchSettings _fileSearch;
        readonly RecommendationSettings _recommendations;
        readonly ConcurrentDictionary<string, Regex> _regexes = new ConcurrentDictionary<string, Regex>(StringComparer.Ordinal);

        public PathRuleMatcher(FileSearchSettings fileSearch, RecommendationSettings recommendations)
        {
            _fileSearch = fileSearch;
            _recommendations = recommendations;
        }

        public PathRuleMatch Match(string path, bool isFolder)
        {
            return new PathRuleMatch
            {
                IsBlocked = SystemPathRules.IsExcluded(path),
                IsExcluded = _recommendations != null && _recommendations.IsExcluded(path),
                IsIgnored = IsPathExcluded(path, isFolder)
            };
        }

        /// <summary>
        /// True when the file search settings give the path, or a folder holding it, the Ignored priority.
        /// </summary>
        public bool IsPathExcluded(string path, bool isFolder)
        {
            if (_fileSearch == null || string.IsNullOrEmpty(path))
                return false;

            if (_fileSearch.FolderPriorities?.Any(f => f?.Priority == DiskSearchPriority.Ignored && PathHelper.IsSameOrChildPath(path, f.Folder)) == true)
                return true;

            var name = path.TrimEnd('\\').Substring(path.TrimEnd('\\').LastIndexOf('\\') + 1);
            return _fileSearch.FileNamePriorities?.Any(f =>
                f?.Priority == DiskSearchPriority.Ignored &&
                (isFolder ? f.ApplyToFolders : f.ApplyToFiles) &&
                GetRegex(f.Regex)?.IsMatch(name) == true) == true;
        }

        Regex GetRegex(string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
                return null;
            return _regexes.GetOrAdd(pattern, p =>
            {
                try
                {
                    return new Regex(p, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                }
                catch (ArgumentException)
                {
                    return null;
                }
            });
        }
    }

    /// <summary>
    /// The path rules of the file search and recommendation settings, shared by the history and
    /// the recommendations.
    /// </summary>
    internal sealed class PathRuleService
    {
        public PathRuleService(FileSearchSettings fileSearchSettings, RecommendationSettings recommendationSettings)
        {
            Rules = new PathRuleMatcher(fileSearchSettings, recommendationSettings);
        }

        public PathRuleMatcher Rules { get; }

        /// <summary>
        /// The matcher the history applies to every item it lists.
        /// </summary>
        public PathRuleMatcher HistoryCache => Rules;
    }
}
