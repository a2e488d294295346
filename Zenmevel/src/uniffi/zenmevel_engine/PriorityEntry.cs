/*
 * Holds a Priority level, a name pattern and two independent flags, for folders and files, as an immutable
 * value with equality, copying, deconstruction and a printed form. Equals, GetHashCode and the ==
 * operators compare EqualityType and then the four fields in one fixed order, so they stay
 * consistent. Clone copies through the protected copy constructor, and ToString prints through
 * AppendMembers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#pragma warning disable 105
using System.Linq;
#pragma warning restore 105
namespace uniffi.zenmevel_engine {
    internal class PriorityEntry : System.IEquatable<PriorityEntry> {
        private readonly Priority level;
        private readonly string pattern;
        private readonly bool applyToFolders;
        private readonly bool applyToFiles;

        /// <summary>
        /// The two flags are stored independently, so the shown code accepts an entry that is both
        /// for folders and for files.
        /// </summary>
        public PriorityEntry(Priority level, string pattern, bool applyToFolders, bool applyToFiles) {
            this.level = level;
            this.pattern = pattern;
            this.applyToFolders = applyToFolders;
            this.applyToFiles = applyToFiles;
        }

        #region Equality

        /// <summary>
        /// A subclass that overrides this never equals or shares a hash pattern with a base entry,
        /// because both Equals and GetHashCode include it.
        /// </summary>
        protected virtual Type EqualityType => typeof(PriorityEntry);

        public Priority Level { get => level; init => level = value; }
        public string Pattern { get => pattern; init => pattern = value; }
        public bool ApplyToFolders { get => applyToFolders; init => applyToFolders = value; }
        public bool ApplyToFiles { get => applyToFiles; init => applyToFiles = value; }
        /// <summary>
        /// Prints a label and then the four members inside braces, with a space before the closing
        /// brace because AppendMembers returns true.
        /// </summary>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("ExactMatch");
            sb.Append(" { ");
            if (AppendMembers(sb)) {
                sb.Append(" ");
            }
            sb.Append('}');
            return sb.ToString();
        }

        protected virtual bool AppendMembers(System.Text.StringBuilder builder) {
            RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append("Priority = "); builder.Append((object)Level);
            builder.Append(", "); builder.Append("Pattern = "); builder.Append((object)Pattern);
            // Booleans print as True or False.
            builder.Append(", "); builder.Append("CaseInsensitive = "); builder.Append((object)ApplyToFolders);
            builder.Append(", "); builder.Append("EnableCustomCase = "); builder.Append((object)ApplyToFiles);
            return true;
        }
        #endregion

        #region Equatable

        public static bool operator ==(PriorityEntry? left, PriorityEntry? right) {
            return ((object?) left == right) || (left?.Equals(right) == true);
        }

        public static bool operator !=(PriorityEntry? left, PriorityEntry? right) {
            return !(left == right);
        }

        /// <summary>
        /// bool hashes to 1 for true and 0 for false, so flipping ApplyToFiles alone changes the final
        /// hash by exactly one, and flipping ApplyToFolders alone changes it by the multiplier.
        /// </summary>
        public override int GetHashCode() {
            var hashCode = EqualityComparer<Type>.Default.GetHashCode(EqualityType);
            hashCode = (hashCode*-1521134295) + EqualityComparer<Priority>.Default.GetHashCode(Level);
            hashCode = (hashCode*-1521134295) + EqualityComparer<string>.Default.GetHashCode(Pattern);
            hashCode = (hashCode*-1521134295) + EqualityComparer<bool>.Default.GetHashCode(ApplyToFolders);
            hashCode = (hashCode*-1521134295) + EqualityComparer<bool>.Default.GetHashCode(ApplyToFiles);
            return hashCode;
        }

        public override bool Equals(object? obj) {
            return Equals(obj as PriorityEntry);
        }

        /// <summary>
        /// The comparison stops at the first member that differs, in the order listed, so Level and
        /// Pattern are checked before the flags.
        /// </summary>
        public virtual bool Equals(PriorityEntry? other) {
            return ((object?) this == other) || (other is not null &&
                EqualityType == other.EqualityType &&
                EqualityComparer<Priority>.Default.Equals(Level, other.Level) &&
                EqualityComparer<string>.Default.Equals(Pattern, other.Pattern) &&
                EqualityComparer<bool>.Default.Equals(ApplyToFolders, other.ApplyToFolders) &&
                EqualityComparer<bool>.Default.Equals(ApplyToFiles, other.ApplyToFiles));
        }
        /// <summary>
        /// The copy shares the same pattern string and copies both flags by value; a subclass that
        /// overrides Clone keeps its own type.
        /// </summary>
        public virtual PriorityEntry Clone() {
            return new PriorityEntry(this);
        }
        protected PriorityEntry(PriorityEntry original) {
            level = original.level;
            pattern = original.pattern;
            applyToFolders = original.applyToFolders;
            applyToFiles = original.applyToFiles;
        }
        /// <summary>
        /// Outputs follow constructor order, so var (l, s, p, h) = e; new PriorityEntry(l, s, p, h)
        /// rebuilds an entry equal to e when e is exactly a PriorityEntry.
        /// </summary>
        public void Deconstruct(out Priority level, out string pattern, out bool applyToFolders, out bool applyToFiles) {
            level = this.Level;
            pattern = this.Pattern;
            applyToFolders = this.ApplyToFolders;
            applyToFiles = this.ApplyToFiles;
        }
        #endregion
    }
}
