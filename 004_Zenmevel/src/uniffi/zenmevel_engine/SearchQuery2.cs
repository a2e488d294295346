/*
 * Holds one set of search settings as an immutable value: every setting sits in a readonly field
 * that is written only by the public constructor, by an init accessor during object
 * initialization, or by the protected copy constructor behind Clone. Equality, hashing and
 * printing all walk the same nineteen fields in the same order, and EqualityContract is mixed in
 * so that two instances only match when their runtime types are the same. The list-valued settings
 * are held by reference, so copies share those lists and compare them by list identity, not by
 * contents. Deconstruct returns the fields in constructor-parameter order.
 */
namespace uniffi.zenmevel_engine;
/// <summary>
/// Equality is value-based over all fields, but the readonly modifier only freezes which list each
/// field points to. Anyone holding a list can still add or remove items, and that change is visible
/// through every instance sharing the list.
/// </summary>
internal class SearchQuery2 : System.IEquatable<uniffi.zenmevel_engine.SearchQuery2> {
    readonly string _pattern;
    /// <summary>
    /// The five List fields (path, name, attribute, extension and exclude-extension filters) are
    /// compared and hashed by reference through EqualityComparer&lt;List&lt;T&gt;&gt;.Default,
    /// because List&lt;T&gt; does not override Equals. Two queries built from separate lists with
    /// identical items are therefore unequal.
    /// </summary>
    readonly System.Collections.Generic.List<uniffi.zenmevel_engine.PathFilter> _pathFilters;
    readonly uniffi.zenmevel_engine.StringMatcherType _matchMode;
    /// <summary>
    /// A null value here and in the other ulong? limits means no value was supplied. Equals and
    /// GetHashCode treat two nulls as equal, and PrintMembers prints an empty string for null.
    /// </summary>
    readonly ulong? _maxResults;
    readonly System.Collections.Generic.List<string> _nameFilters;
    readonly System.Collections.Generic.List<uniffi.zenmevel_engine.AttributeFilter> _attributeFilters;
    readonly bool _includeHidden;
    readonly bool _followLinks;
    readonly ulong? _minSize;
    readonly ulong? _maxSize;
    readonly System.Collections.Generic.List<string> _fileExtensions;
    readonly System.Collections.Generic.List<string> _excludeExtensions;
    readonly ulong? _minModified;
    readonly ulong? _maxModified;
    readonly bool _sortDescending;
    readonly uniffi.zenmevel_engine.SortBy _sortField;
    readonly bool _includeFolders;
    readonly bool _caseSensitive;
    /// <summary>
    /// Scope may be null, which is the constructor default; equality then relies on the comparer's
    /// null handling, and PrintMembers appends nothing for it.
    /// </summary>
    readonly uniffi.zenmevel_engine.FiveFieldRecord _scope;
    /// <summary>
    /// Stores each argument exactly as given, with no validation. Null lists, a MinSize larger than
    /// MaxSize or an empty pattern are all accepted. The passed lists are kept rather than copied,
    /// so the caller's later edits show through. When omitted, caseSensitive is false and scope is
    /// null.
    /// </summary>
    public SearchQuery2(string pattern, System.Collections.Generic.List<uniffi.zenmevel_engine.PathFilter> pathFilters, uniffi.zenmevel_engine.StringMatcherType matchMode, ulong? maxResults, System.Collections.Generic.List<string> nameFilters, System.Collections.Generic.List<uniffi.zenmevel_engine.AttributeFilter> attributeFilters, bool includeHidden, bool followLinks, ulong? minSize, ulong? maxSize, System.Collections.Generic.List<string> fileExtensions, System.Collections.Generic.List<string> excludeExtensions, ulong? minModified, ulong? maxModified, bool sortDescending, uniffi.zenmevel_engine.SortBy sortField, bool includeFolders, bool caseSensitive = false, uniffi.zenmevel_engine.FiveFieldRecord scope = null) {
        this._pattern = pattern;
        this._pathFilters = pathFilters;
        this._matchMode = matchMode;
        this._maxResults = maxResults;
        this._nameFilters = nameFilters;
        this._attributeFilters = attributeFilters;
        this._includeHidden = includeHidden;
        this._followLinks = followLinks;
        this._minSize = minSize;
        this._maxSize = maxSize;
        this._fileExtensions = fileExtensions;
        this._excludeExtensions = excludeExtensions;
        this._minModified = minModified;
        this._maxModified = maxModified;
        this._sortDescending = sortDescending;
        this._sortField = sortField;
        this._includeFolders = includeFolders;
        this._caseSensitive = caseSensitive;
        this._scope = scope;
    }
    /// <summary>
    /// Used first in Equals and as the seed of GetHashCode. A subclass that overrides it to return
    /// its own type keeps a base instance and a derived instance with equal fields from comparing
    /// equal.
    /// </summary>
    protected virtual System.Type EqualityContract {
        get {
            return typeof(uniffi.zenmevel_engine.SearchQuery2);
        }
    }
    /// <summary>
    /// Each init accessor writes its readonly backing field and can only run during construction or
    /// in an object initializer, so every property can be set in `new SearchQuery2(...) { Pattern =
    /// p }` without the object becoming mutable afterwards.
    /// </summary>
    public string Pattern {
        get { return this._pattern; }
        init { this._pattern = value; }
    }
    public System.Collections.Generic.List<uniffi.zenmevel_engine.PathFilter> PathFilters {
        get { return this._pathFilters; }
        init { this._pathFilters = value; }
    }
    public uniffi.zenmevel_engine.StringMatcherType MatchMode {
        get { return this._matchMode; }
        init { this._matchMode = value; }
    }
    public ulong? maxResults {
        get { return this._maxResults; }
        init { this._maxResults = value; }
    }
    public System.Collections.Generic.List<string> NameFilters {
        get { return this._nameFilters; }
        init { this._nameFilters = value; }
    }
    public System.Collections.Generic.List<uniffi.zenmevel_engine.AttributeFilter> AttributeFilters {
        get { return this._attributeFilters; }
        init { this._attributeFilters = value; }
    }
    public bool IncludeHidden {
        get { return this._includeHidden; }
        init { this._includeHidden = value; }
    }
    public bool FollowLinks {
        get { return this._followLinks; }
        init { this._followLinks = value; }
    }
    public ulong? MinSize {
        get { return this._minSize; }
        init { this._minSize = value; }
    }
    public ulong? MaxSize {
        get { return this._maxSize; }
        init { this._maxSize = value; }
    }
    public System.Collections.Generic.List<string> fileExtensions {
        get { return this._fileExtensions; }
        init { this._fileExtensions = value; }
    }
    public System.Collections.Generic.List<string> excludeExtensions {
        get { return this._excludeExtensions; }
        init { this._excludeExtensions = value; }
    }
    public ulong? MinModified {
        get { return this._minModified; }
        init { this._minModified = value; }
    }
    public ulong? MaxModified {
        get { return this._maxModified; }
        init { this._maxModified = value; }
    }
    public bool SortDescending {
        get { return this._sortDescending; }
        init { this._sortDescending = value; }
    }
    public uniffi.zenmevel_engine.SortBy SortField {
        get { return this._sortField; }
        init { this._sortField = value; }
    }
    public bool IncludeFolders {
        get { return this._includeFolders; }
        init { this._includeFolders = value; }
    }
    public bool CaseSensitive {
        get { return this._caseSensitive; }
        init { this._caseSensitive = value; }
    }
    public uniffi.zenmevel_engine.FiveFieldRecord Scope {
        get { return this._scope; }
        init { this._scope = value; }
    }
    /// <summary>
    /// Builds the text in three parts: a type-name prefix and an opening delimiter fetched from
    /// MessageCatalog, then the field list from PrintMembers, then a closing brace. PrintMembers
    /// always returns true here, so a space always separates the last member from the brace.
    /// </summary>
    public override string ToString() {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        // Both catalog lookups are resolved on every call, so ToString allocates and looks up text
        // each time it is used.
        stringBuilder.Append(MessageCatalog.GetString(51694));
        stringBuilder.Append(MessageCatalog.GetString(51667));
        if (PrintMembers(stringBuilder)) {
            stringBuilder.Append(' ');
        }
        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }
    /// <summary>
    /// Appends each field as a catalog-supplied label followed by its value, in declaration order.
    /// It returns true to tell ToString that members were written. A subclass overriding this can
    /// append its own members after calling the base.
    /// </summary>
    protected virtual bool PrintMembers(System.Text.StringBuilder builder) {
        // Throws InsufficientExecutionStackException instead of letting deeply nested printing,
        // for example through Scope's own ToString, overflow the stack.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(MessageCatalog.GetString(51671));
        builder.Append(this.Pattern);
        builder.Append(MessageCatalog.GetString(51650));
        // StringBuilder.Append(object) calls List<T>.ToString, which yields the list's type name
        // and not its items, so filter contents never appear in the output. A null list appends
        // nothing.
        builder.Append(this.PathFilters);
        builder.Append(MessageCatalog.GetString(51482));
        builder.Append(this.MatchMode.ToString());
        builder.Append(MessageCatalog.GetString(51558));
        // Nullable<ulong>.ToString returns an empty string when there is no value, so an unset
        // limit prints as its label with nothing after it.
        builder.Append(this.maxResults.ToString());
        builder.Append(MessageCatalog.GetString(51542));
        builder.Append(this.NameFilters);
        builder.Append(MessageCatalog.GetString(51903));
        builder.Append(this.AttributeFilters);
        builder.Append(MessageCatalog.GetString(51886));
        builder.Append(this.IncludeHidden.ToString());
        builder.Append(MessageCatalog.GetString(51862));
        builder.Append(this.FollowLinks.ToString());
        builder.Append(MessageCatalog.GetString(51962));
        builder.Append(this.MinSize.ToString());
        builder.Append(MessageCatalog.GetString(51943));
        builder.Append(this.MaxSize.ToString());
        builder.Append(MessageCatalog.GetString(51918));
        builder.Append(this.fileExtensions);
        builder.Append(MessageCatalog.GetString(52075));
        builder.Append(this.excludeExtensions);
        builder.Append(MessageCatalog.GetString(54459));
        builder.Append(this.MinModified.ToString());
        builder.Append(MessageCatalog.GetString(54433));
        builder.Append(this.MaxModified.ToString());
        builder.Append(MessageCatalog.GetString(54728));
        builder.Append(this.SortDescending.ToString());
        builder.Append(MessageCatalog.GetString(54577));
        builder.Append(this.SortField.ToString());
        builder.Append(MessageCatalog.GetString(54573));
        builder.Append(this.IncludeFolders.ToString());
        builder.Append(MessageCatalog.GetString(54557));
        builder.Append(this.CaseSensitive.ToString());
        builder.Append(MessageCatalog.GetString(54650));
        // Scope is the last member, and nothing follows it before ToString adds the space and the
        // closing brace.
        builder.Append(this.Scope);
        return true;
    }

