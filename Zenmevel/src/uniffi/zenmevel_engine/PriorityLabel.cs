/*
 * Pairs a Priority level with a text label and gives the pair value equality, copying,
 * deconstruction and a printed form. Equals, the == operators and GetHashCode all check
 * EqualityType first and then Level and Label in order, so equal values always hash alike.
 * ToString delegates the member text to AppendMembers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#pragma warning disable 105
using System.Linq;
#pragma warning restore 105
namespace uniffi.zenmevel_engine {
    internal class PriorityLabel : System.IEquatable<PriorityLabel> {
        private readonly Priority level;
        private readonly string label;

        public PriorityLabel(Priority level, string label) {
            this.level = level;
            this.label = label;
        }

        #region Equality

        /// <summary>
        /// Both Equals and GetHashCode include this value, so an instance of a subclass that
        /// overrides it never equals a plain PriorityLabel.
        /// </summary>
        protected virtual Type EqualityType => typeof(PriorityLabel);

        public Priority Level { get => level; init => level = value; }
        public string Label { get => label; init => label = value; }
        /// <summary>
        /// The result is a label, then the members inside braces, with a space after the opening
        /// brace and, because AppendMembers returns true, another before the closing one.
        /// </summary>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("SemanticMatch");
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
            // Label is written as is, without quotes.
            builder.Append(", "); builder.Append("Pattern = "); builder.Append((object)Label);
            return true;
        }
        #endregion

        #region Equatable

        public static bool operator ==(PriorityLabel? left, PriorityLabel? right) {
            return ((object?) left == right) || (left?.Equals(right) == true);
        }

        public static bool operator !=(PriorityLabel? left, PriorityLabel? right) {
            return !(left == right);
        }

        public override int GetHashCode() {
            var hashCode = EqualityComparer<Type>.Default.GetHashCode(EqualityType);
            hashCode = (hashCode*-1521134295) + EqualityComparer<Priority>.Default.GetHashCode(Level);
            // The default string comparer hashes by content, using ordinal and case-sensitive
            // rules, which matches the comparison in Equals.
            hashCode = (hashCode*-1521134295) + EqualityComparer<string>.Default.GetHashCode(Label);
            return hashCode;
        }

        public override bool Equals(object? obj) {
            return Equals(obj as PriorityLabel);
        }

        public virtual bool Equals(PriorityLabel? other) {
            // Labels that differ only in letter case are not equal, because the default string
            // comparer is ordinal.
            return ((object?) this == other) || (other is not null &&
                EqualityType == other.EqualityType &&
                EqualityComparer<Priority>.Default.Equals(Level, other.Level) &&
                EqualityComparer<string>.Default.Equals(Label, other.Label));
        }
        /// <summary>
        /// Label strings are immutable, so sharing one between the original and the copy cannot let
        /// a change to one reach the other.
        /// </summary>
        public virtual PriorityLabel Clone() {
            return new PriorityLabel(this);
        }
        protected PriorityLabel(PriorityLabel original) {
            level = original.level;
            label = original.label;
        }
        /// <summary>
        /// Outputs follow constructor order: level, then label.
        /// </summary>
        public void Deconstruct(out Priority level, out string label) {
            level = this.Level;
            label = this.Label;
        }
        #endregion
    }
}
