/*
 * Holds the filter settings for a file search and gives them value semantics. IsNoop reports
 * whether every filter is at its default. Equals compares both flags, the time bucket and both
 * lists. GetHashCode folds the same fields into one int, so equal sets hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmevel.Common
{
    public enum FacetTimeBucket
    {
        All,
        Last24Hours,
        LastWeek,
        LastMonth,
        LastYear,
        Older
    }

    public class FacetSearchFilters : IEquatable<FacetSearchFilters>
    {
        public FacetTimeBucket? TimeBucket { get; set; } = null;
        public bool IncludeFolders { get; set; } = true;
        public bool IncludeFiles { get; set; } = true;
        public List<string> Extensions { get; set; } = new List<string>();
        public List<string> OtherFilesExcluding { get; set; } = new List<string>();

        public bool IsNoop
        {
            get
            {
                return
                       IncludeFolders
                    && IncludeFiles
                    && Extensions.Count == 0
                    && OtherFilesExcluding.Count == 0
                    && (TimeBucket == null);
            }
        }

        public bool Equals(FacetSearchFilters other)
        {
            if (other == null)
                return false;

            // The lists must match in order, but letter case is ignored: ["JPG"] equals ["jpg"],
            // while ["a","b"] does not equal ["b","a"].
            return
                this.IncludeFolders == other.IncludeFolders
                && this.IncludeFiles == other.IncludeFiles
                && this.TimeBucket == other.TimeBucket
                && this.Extensions.SequenceEqual(other.Extensions, StringComparer.OrdinalIgnoreCase)
                && this.OtherFilesExcluding.SequenceEqual(other.OtherFilesExcluding, StringComparer.OrdinalIgnoreCase);

        }

        public override bool Equals(object obj) => Equals(obj as FacetSearchFilters);
        /// <summary>
        /// Only the list counts are hashed, so lists that are equal apart from case still hash the
        /// same. A null TimeBucket hashes like All. Example: both flags set and 3 extensions give
        /// 1|2|(3&lt;&lt;2) = 15, plus the bucket bits.
        /// </summary>
        public override int GetHashCode() =>
            (IncludeFolders ? 1 : 0) |
            (IncludeFiles ? 2 : 0) |
            (Extensions.Count << 2) |
            (OtherFilesExcluding.Count << 12) |
            ((int)(TimeBucket ?? FacetTimeBucket.All) << 22);
    }
}
