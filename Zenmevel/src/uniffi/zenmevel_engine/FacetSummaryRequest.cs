/*
 * Holds one immutable search query made of an id, an optional name, an optional item list, an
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
        private readonly ulong id;
        private readonly string? name;
        private readonly List<FacetGroup>? items;
        private readonly FacetFilter? filter;
        private readonly bool enabled;

        /// <summary>
        /// Only id is required; any omitted argument leaves name, items and filter null and enabled
        /// false.
        /// </summary>
        public FacetSummaryRequest(ulong id, string? name = default, List<FacetGroup>? items = default, FacetFilter? filter = default, bool enabled = default) {
            this.id = id;
            this.name = name;
            this.items = items;
            this.filter = filter;
            this.enabled = enabled;
        }

        #region Equality

        /// <summary>
        /// Equals and GetHashCode both fold this value in, so an instance of a subclass that
        /// overrides it never equals a plain FacetSummaryRequest, even when every field matches.
        /// </summary>
        protected virtual Type EqualityType => typeof(FacetSummaryRequest);

        public ulong Id { get => id; init => id = value; }
        public string? Name { get => name; init => name = value; }
        public List<FacetGroup>? Items { get => items; init => items = value; }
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
            builder.Append("Timestamp = "); builder.Append((object)Id);
            // A null Name appends nothing, so nothing follows the equals sign.
            builder.Append(", "); builder.Append("StorageId = "); builder.Append((object?)Name);
            // List<T> does not override ToString, so this prints the list's type name rather than
            // its entries.
            builder.Append(", "); builder.Append("Data = "); builder.Append((object?)Items);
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
            // hash, so the field order matters; a null Name or Items contributes 0.
            hashCode = (hashCode*-1521134295) + EqualityComparer<ulong>.Default.GetHashCode(Id);
            hashCode = (hashCode*-1521134295) + EqualityComparer<string?>.Default.GetHashCode(Name);
            hashCode = (hashCode*-1521134295) + EqualityComparer<List<FacetGroup>?>.Default.GetHashCode(Items);
            hashCode = (hashCode*-1521134295) + EqualityComparer<FacetFilter?>.Default.GetHashCode(Filter);
            hashCode = (hashCode*-1521134295) + EqualityComparer<bool>.Default.GetHashCode(Enabled);
            return hashCode;
        }

        public override bool Equals(object? obj) {
            return Equals(obj as FacetSummaryRequest);
        }

        /// <summary>
        /// Items is compared by reference, because List&lt;T&gt; keeps Object.Equals, so two
        /// queries are equal only when they hold the very same list instance; how Filter compares
        /// depends on FacetFilter's own Equals.
        /// </summary>
        public virtual bool Equals(FacetSummaryRequest? other) {
            return ((object?) this == other) || (other is not null &&
                EqualityType == other.EqualityType &&
                EqualityComparer<ulong>.Default.Equals(Id, other.Id) &&
                EqualityComparer<string?>.Default.Equals(Name, other.Name) &&
                EqualityComparer<List<FacetGroup>?>.Default.Equals(Items, other.Items) &&
                EqualityComparer<FacetFilter?>.Default.Equals(Filter, other.Filter) &&
                EqualityComparer<bool>.Default.Equals(Enabled, other.Enabled));
        }
        /// <summary>
        /// The copy is shallow: it shares the Items list and the Filter object with the original,
        /// so adding to the list through one query shows in the other.
        /// </summary>
        public virtual FacetSummaryRequest Clone() {
            return new FacetSummaryRequest(this);
        }
        protected FacetSummaryRequest(FacetSummaryRequest original) {
            id = original.id;
            name = original.name;
            items = original.items;
            filter = original.filter;
            enabled = original.enabled;
        }
        /// <summary>
        /// Lets callers write var (id, name, items, filter, enabled) = query; the outputs come in
        /// constructor order.
        /// </summary>
        public void Deconstruct(out ulong id, out string? name, out List<FacetGroup>? items, out FacetFilter? filter, out bool enabled) {
            id = this.Id;
            name = this.Name;
            items = this.Items;
            filter = this.Filter;
            enabled = this.Enabled;
        }
        #endregion
    }
}
