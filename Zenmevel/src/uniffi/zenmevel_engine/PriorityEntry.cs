/*
 * Holds a Priority level, a label and two independent flags, pinned and hidden, as an immutable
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
        private readonly string label;
        private readonly bool isPinned;
        private readonly bool isHidden;

        /// <summary>
        /// The two flags are stored independently, so the shown code accepts an entry that is both
        /// pinned and hidden.
        /// </summary>
        public PriorityEntry(Priority level, string label, bool isPinned, bool isHidden) {
            this.level = level;
            this.label = label;
            this.isPinned = isPinned;
            this.isHidden = isHidden;
        }

        #region Equality

        /// <summary>
        /// A subclass that overrides this never equals or shares a hash pattern with a base entry,
        /// because both Equals and GetHashCode include it.
        /// </summary>
        protected virtual Type EqualityType => typeof(PriorityEntry);

        public Priority Level { get => level; init => level = value; }
        public string Label { get => label; init => label = value; }
        public bool IsPinned { get => isPinned; init => isPinned = value; }
        public bool IsHidden { get => isHidden; init => isHidden = value; }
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
            builder.Append(", "); builder.Append("Pattern = "); builder.Append((object)Label);
            // Booleans print as True or False.
            builder.Append(", "); builder.Append("CaseInsensitive = "); builder.Append((object)IsPinned);
            builder.Append(", "); builder.Append("EnableCustomCase = "); builder.Append((object)IsHidden);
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
        /// bool hashes to 1 for true and 0 for false, so flipping IsHidden alone changes the final
        /// hash by exactly one, and flipping IsPinned alone changes it by the multiplier.
        /// </summary>
        public override int GetHashCode() {
            var hashCode = EqualityComparer<Type>.Default.GetHashCode(EqualityType);
            hashCode = (hashCode*-1521134295) + EqualityComparer<Priority>.Default.GetHashCode(Level);
            hashCode = (hashCode*-1521134295) + EqualityComparer<string>.Default.GetHashCode(Label);
            hashCode = (hashCode*-1521134295) + EqualityComparer<bool>.Default.GetHashCode(IsPinned);
            hashCode = (hashCode*-1521134295) + EqualityComparer<bool>.Default.GetHashCode(IsHidden);
            return hashCode;
        }

        public override bool Equals(object? obj) {
            return Equals(obj as PriorityEntry);
        }

        /// <summary>
        /// The comparison stops at the first member that differs, in the order listed, so Level and
        /// Label are checked before the flags.
        /// </summary>
        public virtual bool Equals(PriorityEntry? other) {
            return ((object?) this == other) || (other is not null &&
                EqualityType == other.EqualityType &&
                EqualityComparer<Priority>.Default.Equals(Level, other.Level) &&
                EqualityComparer<string>.Default.Equals(Label, other.Label) &&
                EqualityComparer<bool>.Default.Equals(IsPinned, other.IsPinned) &&
                EqualityComparer<bool>.Default.Equals(IsHidden, other.IsHidden));
        }
        /// <summary>
        /// The copy shares the same label string and copies both flags by value; a subclass that
        /// overrides Clone keeps its own type.
        /// </summary>
        public virtual PriorityEntry Clone() {
            return new PriorityEntry(this);
        }
        protected PriorityEntry(PriorityEntry original) {
            level = original.level;
            label = original.label;
            isPinned = original.isPinned;
            isHidden = original.isHidden;
        }
        /// <summary>
        /// Outputs follow constructor order, so var (l, s, p, h) = e; new PriorityEntry(l, s, p, h)
        /// rebuilds an entry equal to e when e is exactly a PriorityEntry.
        /// </summary>
        public void Deconstruct(out Priority level, out string label, out bool isPinned, out bool isHidden) {
            level = this.Level;
            label = this.Label;
            isPinned = this.IsPinned;
            isHidden = this.IsHidden;
        }
        #endregion
    }
}
