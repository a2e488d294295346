/*
 * Holds one immutable facet summary request made of a cursor, an optional request id, a group list, an
 * optional filter and an enabled flag, and gives it value semantics by hand. Fields are set once,
 * through the constructor, the init properties or the protected copy constructor that Clone uses.
 * Every other member reads them through the properties. Equals, GetHashCode and the == operators
 * all check EqualityType and then walk the fields in the same order, so they agree with one
 * another, and ToString builds its text from PrintMembers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

#pragma warning disable 105
using System.Linq;
#pragma warning restore 105
namespace uniffi.zenmevel_engine {
    internal class FacetSummaryRequest : System.IEquatable<FacetSummaryRequest> {
        private readonly ulong cursor;
        private readonly string? requestId;
        private readonly List<FacetGroup>? groups;
        private readonly FacetFilter? filter;
        private readonly bool enabled;

        /// <summary>
        /// Only cursor is required; any omitted argument leaves requestId, groups and filter null and enabled
        /// false.
        /// </summary>
        public FacetSummaryRequest(ulong cursor, string? requestId = default, List<FacetGroup>? groups = default, FacetFilter? filter = default, bool enabled = default) {
            this.cursor = cursor;
            this.requestId = requestId;
            this.groups = groups;
            this.filter = filter;
            this.enabled = enabled;
        }

        #region Equality

        /// <summary>
        /// Equals and GetHashCode both fold this value in, so an instance of a subclass that
        /// overrides it never equals a plain FacetSummaryRequest, even when every field matches.
        /// </summary>
        protected virtual Type EqualityType => typeof(FacetSummaryRequest);

        public ulong Cursor { get => cursor; init => cursor = value; }
        public string? RequestId { get => requestId; init => requestId = value; }
        public List<FacetGroup>? Groups { get => groups; init => groups = value; }
        public FacetFilter? Filter { get => filter; init => filter = value; }
        public bool Enabled { get => enabled; init => enabled = value; }
        /// <summary>
        /// The text is a type label followed by the members from PrintMembers inside braces, with a
        /// space on each side; the space before the closing brace appears only because PrintMembers
        /// returns true.
        /// </summary>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("NodeThumbnail");
            sb.Append(" { ");
            if (PrintMembers(sb)) {
                sb.Append(" ");
            }
            sb.Append('}');
            return sb.ToString();
        }

        protected virtual bool PrintMembers(System.Text.StringBuilder builder) {
            // Throws InsufficientExecutionStackException instead of overflowing the stack when
            // printing nested values recurses too deeply.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append("Timestamp = "); builder.Append((object)Cursor);
            // A null RequestId appends nothing, so nothing follows the equals sign.
            builder.Append(", "); builder.Append("StorageId = "); builder.Append((object?)RequestId);
            // List<T> does not override ToString, so this prints the list's type name rather than
            // its entries.
            builder.Append(", "); builder.Append("Data = "); builder.Append((object?)Groups);
            builder.Append(", "); builder.Append("Type = "); builder.Append((object?)Filter);
            builder.Append(", "); builder.Append("IsThumbnailUri = "); builder.Append((object)Enabled);
            return true;
        }
        #endregion

        #region Equatable

        /// <summary>
        /// The reference check covers the case where both sides are null; if only left is null,
        /// left?.Equals yields null, and comparing that to true gives false.
        /// </summary>
        public static bool operator ==(FacetSummaryRequest? left, FacetSummaryRequest? right) {
            return ((object?) left == right) || (left?.Equals(right) == true);
        }

        public static bool operator !=(FacetSummaryRequest? left, FacetSummaryRequest? right) {
            return !(left == right);
        }

        public override int GetHashCode() {
            var hashCode = EqualityComparer<Type>.Default.GetHashCode(EqualityType);
            // Each step multiplies the running value by a fixed constant and adds the next field's
            // hash, so the field order matters; a null RequestId or Groups contributes 0.
            hashCode = (hashCode*-1521134295) + EqualityComparer<ulong>.Default.GetHashCode(Cursor);
            hashCode = (hashCode*-1521134295) + EqualityComparer<string?>.Default.GetHashCode(RequestId);
            hashCode = (hashCode*-1521134295) + EqualityComparer<List<FacetGroup>?>.Default.GetHashCode(Groups);
            hashCode = (hashCode*-1521134295) + EqualityComparer<FacetFilter?>.Default.GetHashCode(Filter);
            hashCode = (hashCode*-1521134295) + EqualityComparer<bool>.Default.GetHashCode(Enabled);
            return hashCode;
        }

        public override bool Equals(object? obj) {
            return Equals(obj as FacetSummaryRequest);
        }

        /// <summary>
        /// Groups is compared by reference, because List&lt;T&gt; keeps Object.Equals, so two
        /// queries are equal only when they hold the very same list instance; how Filter compares
        /// depends on FacetFilter's own Equals.
        /// </summary>
        public virtual bool Equals(FacetSummaryRequest? other) {
            return ((object?) this == other) || (other is not null &&
                EqualityType == other.EqualityType &&
                EqualityComparer<ulong>.Default.Equals(Cursor, other.Cursor) &&
                EqualityComparer<string?>.Default.Equals(RequestId, other.RequestId) &&
                EqualityComparer<List<FacetGroup>?>.Default.Equals(Groups, other.Groups) &&
                EqualityComparer<FacetFilter?>.Default.Equals(Filter, other.Filter) &&
                EqualityComparer<bool>.Default.Equals(Enabled, other.Enabled));
        }
        /// <summary>
        /// The copy is shallow: it shares the Groups list and the Filter object with the original,
        /// so adding to the list through one query shows in the other.
        /// </summary>
        public virtual FacetSummaryRequest Clone() {
            return new FacetSummaryRequest(this);
        }
        protected FacetSummaryRequest(FacetSummaryRequest original) {
            cursor = original.cursor;
            requestId = original.requestId;
            groups = original.groups;
            filter = original.filter;
            enabled = original.enabled;
        }
        /// <summary>
        /// Lets callers write var (cursor, requestId, groups, filter, enabled) = query; the outputs come in
        /// constructor order.
        /// </summary>
        public void Deconstruct(out ulong cursor, out string? requestId, out List<FacetGroup>? groups, out FacetFilter? filter, out bool enabled) {
            cursor = this.Cursor;
            requestId = this.RequestId;
            groups = this.Groups;
            filter = this.Filter;
            enabled = this.Enabled;
        }
        #endregion
    }
}