    /// <summary>
    /// Defined as the negation of ==, so both operators always agree, including when one or both
    /// operands are null.
    /// </summary>
    public static bool operator !=(SearchQuery2 left, SearchQuery2 right) {
        return !(left == right);
    }

    /// <summary>
    /// ReferenceEquals covers the case where both sides are null and the case where they are the
    /// same instance. The `left is object` test keeps a null left side from calling Equals, so null
    /// == nonNull gives false without throwing.
    /// </summary>
    public static bool operator ==(SearchQuery2 left, SearchQuery2 right) {
        return object.ReferenceEquals(left, right) || (left is object && left.Equals(right));
    }
    /// <summary>
    /// Starts from the EqualityContract hash and, for each field in Equals order, multiplies the
    /// running value by -1521134295 and adds that field's hash. Because the same comparers are used
    /// as in Equals, equal instances get equal hashes. List fields contribute identity hashes, so
    /// swapping in a fresh list with the same items changes the hash. If a field is added, it must
    /// be added here and in Equals together.
    /// </summary>
    public override int GetHashCode() {
        return ((((((((((((((((((System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityContract) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this._pattern)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<uniffi.zenmevel_engine.PathFilter>>.Default.GetHashCode(this._pathFilters)) * -1521134295 + System.Collections.Generic.EqualityComparer<uniffi.zenmevel_engine.StringMatcherType>.Default.GetHashCode(this._matchMode)) * -1521134295 + System.Collections.Generic.EqualityComparer<ulong?>.Default.GetHashCode(this._maxResults)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<string>>.Default.GetHashCode(this._nameFilters)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<uniffi.zenmevel_engine.AttributeFilter>>.Default.GetHashCode(this._attributeFilters)) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this._includeHidden)) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this._followLinks)) * -1521134295 + System.Collections.Generic.EqualityComparer<ulong?>.Default.GetHashCode(this._minSize)) * -1521134295 + System.Collections.Generic.EqualityComparer<ulong?>.Default.GetHashCode(this._maxSize)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<string>>.Default.GetHashCode(this._fileExtensions)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<string>>.Default.GetHashCode(this._excludeExtensions)) * -1521134295 + System.Collections.Generic.EqualityComparer<ulong?>.Default.GetHashCode(this._minModified)) * -1521134295 + System.Collections.Generic.EqualityComparer<ulong?>.Default.GetHashCode(this._maxModified)) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this._sortDescending)) * -1521134295 + System.Collections.Generic.EqualityComparer<uniffi.zenmevel_engine.SortBy>.Default.GetHashCode(this._sortField)) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this._includeFolders)) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this._caseSensitive)) * -1521134295 + System.Collections.Generic.EqualityComparer<uniffi.zenmevel_engine.FiveFieldRecord>.Default.GetHashCode(this._scope);
    }

    /// <summary>
    /// The `as` cast turns any object that is not a SearchQuery2 (or a subclass) into null, and the
    /// typed overload then returns false for it.
    /// </summary>
    public override bool Equals(object obj) {
        return this.Equals(obj as uniffi.zenmevel_engine.SearchQuery2);
    }

    /// <summary>
    /// Returns true at once for the same reference. Otherwise other must be non-null and of the
    /// same EqualityContract, and then every field is compared with its default comparer, stopping
    /// at the first mismatch. Enum fields compare by value, nullable limits match when both are
    /// null, and lists match only when they are the same instance.
    /// </summary>
    public virtual bool Equals(uniffi.zenmevel_engine.SearchQuery2 other) {
        return object.ReferenceEquals(this, other) || (other is object && this.EqualityContract == other.EqualityContract && System.Collections.Generic.EqualityComparer<string>.Default.Equals(this._pattern, other._pattern) && System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<uniffi.zenmevel_engine.PathFilter>>.Default.Equals(this._pathFilters, other._pathFilters) && System.Collections.Generic.EqualityComparer<uniffi.zenmevel_engine.StringMatcherType>.Default.Equals(this._matchMode, other._matchMode) && System.Collections.Generic.EqualityComparer<ulong?>.Default.Equals(this._maxResults, other._maxResults) && System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<string>>.Default.Equals(this._nameFilters, other._nameFilters) && System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<uniffi.zenmevel_engine.AttributeFilter>>.Default.Equals(this._attributeFilters, other._attributeFilters) && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this._includeHidden, other._includeHidden) && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this._followLinks, other._followLinks) && System.Collections.Generic.EqualityComparer<ulong?>.Default.Equals(this._minSize, other._minSize) && System.Collections.Generic.EqualityComparer<ulong?>.Default.Equals(this._maxSize, other._maxSize) && System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<string>>.Default.Equals(this._fileExtensions, other._fileExtensions) && System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<string>>.Default.Equals(this._excludeExtensions, other._excludeExtensions) && System.Collections.Generic.EqualityComparer<ulong?>.Default.Equals(this._minModified, other._minModified) && System.Collections.Generic.EqualityComparer<ulong?>.Default.Equals(this._maxModified, other._maxModified) && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this._sortDescending, other._sortDescending) && System.Collections.Generic.EqualityComparer<uniffi.zenmevel_engine.SortBy>.Default.Equals(this._sortField, other._sortField) && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this._includeFolders, other._includeFolders) && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this._caseSensitive, other._caseSensitive) && System.Collections.Generic.EqualityComparer<uniffi.zenmevel_engine.FiveFieldRecord>.Default.Equals(this._scope, other._scope));
    }

    /// <summary>
    /// Virtual, so a subclass can return a copy of its own type. The copy constructor makes a
    /// shallow copy: the clone equals the original and shares its lists and Scope object.
    /// </summary>
    public virtual SearchQuery2 Clone() {
        return new SearchQuery2(this);
    }

    /// <summary>
    /// Copies every field straight from original, including the five list references and Scope.
    /// Changing a list through either instance therefore affects both, while value fields such as
    /// sizes and flags are independent. It assumes original is non-null and throws
    /// NullReferenceException otherwise.
    /// </summary>
    protected SearchQuery2(SearchQuery2 original) {
        this._pattern = original._pattern;
        // Only the reference is copied here, so both instances point to the same PathFilters list.
        this._pathFilters = original._pathFilters;
        this._matchMode = original._matchMode;
        this._maxResults = original._maxResults;
        this._nameFilters = original._nameFilters;
        this._attributeFilters = original._attributeFilters;
        this._includeHidden = original._includeHidden;
        this._followLinks = original._followLinks;
        this._minSize = original._minSize;
        this._maxSize = original._maxSize;
        this._fileExtensions = original._fileExtensions;
        this._excludeExtensions = original._excludeExtensions;
        this._minModified = original._minModified;
        this._maxModified = original._maxModified;
        this._sortDescending = original._sortDescending;
        this._sortField = original._sortField;
        this._includeFolders = original._includeFolders;
        this._caseSensitive = original._caseSensitive;
        this._scope = original._scope;
    }

    /// <summary>
    /// The out parameters follow the public constructor's parameter order, so positional
    /// deconstruction such as `var (pattern, paths, mode, ...) = query` yields values that can be
    /// passed straight back to the constructor. Like Clone, it hands out the stored list
    /// references, not copies.
    /// </summary>
    public void Deconstruct(out string pattern, out System.Collections.Generic.List<uniffi.zenmevel_engine.PathFilter> pathFilters, out uniffi.zenmevel_engine.StringMatcherType matchMode, out ulong? maxResults, out System.Collections.Generic.List<string> nameFilters, out System.Collections.Generic.List<uniffi.zenmevel_engine.AttributeFilter> attributeFilters, out bool includeHidden, out bool followLinks, out ulong? minSize, out ulong? maxSize, out System.Collections.Generic.List<string> fileExtensions, out System.Collections.Generic.List<string> excludeExtensions, out ulong? minModified, out ulong? maxModified, out bool sortDescending, out uniffi.zenmevel_engine.SortBy sortField, out bool includeFolders, out bool caseSensitive, out uniffi.zenmevel_engine.FiveFieldRecord scope) {
        pattern = this.Pattern;
        pathFilters = this.PathFilters;
        matchMode = this.MatchMode;
        maxResults = this.maxResults;
        nameFilters = this.NameFilters;
        attributeFilters = this.AttributeFilters;
        includeHidden = this.IncludeHidden;
        followLinks = this.FollowLinks;
        minSize = this.MinSize;
        maxSize = this.MaxSize;
        fileExtensions = this.fileExtensions;
        excludeExtensions = this.excludeExtensions;
        minModified = this.MinModified;
        maxModified = this.MaxModified;
        sortDescending = this.SortDescending;
        sortField = this.SortField;
        includeFolders = this.IncludeFolders;
        caseSensitive = this.CaseSensitive;
        scope = this.Scope;
    }
}
