/*
 * Pairs a Priority level with a folder path and gives the pair value equality, copying,
 * deconstruction and a printed form. The printed form takes its fixed pieces from StringResources
 * lookups by numeric id. Equals, GetHashCode and the == operators all check EqualityType and then
 * Level and Folder in the same order, so equal notes always hash alike.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#pragma warning disable 105
using System.Linq;
#pragma warning restore 105
namespace uniffi.zenmevel_engine {
    internal class PriorityNote : System.IEquatable<PriorityNote> {
        private readonly Priority level;
        private readonly string folder;

        public PriorityNote(Priority level, string folder) {
            this.level = level;
            this.folder = folder;
        }

        #region Equality

        /// <summary>
        /// Both Equals and GetHashCode include this value, so a subclass that overrides it never
        /// equals a plain PriorityNote.
        /// </summary>
        protected virtual Type EqualityType => typeof(PriorityNote);

        public Priority Level { get => level; init => level = value; }
        public string Folder { get => folder; init => folder = value; }
        /// <summary>
        /// The leading label, the opening fragment and the member labels come from StringResources
        /// by id, so the printed text depends on that table; only the trailing space and the
        /// closing brace are written here.
        /// </summary>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(StringResources.GetString(24376));
            sb.Append(StringResources.GetString(24365));
            if (AppendMembers(sb)) {
                sb.Append(" ");
            }
            sb.Append('}');
            return sb.ToString();
        }

        protected virtual bool AppendMembers(System.Text.StringBuilder builder) {
            // Throws InsufficientExecutionStackException instead of overflowing when printing
            // recurses too deeply.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append(StringResources.GetString(24328)); builder.Append((object)Level);
            // Folder is appended as is, between the fragments that StringResources returns.
            builder.Append(StringResources.GetString(24442)); builder.Append((object)Folder);
            return true;
        }
        #endregion

        #region Equatable

        /// <summary>
        /// The reference check handles two nulls; with only one side null, the result is false.
        /// </summary>
        public static bool operator ==(PriorityNote? left, PriorityNote? right) {
            return ((object?) left == right) || (left?.Equals(right) == true);
        }

        public static bool operator !=(PriorityNote? left, PriorityNote? right) {
            return !(left == right);
        }

        public override int GetHashCode() {
            var hashCode = EqualityComparer<Type>.Default.GetHashCode(EqualityType);
            hashCode = (hashCode*-1521134295) + EqualityComparer<Priority>.Default.GetHashCode(Level);
            // The string hash is content-based and case-sensitive, which matches the ordinal
            // comparison in Equals.
            hashCode = (hashCode*-1521134295) + EqualityComparer<string>.Default.GetHashCode(Folder);
            return hashCode;
        }

        public override bool Equals(object? obj) {
            return Equals(obj as PriorityNote);
        }

        public virtual bool Equals(PriorityNote? other) {
            return ((object?) this == other) || (other is not null &&
                EqualityType == other.EqualityType &&
                EqualityComparer<Priority>.Default.Equals(Level, other.Level) &&
                EqualityComparer<string>.Default.Equals(Folder, other.Folder));
        }
        /// <summary>
        /// The copy shares the immutable Folder string, and a subclass that overrides Clone keeps its
        /// runtime type.
        /// </summary>
        public virtual PriorityNote Clone() {
            return new PriorityNote(this);
        }
        protected PriorityNote(PriorityNote original) {
            level = original.level;
            folder = original.folder;
        }
        /// <summary>
        /// Outputs follow constructor order: level, then folder.
        /// </summary>
        public void Deconstruct(out Priority level, out string folder) {
            level = this.Level;
            folder = this.Folder;
        }
        #endregion
    }
}
