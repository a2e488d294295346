/*
 * Carries a session id, cursor, hit count, case and scope settings and a list of SearchHit hits, as
 * an immutable value object. The constructor and `init` accessors set the readonly fields once.
 * Equals, GetHashCode and the operators compare all six fields plus EqualityContract. The hits
 * list is compared and copied by reference, not by its contents. ToString frames PrintMembers
 * output with MessageCatalog labels.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace uniffi.zenmevel_engine {
    internal class SearchResultsPage: System.IEquatable<SearchResultsPage> {
        
        readonly string _sessionId;
        readonly ulong _cursor;
        readonly ulong _hitCount;
        readonly bool _caseSensitive;
        readonly string _scope;
        /// <summary>
        /// The reference is readonly but the List itself is not, so items added to or removed from
        /// it after construction show up through Hits.
        /// </summary>
        readonly List<SearchHit> _hits;

        /// <summary>
        /// Keeps the caller's list object itself, without copying its items, so the caller and this
        /// instance share it.
        /// </summary>
        public SearchResultsPage(string sessionId, ulong cursor, ulong hitCount, bool caseSensitive, string scope, List<SearchHit> hits) {
            this._sessionId = sessionId;
            this._cursor = cursor;
            this._hitCount = hitCount;
            this._caseSensitive = caseSensitive;
            this._scope = scope;
            this._hits = hits;
        }

        protected virtual Type EqualityContract {
            get {
                return typeof(SearchResultsPage);
            }
        }

        public string SessionId {
            get => _sessionId;
            init => _sessionId = value;
        }

        public ulong Cursor {
            get => _cursor;
            init => _cursor = value;
        }

        public ulong HitCount {
            get => _hitCount;
            init => _hitCount = value;
        }

        public bool CaseSensitive {
            get => _caseSensitive;
            init => _caseSensitive = value;
        }

        public string Scope {
            get => _scope;
            init => _scope = value;
        }

        public List<SearchHit> Hits {
            get => _hits;
            // Replacing Hits in an object initializer swaps in a different list object; it never
            // merges the items.
            init => _hits = value;
        }

        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(MessageCatalog.GetString(51230));
            builder.Append(MessageCatalog.GetString(51206));
            // PrintMembers here always returns true, so a space precedes the closing brace.
            if (PrintMembers(builder)) {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        protected virtual bool PrintMembers(System.Text.StringBuilder builder) {
            // Guards against stack exhaustion when members print other objects that print in turn.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append(MessageCatalog.GetString(51320));
            builder.Append($@"{SessionId}");
            builder.Append(MessageCatalog.GetString(51305));
            builder.Append($@"{Cursor}");
            builder.Append(MessageCatalog.GetString(51291));
            builder.Append($@"{HitCount}");
            builder.Append(MessageCatalog.GetString(51278));
            builder.Append($@"{CaseSensitive}");
            builder.Append(MessageCatalog.GetString(51627));
            builder.Append($@"{Scope}");
            builder.Append(MessageCatalog.GetString(51592));
            // List<T> does not override ToString, so this appends the list's type name rather than
            // its items.
            builder.Append($@"{Hits}");
            return true;
        }
        
        public static bool operator !=(SearchResultsPage left, SearchResultsPage right) => !(left == right);
        /// <summary>
        /// Null on both sides is equal; null on one side only is unequal.
        /// </summary>
        public static bool operator ==(SearchResultsPage left, SearchResultsPage right) {
            return ReferenceEquals(left, right)
                || (left is not null
                    && left.Equals(right));
        }

        public override int GetHashCode() {

            unchecked {
                var hash = EqualityComparer<Type>.Default.GetHashCode(EqualityContract);
                hash = (hash * -1521134295) + EqualityComparer<string>.Default.GetHashCode(SessionId);
                hash = (hash * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(Cursor);
                hash = (hash * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(HitCount);
                hash = (hash * -1521134295) + EqualityComparer<bool>.Default.GetHashCode(CaseSensitive);
                hash = (hash * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Scope);
                // The list hashes by identity, so two requests with distinct lists holding the
                // same items usually hash differently.
                hash = (hash * -1521134295) + EqualityComparer<List<SearchHit>>.Default.GetHashCode(Hits);
                return hash;
            }
        }

        public override bool Equals(object obj) {
            // Non-SearchResultsPage arguments turn into null through `as` and yield false.
            return this.Equals(obj as SearchResultsPage);
        }

        /// <summary>
        /// The final check compares the hits lists by reference: equal only if both hold the same
        /// list object, or both are null.
        /// </summary>
        public virtual bool Equals(SearchResultsPage obj) {
            return ReferenceEquals(this, obj)
                || (obj is not null
                    && EqualityContract == obj.EqualityContract
                    && EqualityComparer<string>.Default.Equals(this._sessionId, obj._sessionId)
                    && EqualityComparer<ulong>.Default.Equals(this._cursor, obj._cursor)
                    && EqualityComparer<ulong>.Default.Equals(this._hitCount, obj._hitCount)
                    && EqualityComparer<bool>.Default.Equals(this._caseSensitive, obj._caseSensitive)
                    && EqualityComparer<string>.Default.Equals(this._scope, obj._scope)
                    && EqualityComparer<List<SearchHit>>.Default.Equals(this._hits, obj._hits));
        }

        /// <summary>
        /// The copy shares the hits list with the original, so a change to the list through either
        /// one shows in both.
        /// </summary>
        public virtual SearchResultsPage Clone() {
            return new SearchResultsPage(this);
        }

        /// <summary>
        /// Copies field by field; _hits copies only the reference.
        /// </summary>
        protected SearchResultsPage(SearchResultsPage original) {
            this._sessionId = original._sessionId;
            this._cursor = original._cursor;
            this._hitCount = original._hitCount;
            this._caseSensitive = original._caseSensitive;
            this._scope = original._scope;
            this._hits = original._hits;
        }

        /// <summary>
        /// Deconstruction hands out the same list object that the instance holds, not a copy.
        /// </summary>
        public void Deconstruct(out string sessionId, out ulong cursor, out ulong hitCount, out bool caseSensitive, out string scope, out List<SearchHit> hits) {
            sessionId = this.SessionId;
            cursor = this.Cursor;
            hitCount = this.HitCount;
            caseSensitive = this.CaseSensitive;
            scope = this.Scope;
            hits = this.Hits;
        }
        
    }

}
