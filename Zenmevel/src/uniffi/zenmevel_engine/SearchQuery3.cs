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
    internal class SearchQuery3 : System.IEquatable<SearchQuery3> {
        private readonly ulong id;
        private readonly string? name;
        private readonly List<NamedPair>? items;
        private readonly FiveFieldRecord? filter;
        private readonly bool enabled;

        /// <summary>
        /// Only id is required; any omitted argument leaves name, items and filter null and enabled
        /// false.
        /// </summary>
        public SearchQuery3(ulong id, string? name = default, List<NamedPair>? items = default, FiveFieldRecord? filter = default, bool enabled = default) {
            this.id = id;
            this.name = name;
            this.items = items;
            this.filter = filter;
            this.enabled = enabled;
        }

        #region Equality

        /// <summary>
        /// Equals and GetHashCode both fold this value in, so an instance of a subclass that
        /// overrides it never equals a plain SearchQuery3, even when every field matches.
        /// </summary>
        protected virtual Type EqualityType => typeof(SearchQuery3);

        public ulong Id { get => id; init => id = value; }
        public string? Name { get => name; init => name = value; }
        public List<NamedPair>? Items { get => items; init => items = value; }
        public FiveFieldRecord? Filter { get => filter; init => filter = value; }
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
        public static bool operator ==(SearchQuery3? left, SearchQuery3? right) {
            return ((object?) left == right) || (left?.Equals(right) == true);
        }

        public static bool operator !=(SearchQuery3? left, SearchQuery3? right) {
            return !(left == right);
        }

        public override int GetHashCode() {
            var hashCode = EqualityComparer<Type>.Default.GetHashCode(EqualityType);
            // Each step multiplies the running value by a fixed constant and adds the next field's
            // hash, so the field order matters; a null Name or Items contributes 0.
            hashCode = (hashCode*-1521134295) + EqualityComparer<ulong>.Default.GetHashCode(Id);
            hashCode = (hashCode*-1521134295) + EqualityComparer<string?>.Default.GetHashCode(Name);
            hashCode = (hashCode*-1521134295) + EqualityComparer<List<NamedPair>?>.Default.GetHashCode(Items);
            hashCode = (hashCode*-1521134295) + EqualityComparer<FiveFieldRecord?>.Default.GetHashCode(Filter);
            hashCode = (hashCode*-1521134295) + EqualityComparer<bool>.Default.GetHashCode(Enabled);
            return hashCode;
        }

        public override bool Equals(object? obj) {
            return Equals(obj as SearchQuery3);
        }

        /// <summary>
        /// Items is compared by reference, because List&lt;T&gt; keeps Object.Equals, so two
        /// queries are equal only when they hold the very same list instance; how Filter compares
        /// depends on FiveFieldRecord's own Equals.
        /// </summary>
        public virtual bool Equals(SearchQuery3? other) {
            return ((object?) this == other) || (other is not null &&
                EqualityType == other.EqualityType &&
                EqualityComparer<ulong>.Default.Equals(Id, other.Id) &&
                EqualityComparer<string?>.Default.Equals(Name, other.Name) &&
                EqualityComparer<List<NamedPair>?>.Default.Equals(Items, other.Items) &&
                EqualityComparer<FiveFieldRecord?>.Default.Equals(Filter, other.Filter) &&
                EqualityComparer<bool>.Default.Equals(Enabled, other.Enabled));
        }
        /// <summary>
        /// The copy is shallow: it shares the Items list and the Filter object with the original,
        /// so adding to the list through one query shows in the other.
        /// </summary>
        public virtual SearchQuery3 Clone() {
            return new SearchQuery3(this);
        }
        protected SearchQuery3(SearchQuery3 original) {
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
        public void Deconstruct(out ulong id, out string? name, out List<NamedPair>? items, out FiveFieldRecord? filter, out bool enabled) {
            id = this.Id;
            name = this.Name;
            items = this.Items;
            filter = this.Filter;
            enabled = this.Enabled;
        }
        #endregion
    }
}
