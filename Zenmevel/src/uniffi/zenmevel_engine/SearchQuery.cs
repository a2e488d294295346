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
internal class SearchQuery : System.IEquatable<uniffi.zenmevel_engine.SearchQuery> {
    readonly string _requestId;
    /// <summary>
    /// The five List fields (path, name, attribute, extension and exclude-extension filters) are
    /// compared and hashed by reference through EqualityComparer&lt;List&lt;T&gt;&gt;.Default,
    /// because List&lt;T&gt; does not override Equals. Two queries built from separate lists with
    /// identical items are therefore unequal.
    /// </summary>
    readonly System.Collections.Generic.List<uniffi.zenmevel_engine.PathFilter> _queryTokens;
    readonly uniffi.zenmevel_engine.StringMatcherType _matcherType;
    /// <summary>
    /// A null value here and in the other ulong? limits means no value was supplied. Equals and
    /// GetHashCode treat two nulls as equal, and PrintMembers prints an empty string for null.
    /// </summary>
    readonly ulong? _maxResults;
    readonly System.Collections.Generic.List<string> _priorFolders;
    readonly System.Collections.Generic.List<uniffi.zenmevel_engine.AttributeFilter> _folderMatchers;
    readonly bool _includeFiles;
    readonly bool _includeFolders;
    readonly ulong? _minSize;
    readonly ulong? _maxSize;
    readonly System.Collections.Generic.List<string> _fileExtensions;
    readonly System.Collections.Generic.List<string> _excludeExtensions;
    readonly ulong? _modifiedAfter;
    readonly ulong? _modifiedBefore;
    readonly bool _onlyMatchBaseName;
    readonly uniffi.zenmevel_engine.SortBy _sortBy;
    readonly bool _sortDescending;
    readonly bool _fullPathSearch;
    /// <summary>
    /// FacetFilter may be null, which is the constructor default; equality then relies on the comparer's
    /// null handling, and PrintMembers appends nothing for it.
    /// </summary>
    readonly uniffi.zenmevel_engine.FacetFilter _facetFilter;
    /// <summary>
    /// Stores each argument exactly as given, with no validation. Null lists, a MinSize larger than
    /// MaxSize or an empty requestId are all accepted. The passed lists are kept rather than copied,
    /// so the caller's later edits show through. When omitted, fullPathSearch is false and facetFilter is
    /// null.
    /// </summary>
    public SearchQuery(string requestId, System.Collections.Generic.List<uniffi.zenmevel_engine.PathFilter> queryTokens, uniffi.zenmevel_engine.StringMatcherType matcherType, ulong? maxResults, System.Collections.Generic.List<string> priorFolders, System.Collections.Generic.List<uniffi.zenmevel_engine.AttributeFilter> folderMatchers, bool includeFiles, bool includeFolders, ulong? minSize, ulong? maxSize, System.Collections.Generic.List<string> fileExtensions, System.Collections.Generic.List<string> excludeExtensions, ulong? modifiedAfter, ulong? modifiedBefore, bool onlyMatchBaseName, uniffi.zenmevel_engine.SortBy sortBy, bool sortDescending, bool fullPathSearch = false, uniffi.zenmevel_engine.FacetFilter facetFilter = null) {
        this._requestId = requestId;
        this._queryTokens = queryTokens;
        this._matcherType = matcherType;
        this._maxResults = maxResults;
        this._priorFolders = priorFolders;
        this._folderMatchers = folderMatchers;
        this._includeFiles = includeFiles;
        this._includeFolders = includeFolders;
        this._minSize = minSize;
        this._maxSize = maxSize;
        this._fileExtensions = fileExtensions;
        this._excludeExtensions = excludeExtensions;
        this._modifiedAfter = modifiedAfter;
        this._modifiedBefore = modifiedBefore;
        this._onlyMatchBaseName = onlyMatchBaseName;
        this._sortBy = sortBy;
        this._sortDescending = sortDescending;
        this._fullPathSearch = fullPathSearch;
        this._facetFilter = facetFilter;
    }
    /// <summary>
    /// Used first in Equals and as the seed of GetHashCode. A subclass that overrides it to return
    /// its own type keeps a base instance and a derived instance with equal fields from comparing
    /// equal.
    /// </summary>
    protected virtual System.Type EqualityContract {
        get {
            return typeof(uniffi.zenmevel_engine.SearchQuery);
        }
    }
    /// <summary>
    /// Each init accessor writes its readonly backing field and can only run during construction or
    /// in an object initializer, so every property can be set in `new SearchQuery(...) { RequestId =
    /// p }` without the object becoming mutable afterwards.
    /// </summary>
    public string RequestId {
        get { return this._requestId; }
        init { this._requestId = value; }
    }
    public System.Collections.Generic.List<uniffi.zenmevel_engine.PathFilter> QueryTokens {
        get { return this._queryTokens; }
        init { this._queryTokens = value; }
    }
    public uniffi.zenmevel_engine.StringMatcherType MatcherType {
        get { return this._matcherType; }
        init { this._matcherType = value; }
    }
    public ulong? maxResults {
        get { return this._maxResults; }
        init { this._maxResults = value; }
    }
    public System.Collections.Generic.List<string> PriorFolders {
        get { return this._priorFolders; }
        init { this._priorFolders = value; }
    }
    public System.Collections.Generic.List<uniffi.zenmevel_engine.AttributeFilter> FolderMatchers {
        get { return this._folderMatchers; }
        init { this._folderMatchers = value; }
    }
    public bool IncludeFiles {
        get { return this._includeFiles; }
        init { this._includeFiles = value; }
    }
    public bool IncludeFolders {
        get { return this._includeFolders; }
        init { this._includeFolders = value; }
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
    public ulong? ModifiedAfter {
        get { return this._modifiedAfter; }
        init { this._modifiedAfter = value; }
    }
    public ulong? ModifiedBefore {
        get { return this._modifiedBefore; }
        init { this._modifiedBefore = value; }
    }
    public bool OnlyMatchBaseName {
        get { return this._onlyMatchBaseName; }
        init { this._onlyMatchBaseName = value; }
    }
    public uniffi.zenmevel_engine.SortBy SortBy {
        get { return this._sortBy; }
        init { this._sortBy = value; }
    }
    public bool SortDescending {
        get { return this._sortDescending; }
        init { this._sortDescending = value; }
    }
    public bool FullPathSearch {
        get { return this._fullPathSearch; }
        init { this._fullPathSearch = value; }
    }
    public uniffi.zenmevel_engine.FacetFilter FacetFilter {
        get { return this._facetFilter; }
        init { this._facetFilter = value; }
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
        // for example through FacetFilter's own ToString, overflow the stack.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(MessageCatalog.GetString(51671));
        builder.Append(this.RequestId);
        builder.Append(MessageCatalog.GetString(51650));
        // StringBuilder.Append(object) calls List<T>.ToString, which yields the list's type name
        // and not its items, so filter contents never appear in the output. A null list appends
        // nothing.
        builder.Append(this.QueryTokens);
        builder.Append(MessageCatalog.GetString(51482));
        builder.Append(this.MatcherType.ToString());
        builder.Append(MessageCatalog.GetString(51558));
        // Nullable<ulong>.ToString returns an empty string when there is no value, so an unset
        // limit prints as its label with nothing after it.
        builder.Append(this.maxResults.ToString());
        builder.Append(MessageCatalog.GetString(51542));
        builder.Append(this.PriorFolders);
        builder.Append(MessageCatalog.GetString(51903));
        builder.Append(this.FolderMatchers);
        builder.Append(MessageCatalog.GetString(51886));
        builder.Append(this.IncludeFiles.ToString());
        builder.Append(MessageCatalog.GetString(51862));
        builder.Append(this.IncludeFolders.ToString());
        builder.Append(MessageCatalog.GetString(51962));
        builder.Append(this.MinSize.ToString());
        builder.Append(MessageCatalog.GetString(51943));
        builder.Append(this.MaxSize.ToString());
        builder.Append(MessageCatalog.GetString(51918));
        builder.Append(this.fileExtensions);
        builder.Append(MessageCatalog.GetString(52075));
        builder.Append(this.excludeExtensions);
        builder.Append(MessageCatalog.GetString(54459));
        builder.Append(this.ModifiedAfter.ToString());
        builder.Append(MessageCatalog.GetString(54433));
        builder.Append(this.ModifiedBefore.ToString());
        builder.Append(MessageCatalog.GetString(54728));
        builder.Append(this.OnlyMatchBaseName.ToString());
        builder.Append(MessageCatalog.GetString(54577));
        builder.Append(this.SortBy.ToString());
        builder.Append(MessageCatalog.GetString(54573));
        builder.Append(this.SortDescending.ToString());
        builder.Append(MessageCatalog.GetString(54557));
        builder.Append(this.FullPathSearch.ToString());
        builder.Append(MessageCatalog.GetString(54650));
        // FacetFilter is the last member, and nothing follows it before ToString adds the space and the
        // closing brace.
        builder.Append(this.FacetFilter);
        return true;
    }

    /// <summary>
    /// Defined as the negation of ==, so both operators always agree, including when one or both
    /// operands are null.
    /// </summary>
    public static bool operator !=(SearchQuery left, SearchQuery right) {
        return !(left == right);
    }

    /// <summary>
    /// ReferenceEquals covers the case where both sides are null and the case where they are the
    /// same instance. The `left is object` test keeps a null left side from calling Equals, so null
    /// == nonNull gives false without throwing.
    /// </summary>
    public static bool operator ==(SearchQuery left, SearchQuery right) {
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
        return ((((((((((((((((((System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityContract) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this._requestId)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<uniffi.zenmevel_engine.PathFilter>>.Default.GetHashCode(this._queryTokens)) * -1521134295 + System.Collections.Generic.EqualityComparer<uniffi.zenmevel_engine.StringMatcherType>.Default.GetHashCode(this._matcherType)) * -1521134295 + System.Collections.Generic.EqualityComparer<ulong?>.Default.GetHashCode(this._maxResults)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<string>>.Default.GetHashCode(this._priorFolders)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<uniffi.zenmevel_engine.AttributeFilter>>.Default.GetHashCode(this._folderMatchers)) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this._includeFiles)) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this._includeFolders)) * -1521134295 + System.Collections.Generic.EqualityComparer<ulong?>.Default.GetHashCode(this._minSize)) * -1521134295 + System.Collections.Generic.EqualityComparer<ulong?>.Default.GetHashCode(this._maxSize)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<string>>.Default.GetHashCode(this._fileExtensions)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<string>>.Default.GetHashCode(this._excludeExtensions)) * -1521134295 + System.Collections.Generic.EqualityComparer<ulong?>.Default.GetHashCode(this._modifiedAfter)) * -1521134295 + System.Collections.Generic.EqualityComparer<ulong?>.Default.GetHashCode(this._modifiedBefore)) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this._onlyMatchBaseName)) * -1521134295 + System.Collections.Generic.EqualityComparer<uniffi.zenmevel_engine.SortBy>.Default.GetHashCode(this._sortBy)) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this._sortDescending)) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this._fullPathSearch)) * -1521134295 + System.Collections.Generic.EqualityComparer<uniffi.zenmevel_engine.FacetFilter>.Default.GetHashCode(this._facetFilter);
    }

    /// <summary>
    /// The `as` cast turns any object that is not a SearchQuery (or a subclass) into null, and the
    /// typed overload then returns false for it.
    /// </summary>
    public override bool Equals(object obj) {
        return this.Equals(obj as uniffi.zenmevel_engine.SearchQuery);
    }

    /// <summary>
    /// Returns true at once for the same reference. Otherwise other must be non-null and of the
    /// same EqualityContract, and then every field is compared with its default comparer, stopping
    /// at the first mismatch. Enum fields compare by value, nullable limits match when both are
    /// null, and lists match only when they are the same instance.
    /// </summary>
    public virtual bool Equals(uniffi.zenmevel_engine.SearchQuery other) {
        return object.ReferenceEquals(this, other) || (other is object && this.EqualityContract == other.EqualityContract && System.Collections.Generic.EqualityComparer<string>.Default.Equals(this._requestId, other._requestId) && System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<uniffi.zenmevel_engine.PathFilter>>.Default.Equals(this._queryTokens, other._queryTokens) && System.Collections.Generic.EqualityComparer<uniffi.zenmevel_engine.StringMatcherType>.Default.Equals(this._matcherType, other._matcherType) && System.Collections.Generic.EqualityComparer<ulong?>.Default.Equals(this._maxResults, other._maxResults) && System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<string>>.Default.Equals(this._priorFolders, other._priorFolders) && System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<uniffi.zenmevel_engine.AttributeFilter>>.Default.Equals(this._folderMatchers, other._folderMatchers) && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this._includeFiles, other._includeFiles) && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this._includeFolders, other._includeFolders) && System.Collections.Generic.EqualityComparer<ulong?>.Default.Equals(this._minSize, other._minSize) && System.Collections.Generic.EqualityComparer<ulong?>.Default.Equals(this._maxSize, other._maxSize) && System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<string>>.Default.Equals(this._fileExtensions, other._fileExtensions) && System.Collections.Generic.EqualityComparer<System.Collections.Generic.List<string>>.Default.Equals(this._excludeExtensions, other._excludeExtensions) && System.Collections.Generic.EqualityComparer<ulong?>.Default.Equals(this._modifiedAfter, other._modifiedAfter) && System.Collections.Generic.EqualityComparer<ulong?>.Default.Equals(this._modifiedBefore, other._modifiedBefore) && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this._onlyMatchBaseName, other._onlyMatchBaseName) && System.Collections.Generic.EqualityComparer<uniffi.zenmevel_engine.SortBy>.Default.Equals(this._sortBy, other._sortBy) && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this._sortDescending, other._sortDescending) && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this._fullPathSearch, other._fullPathSearch) && System.Collections.Generic.EqualityComparer<uniffi.zenmevel_engine.FacetFilter>.Default.Equals(this._facetFilter, other._facetFilter));
    }

    /// <summary>
    /// Virtual, so a subclass can return a copy of its own type. The copy constructor makes a
    /// shallow copy: the clone equals the original and shares its lists and FacetFilter object.
    /// </summary>
    public virtual SearchQuery Clone() {
        return new SearchQuery(this);
    }

    /// <summary>
    /// Copies every field straight from original, including the five list references and FacetFilter.
    /// Changing a list through either instance therefore affects both, while value fields such as
    /// sizes and flags are independent. It assumes original is non-null and throws
    /// NullReferenceException otherwise.
    /// </summary>
    protected SearchQuery(SearchQuery original) {
        this._requestId = original._requestId;
        // Only the reference is copied here, so both instances point to the same QueryTokens list.
        this._queryTokens = original._queryTokens;
        this._matcherType = original._matcherType;
        this._maxResults = original._maxResults;
        this._priorFolders = original._priorFolders;
        this._folderMatchers = original._folderMatchers;
        this._includeFiles = original._includeFiles;
        this._includeFolders = original._includeFolders;
        this._minSize = original._minSize;
        this._maxSize = original._maxSize;
        this._fileExtensions = original._fileExtensions;
        this._excludeExtensions = original._excludeExtensions;
        this._modifiedAfter = original._modifiedAfter;
        this._modifiedBefore = original._modifiedBefore;
        this._onlyMatchBaseName = original._onlyMatchBaseName;
        this._sortBy = original._sortBy;
        this._sortDescending = original._sortDescending;
        this._fullPathSearch = original._fullPathSearch;
        this._facetFilter = original._facetFilter;
    }

    /// <summary>
    /// The out parameters follow the public constructor's parameter order, so positional
    /// deconstruction such as `var (requestId, paths, mode, ...) = query` yields values that can be
    /// passed straight back to the constructor. Like Clone, it hands out the stored list
    /// references, not copies.
    /// </summary>
    public void Deconstruct(out string requestId, out System.Collections.Generic.List<uniffi.zenmevel_engine.PathFilter> queryTokens, out uniffi.zenmevel_engine.StringMatcherType matcherType, out ulong? maxResults, out System.Collections.Generic.List<string> priorFolders, out System.Collections.Generic.List<uniffi.zenmevel_engine.AttributeFilter> folderMatchers, out bool includeFiles, out bool includeFolders, out ulong? minSize, out ulong? maxSize, out System.Collections.Generic.List<string> fileExtensions, out System.Collections.Generic.List<string> excludeExtensions, out ulong? modifiedAfter, out ulong? modifiedBefore, out bool onlyMatchBaseName, out uniffi.zenmevel_engine.SortBy sortBy, out bool sortDescending, out bool fullPathSearch, out uniffi.zenmevel_engine.FacetFilter facetFilter) {
        requestId = this.RequestId;
        queryTokens = this.QueryTokens;
        matcherType = this.MatcherType;
        maxResults = this.maxResults;
        priorFolders = this.PriorFolders;
        folderMatchers = this.FolderMatchers;
        includeFiles = this.IncludeFiles;
        includeFolders = this.IncludeFolders;
        minSize = this.MinSize;
        maxSize = this.MaxSize;
        fileExtensions = this.fileExtensions;
        excludeExtensions = this.excludeExtensions;
        modifiedAfter = this.ModifiedAfter;
        modifiedBefore = this.ModifiedBefore;
        onlyMatchBaseName = this.OnlyMatchBaseName;
        sortBy = this.SortBy;
        sortDescending = this.SortDescending;
        fullPathSearch = this.FullPathSearch;
        facetFilter = this.FacetFilter;
    }
}
