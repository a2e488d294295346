/*
 * Pairs a Priority level with a file attribute bit and gives the pair value equality, copying,
 * deconstruction and a printed form. Equals, GetHashCode and the == operators all compare
 * EqualityType first and then Level and Attribute in the same order, so the three stay consistent.
 * Clone builds its copy through the protected copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#pragma warning disable 105
using System.Linq;
#pragma warning restore 105
namespace uniffi.zenmevel_engine {
    internal class PriorityRank : System.IEquatable<PriorityRank> {
        private readonly Priority level;
        private readonly uint attribute;

        /// <summary>
        /// Any uint is accepted, including 0; neither argument is checked.
        /// </summary>
        public PriorityRank(Priority level, uint attribute) {
            this.level = level;
            this.attribute = attribute;
        }

        #region Equality

        /// <summary>
        /// Because this is part of both Equals and the hash, a subclass that overrides it never
        /// equals a base PriorityRank with the same level and attribute.
        /// </summary>
        protected virtual Type EqualityType => typeof(PriorityRank);

        public Priority Level { get => level; init => level = value; }
        public uint Attribute { get => attribute; init => attribute = value; }
        /// <summary>
        /// For an attribute of 3 the output ends in Rank = 3 }, with Level shown through its own
        /// ToString.
        /// </summary>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("Submatch");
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
            builder.Append(", "); builder.Append("Rank = "); builder.Append((object)Attribute);
            return true;
        }
        #endregion

        #region Equatable

        /// <summary>
        /// Two nulls are equal through the reference check; a null on only one side gives false.
        /// </summary>
        public static bool operator ==(PriorityRank? left, PriorityRank? right) {
            return ((object?) left == right) || (left?.Equals(right) == true);
        }

        public static bool operator !=(PriorityRank? left, PriorityRank? right) {
            return !(left == right);
        }

        public override int GetHashCode() {
            var hashCode = EqualityComparer<Type>.Default.GetHashCode(EqualityType);
            hashCode = (hashCode*-1521134295) + EqualityComparer<Priority>.Default.GetHashCode(Level);
            // uint hashes to its own bits, so two attributes that differ by one, with everything else
            // equal, give hashes that differ by one.
            hashCode = (hashCode*-1521134295) + EqualityComparer<uint>.Default.GetHashCode(Attribute);
            return hashCode;
        }

        public override bool Equals(object? obj) {
            return Equals(obj as PriorityRank);
        }

        public virtual bool Equals(PriorityRank? other) {
            return ((object?) this == other) || (other is not null &&
                EqualityType == other.EqualityType &&
                EqualityComparer<Priority>.Default.Equals(Level, other.Level) &&
                EqualityComparer<uint>.Default.Equals(Attribute, other.Attribute));
        }
        /// <summary>
        /// Clone is virtual, so a subclass that overrides it keeps its runtime type and its
        /// EqualityType in the copy.
        /// </summary>
        public virtual PriorityRank Clone() {
            return new PriorityRank(this);
        }
        protected PriorityRank(PriorityRank original) {
            level = original.level;
            attribute = original.attribute;
        }
        /// <summary>
        /// Outputs follow constructor order, so var (l, r) = x; new PriorityRank(l, r) rebuilds an
        /// equal value when x is exactly a PriorityRank.
        /// </summary>
        public void Deconstruct(out Priority level, out uint attribute) {
            level = this.Level;
            attribute = this.Attribute;
        }
        #endregion
    }
}
