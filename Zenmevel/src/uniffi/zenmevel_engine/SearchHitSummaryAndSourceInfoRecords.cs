/*
 * Defines three value records exchanged with the native search engine: a search hit
 * (SearchHit), a search's summary (SearchSummary) and a source's live status (SourceInfo). Each
 * class sets its readonly fields once, through the constructor, the init accessors or the
 * protected copy constructor, and never changes them afterwards. Equals, GetHashCode and the ==
 * and != operators all compare the same field list in the same order, so instances that are equal
 * also hash alike. ToString calls PrintMembers to write the fields, Clone calls the copy
 * constructor, and Deconstruct returns the fields in constructor order.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

#pragma warning disable 105
using System.Collections.Generic;
using System.Linq;
using System.IO;
#pragma warning restore 105


namespace uniffi.zenmevel_engine {
/// <summary>
/// One hit of a search, as get_search_results pages it. Compare instances with Equals or ==, not by
/// reference. Items is a List, and its equality is decided by list instance.
/// </summary>
class SearchHit:
    System.IEquatable<SearchHit>
{
    
    
    /// <summary>
    /// All twelve fields are readonly, so after construction or object-initializer time no instance
    /// can change. Equality, hashing and printing read these fields directly, not the properties.
    /// </summary>
    private readonly string @path;
    
    private readonly string @fileName;
    
    private readonly bool @isFolder;
    
    private readonly bool @isDeleted;
    
    /// <summary>
    /// Null is a separate value here: Equals treats a null Size as different from any number,
    /// and ToString prints nothing after "MaxBytes=".
    /// </summary>
    private readonly ulong? @size;
    
    private readonly ulong @dateModifiedMs;
    
    private readonly byte @priority;
    
    private readonly int @depth;
    
    private readonly int @matchScore;
    
    private readonly ulong @combinedScore;
    
    private readonly SourceKind @kind;
    
    /// <summary>
    /// The list is kept by reference and is never copied. Callers that add to or remove from it
    /// after construction change every instance sharing it, including clones.
    /// </summary>
    private readonly List<ConfigItem> @items;

    /// <summary>
    /// Stores each argument exactly as given, with no checks on null, range or sign. For example,
    /// depth and matchScore may be negative and items may be null.
    /// </summary>
    public SearchHit(string @path, string @fileName, bool @isFolder, bool @isDeleted, ulong? @size, ulong @dateModifiedMs, byte @priority, int @depth, int @matchScore, ulong @combinedScore, SourceKind @kind, List<ConfigItem> @items) {
        this.@path = @path;
        this.@fileName = @fileName;
        this.@isFolder = @isFolder;
        this.@isDeleted = @isDeleted;
        this.@size = @size;
        this.@dateModifiedMs = @dateModifiedMs;
        this.@priority = @priority;
        this.@depth = @depth;
        this.@matchScore = @matchScore;
        this.@combinedScore = @combinedScore;
        this.@kind = @kind;
        this.@items = @items;
    }

    /// <summary>
    /// Equals compares this type token, so an instance of a derived class that overrides it never
    /// equals a plain SearchHit, even when every field matches.
    /// </summary>
    protected virtual Type EqualityContract {
        get { return typeof(SearchHit); }
    }
    
    /// <summary>
    /// The init accessors write the readonly backing fields, which is only allowed during
    /// construction or in an object initializer such as new SearchHit(...) { FileName = "x" }.
    /// </summary>
    public string @Path {
        get => @path;
        init => @path = value;
    }
    
    public string @FileName {
        get => @fileName;
        init => @fileName = value;
    }
    
    public bool @IsFolder {
        get => @isFolder;
        init => @isFolder = value;
    }
    
    public bool @IsDeleted {
        get => @isDeleted;
        init => @isDeleted = value;
    }
    
    public ulong? @Size {
        get => @size;
        init => @size = value;
    }
    
    public ulong @DateModifiedMs {
        get => @dateModifiedMs;
        init => @dateModifiedMs = value;
    }
    
    public byte @Priority {
        get => @priority;
        init => @priority = value;
    }
    
    public int @Depth {
        get => @depth;
        init => @depth = value;
    }
    
    public int @MatchScore {
        get => @matchScore;
        init => @matchScore = value;
    }
    
    public ulong @CombinedScore {
        get => @combinedScore;
        init => @combinedScore = value;
    }
    
    public SourceKind @Kind {
        get => @kind;
        init => @kind = value;
    }
    
    public List<ConfigItem> @Items {
        get => @items;
        init => @items = value;
    }
    
    /// <summary>
    /// Builds text of the form SourceConfig{Path=..., Label=..., ..., Items=... }. There is no
    /// space after the opening brace, and the space before the closing brace comes from the branch
    /// below.
    /// </summary>
    public override string ToString() {
        StringBuilder __builder = new StringBuilder();
        __builder.Append("SourceConfig");
        __builder.Append("{");

        // PrintMembers always returns true, so the trailing space is always appended. An override
        // that returns false would drop it.
        if (PrintMembers(__builder))
        {
            __builder.Append(' ');
        }

        __builder.Append("}");

        return __builder.ToString();
    }

    

    // Recursive helper method to build string representation
    protected virtual bool PrintMembers(StringBuilder __builder) {
        // Ensure enough stack space for recursive calls
        RuntimeHelpers.EnsureSufficientExecutionStack();

        // Process field: Path
        __builder.Append("Path");
        __builder.Append("=");
        // A null string adds no text, so a null path prints as "Path=" followed directly by the
        // separator.
        __builder.Append(@path);
        __builder.Append(", ");
        // Process field: Label
        __builder.Append("Label");
        __builder.Append("=");
        __builder.Append(@fileName);
        __builder.Append(", ");
        // Process field: Recursive
        __builder.Append("Recursive");
        __builder.Append("=");
        // Booleans print as True or False, following bool.ToString.
        __builder.Append(@isFolder);
        __builder.Append(", ");
        // Process field: FollowLinks
        __builder.Append("FollowLinks");
        __builder.Append("=");
        __builder.Append(@isDeleted);
        __builder.Append(", ");
        // Process field: MaxBytes
        __builder.Append("MaxBytes");
        __builder.Append("=");
        // The nullable value is boxed. When it has no value, the box is null and nothing is
        // appended after the equals sign.
        __builder.Append(@size);
        __builder.Append(", ");
        // Process field: Offset
        __builder.Append("Offset");
        __builder.Append("=");
        __builder.Append(@dateModifiedMs);
        __builder.Append(", ");
        // Process field: Priority
        __builder.Append("Priority");
        __builder.Append("=");
        __builder.Append(@priority);
        __builder.Append(", ");
        // Process field: Depth
        __builder.Append("Depth");
        __builder.Append("=");
        __builder.Append(@depth);
        __builder.Append(", ");
        // Process field: Limit
        __builder.Append("Limit");
        __builder.Append("=");
        __builder.Append(@matchScore);
        __builder.Append(", ");
        // Process field: Seed
        __builder.Append("Seed");
        __builder.Append("=");
        __builder.Append(@combinedScore);
        __builder.Append(", ");
        // Process field: Kind
        __builder.Append("Kind");
        __builder.Append("=");
        __builder.Append(@kind);
        __builder.Append(", ");
        // Process field: Items
        __builder.Append("Items");
        __builder.Append("=");
        // Append(object) uses List's own ToString, which gives the list's type name rather than
        // its elements. No separator follows the last field.
        __builder.Append(@items);

        // The true result tells ToString to add the space before the closing brace.
        return true;
    }

    /// <summary>
    /// Handles null on the left without throwing: two nulls are equal, and null against an instance
    /// is unequal. Otherwise it defers to the typed Equals.
    /// </summary>
    public static bool operator ==(SearchHit left, SearchHit right) {
        return left is null ? right is null : left.Equals(right);
    }
    public static bool operator !=(SearchHit left, SearchHit right) {
        return !(left == right);
    }
    
    /// <summary>
    /// Combines the type token and then each field in declaration order, using the
    /// multiply-then-add step. The unchecked block lets the 32-bit products wrap silently rather
    /// than throw on overflow.
    /// </summary>
    public override int GetHashCode() {
        unchecked {
            var hashCode = EqualityComparer<Type>.Default.GetHashCode(EqualityContract);
            // Each step computes hash = hash * -1521134295 + fieldHash. Changing the field order
            // changes the result, though not equality.
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(@path);
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(@fileName);
            hashCode = (hashCode * -1521134295) + EqualityComparer<bool>.Default.GetHashCode(@isFolder);
            hashCode = (hashCode * -1521134295) + EqualityComparer<bool>.Default.GetHashCode(@isDeleted);
            hashCode = (hashCode * -1521134295) + EqualityComparer<ulong?>.Default.GetHashCode(@size);
            hashCode = (hashCode * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(@dateModifiedMs);
            hashCode = (hashCode * -1521134295) + EqualityComparer<byte>.Default.GetHashCode(@priority);
            hashCode = (hashCode * -1521134295) + EqualityComparer<int>.Default.GetHashCode(@depth);
            hashCode = (hashCode * -1521134295) + EqualityComparer<int>.Default.GetHashCode(@matchScore);
            hashCode = (hashCode * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(@combinedScore);
            hashCode = (hashCode * -1521134295) + EqualityComparer<SourceKind>.Default.GetHashCode(@kind);
            // The default comparer for List uses reference identity, so two configs whose lists
            // have the same contents but are different instances usually hash differently.
            hashCode = (hashCode * -1521134295) + EqualityComparer<List<ConfigItem>>.Default.GetHashCode(@items);
            return hashCode;
        }
    }

    /// <summary>
    /// The as cast yields null for any object that is not a SearchHit, so the typed Equals
    /// returns false for it.
    /// </summary>
    public override bool Equals(object obj) {
        return Equals(obj as SearchHit);
    }

    /// <summary>
    /// Returns true at once for the same reference. Otherwise every field must match under its
    /// type's default comparer.
    /// </summary>
    public virtual bool Equals(SearchHit other) {
        if (ReferenceEquals(this, other)) {
            return true;
        }

        // The && chain stops at the first mismatch. Strings compare ordinally, the nullable uses
        // value-or-both-null, and the list compares by reference.
        return other is not null && EqualityContract == other.EqualityContract &&
            
            EqualityComparer<string>.Default.Equals(@path, other.@path) &&
            EqualityComparer<string>.Default.Equals(@fileName, other.@fileName) &&
            EqualityComparer<bool>.Default.Equals(@isFolder, other.@isFolder) &&
            EqualityComparer<bool>.Default.Equals(@isDeleted, other.@isDeleted) &&
            EqualityComparer<ulong?>.Default.Equals(@size, other.@size) &&
            EqualityComparer<ulong>.Default.Equals(@dateModifiedMs, other.@dateModifiedMs) &&
            EqualityComparer<byte>.Default.Equals(@priority, other.@priority) &&
            EqualityComparer<int>.Default.Equals(@depth, other.@depth) &&
            EqualityComparer<int>.Default.Equals(@matchScore, other.@matchScore) &&
            EqualityComparer<ulong>.Default.Equals(@combinedScore, other.@combinedScore) &&
            EqualityComparer<SourceKind>.Default.Equals(@kind, other.@kind) &&
            EqualityComparer<List<ConfigItem>>.Default.Equals(@items, other.@items);
    }
    

    // Creates a shallow copy of this record
    public virtual SearchHit Clone() {
        // The copy shares the same Items list and string instances as the original. Only the field
        // slots are new.
        return new SearchHit(this);
    }
    // Creates a shallow copy of the provided record instance
    protected SearchHit(SearchHit _original) {
        // This copy constructor is protected, so outside code copies through Clone. It assigns
        // fields directly rather than going through the init accessors.
        @path = _original.@path;
        @fileName = _original.@fileName;
        @isFolder = _original.@isFolder;
        @isDeleted = _original.@isDeleted;
        @size = _original.@size;
        @dateModifiedMs = _original.@dateModifiedMs;
        @priority = _original.@priority;
        @depth = _original.@depth;
        @matchScore = _original.@matchScore;
        @combinedScore = _original.@combinedScore;
        @kind = _original.@kind;
        // The list reference is copied, not the list, so the copy equals the original until either
        // one's list is replaced.
        @items = _original.@items;
    }

    // Deconstruction support for record
    public void Deconstruct(out string @path, out string @fileName, out bool @isFolder, out bool @isDeleted, out ulong? @size, out ulong @dateModifiedMs, out byte @priority, out int @depth, out int @matchScore, out ulong @combinedScore, out SourceKind @kind, out List<ConfigItem> @items) {
        // Order matches the constructor, so var (p, l, r, f, m, o, pr, d, li, s, k, i) = config;
        // receives the fields positionally.
        @path = this.@path;
        @fileName = this.@fileName;
        @isFolder = this.@isFolder;
        @isDeleted = this.@isDeleted;
        @size = this.@size;
        @dateModifiedMs = this.@dateModifiedMs;
        @priority = this.@priority;
        @depth = this.@depth;
        @matchScore = this.@matchScore;
        @combinedScore = this.@combinedScore;
        @kind = this.@kind;
        @items = this.@items;
    }
}




/// <summary>
/// Holds the answer to a search as an immutable value. It follows the same equality, hashing,
/// printing and copy rules as SearchHit, over eight fields.
/// </summary>
class SearchSummary:
    System.IEquatable<SearchSummary>
{
    
    
    private readonly string @sessionId;
    
    private readonly ulong @cursor;
    
    private readonly ulong @hitCount;
    
    private readonly bool @isHidden;
    
    /// <summary>
    /// Printed and compared as a plain unsigned number. No bits are split out or interpreted here.
    /// </summary>
    private readonly uint @attributes;
    
    private readonly bool @isReadOnly;
    
    private readonly bool @isLink;
    
    private readonly string @hash;

    /// <summary>
    /// Takes the arguments in field order and stores them unchecked. A null session id or hash is allowed
    /// and prints as empty text.
    /// </summary>
    public SearchSummary(string @sessionId, ulong @cursor, ulong @hitCount, bool @isHidden, uint @attributes, bool @isReadOnly, bool @isLink, string @hash) {
        this.@sessionId = @sessionId;
        this.@cursor = @cursor;
        this.@hitCount = @hitCount;
        this.@isHidden = @isHidden;
        this.@attributes = @attributes;
        this.@isReadOnly = @isReadOnly;
        this.@isLink = @isLink;
        this.@hash = @hash;
    }

    /// <summary>
    /// Gives the same guard against a derived type being equal to a base instance as in
    /// SearchHit.
    /// </summary>
    protected virtual Type EqualityContract {
        get { return typeof(SearchSummary); }
    }
    
    public string @SessionId {
        get => @sessionId;
        init => @sessionId = value;
    }
    
    public ulong @Cursor {
        get => @cursor;
        init => @cursor = value;
    }
    
    public ulong @HitCount {
        get => @hitCount;
        init => @hitCount = value;
    }
    
    public bool @IsHidden {
        get => @isHidden;
        init => @isHidden = value;
    }
    
    public uint @Attributes {
        get => @attributes;
        init => @attributes = value;
    }
    
    public bool @IsReadOnly {
        get => @isReadOnly;
        init => @isReadOnly = value;
    }
    
    public bool @IsLink {
        get => @isLink;
        init => @isLink = value;
    }
    
    public string @Hash {
        get => @hash;
        init => @hash = value;
    }
    
    public override string ToString() {
        StringBuilder __builder = new StringBuilder();
        __builder.Append("FileRecord");
        __builder.Append("{");

        // The result is always true, so the text ends with a space before "}", e.g.
        // SearchSummary{Name=a.txt, Size=10, ..., Hash=x }.
        if (PrintMembers(__builder))
        {
            __builder.Append(' ');
        }

        __builder.Append("}");

        return __builder.ToString();
    }

    

    // Recursive helper method to build string representation
    protected virtual bool PrintMembers(StringBuilder __builder) {
        // Ensure enough stack space for recursive calls
        RuntimeHelpers.EnsureSufficientExecutionStack();

        // Process field: Name
        __builder.Append("Name");
        __builder.Append("=");
        // The value is appended raw, with no quoting or escaping. A name containing ", " can
        // therefore make the printed text ambiguous.
        __builder.Append(@sessionId);
        __builder.Append(", ");
        // Process field: Size
        __builder.Append("Size");
        __builder.Append("=");
        __builder.Append(@cursor);
        __builder.Append(", ");
        // Process field: Modified
        __builder.Append("Modified");
        __builder.Append("=");
        __builder.Append(@hitCount);
        __builder.Append(", ");
        // Process field: IsHidden
        __builder.Append("IsHidden");
        __builder.Append("=");
        __builder.Append(@isHidden);
        __builder.Append(", ");
        // Process field: Attributes
        __builder.Append("Attributes");
        __builder.Append("=");
        __builder.Append(@attributes);
        __builder.Append(", ");
        // Process field: IsReadOnly
        __builder.Append("IsReadOnly");
        __builder.Append("=");
        __builder.Append(@isReadOnly);
        __builder.Append(", ");
        // Process field: IsLink
        __builder.Append("IsLink");
        __builder.Append("=");
        __builder.Append(@isLink);
        __builder.Append(", ");
        // Process field: Hash
        __builder.Append("Hash");
        __builder.Append("=");
        // The last field has no trailing separator, which leaves only the space added by ToString.
        __builder.Append(@hash);

        return true;
    }

    /// <summary>
    /// Two null SearchSummary references are equal. A null against a non-null reference is never
    /// equal.
    /// </summary>
    public static bool operator ==(SearchSummary left, SearchSummary right) {
        return left is null ? right is null : left.Equals(right);
    }
    public static bool operator !=(SearchSummary left, SearchSummary right) {
        return !(left == right);
    }
    
    /// <summary>
    /// Uses the same wrapping multiply-and-add combine over the type token and all eight fields in
    /// order, so equal records produce equal hashes.
    /// </summary>
    public override int GetHashCode() {
        unchecked {
            var hashCode = EqualityComparer<Type>.Default.GetHashCode(EqualityContract);
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(@sessionId);
            hashCode = (hashCode * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(@cursor);
            hashCode = (hashCode * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(@hitCount);
            hashCode = (hashCode * -1521134295) + EqualityComparer<bool>.Default.GetHashCode(@isHidden);
            hashCode = (hashCode * -1521134295) + EqualityComparer<uint>.Default.GetHashCode(@attributes);
            hashCode = (hashCode * -1521134295) + EqualityComparer<bool>.Default.GetHashCode(@isReadOnly);
            hashCode = (hashCode * -1521134295) + EqualityComparer<bool>.Default.GetHashCode(@isLink);
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(@hash);
            return hashCode;
        }
    }

    /// <summary>
    /// Any argument that is not a SearchSummary, including null, ends up as false.
    /// </summary>
    public override bool Equals(object obj) {
        return Equals(obj as SearchSummary);
    }

    public virtual bool Equals(SearchSummary other) {
        if (ReferenceEquals(this, other)) {
            return true;
        }

        // All fields take part. Records that differ only in HitCount or Hash are therefore unequal
        // and usually hash apart.
        return other is not null && EqualityContract == other.EqualityContract &&
            
            EqualityComparer<string>.Default.Equals(@sessionId, other.@sessionId) &&
            EqualityComparer<ulong>.Default.Equals(@cursor, other.@cursor) &&
            EqualityComparer<ulong>.Default.Equals(@hitCount, other.@hitCount) &&
            EqualityComparer<bool>.Default.Equals(@isHidden, other.@isHidden) &&
            EqualityComparer<uint>.Default.Equals(@attributes, other.@attributes) &&
            EqualityComparer<bool>.Default.Equals(@isReadOnly, other.@isReadOnly) &&
            EqualityComparer<bool>.Default.Equals(@isLink, other.@isLink) &&
            EqualityComparer<string>.Default.Equals(@hash, other.@hash);
    }
    

    // Creates a shallow copy of this record
    public virtual SearchSummary Clone() {
        // Every field is either a value type or a string, so this shallow copy shares no mutable
        // state with the original.
        return new SearchSummary(this);
    }
    // Creates a shallow copy of the provided record instance
    protected SearchSummary(SearchSummary _original) {
        @sessionId = _original.@sessionId;
        @cursor = _original.@cursor;
        @hitCount = _original.@hitCount;
        @isHidden = _original.@isHidden;
        @attributes = _original.@attributes;
        @isReadOnly = _original.@isReadOnly;
        @isLink = _original.@isLink;
        @hash = _original.@hash;
    }

    // Deconstruction support for record
    public void Deconstruct(out string @sessionId, out ulong @cursor, out ulong @hitCount, out bool @isHidden, out uint @attributes, out bool @isReadOnly, out bool @isLink, out string @hash) {
        // Fills the out parameters in constructor order, matching positional deconstruction.
        @sessionId = this.@sessionId;
        @cursor = this.@cursor;
        @hitCount = this.@hitCount;
        @isHidden = this.@isHidden;
        @attributes = this.@attributes;
        @isReadOnly = this.@isReadOnly;
        @isLink = this.@isLink;
        @hash = this.@hash;
    }
}




/// <summary>
/// Reports a source's status as an immutable value. It compares, hashes, prints and copies like the
/// other two records, with two nullable-or-reference members whose own equality is used.
/// </summary>
class SourceInfo:
    System.IEquatable<SourceInfo>
{
    
    
    private readonly string @title;
    
    private readonly SourceKind @kind;
    
    private readonly SourceState @state;
    
    private readonly bool @isEnabled;
    
    private readonly string? @description;
    
    /// <summary>
    /// This is the backing field for the property spelled itemCount. The constructor parameter and
    /// the Deconstruct output also use the name itemCount.
    /// </summary>
    private readonly uint @itemCountValue;
    
    private readonly IndexStatus @details;

    /// <summary>
    /// The itemCount argument is stored into itemCountValue. Description may be null, and details
    /// is kept by reference.
    /// </summary>
    public SourceInfo(string @title, SourceKind @kind, SourceState @state, bool @isEnabled, string? @description, uint @itemCount, IndexStatus @details) {
        this.@title = @title;
        this.@kind = @kind;
        this.@state = @state;
        this.@isEnabled = @isEnabled;
        this.@description = @description;
        this.@itemCountValue = @itemCount;
        this.@details = @details;
    }

    protected virtual Type EqualityContract {
        get { return typeof(SourceInfo); }
    }
    
    public string @Title {
        get => @title;
        init => @title = value;
    }
    
    public SourceKind @Kind {
        get => @kind;
        init => @kind = value;
    }
    
    public SourceState @State {
        get => @state;
        init => @state = value;
    }
    
    public bool @IsEnabled {
        get => @isEnabled;
        init => @isEnabled = value;
    }
    
    public string? @Description {
        get => @description;
        init => @description = value;
    }
    
    /// <summary>
    /// The property name starts with a lowercase letter, and ToString prints the same spelling,
    /// "itemCount".
    /// </summary>
    public uint @itemCount {
        get => @itemCountValue;
        init => @itemCountValue = value;
    }
    
    public IndexStatus @Details {
        get => @details;
        init => @details = value;
    }
    
    public override string ToString() {
        StringBuilder __builder = new StringBuilder();
        __builder.Append("SourceInfo");
        __builder.Append("{");

        if (PrintMembers(__builder))
        {
            __builder.Append(' ');
        }

        __builder.Append("}");

        return __builder.ToString();
    }

    

    // Recursive helper method to build string representation
    protected virtual bool PrintMembers(StringBuilder __builder) {
        // Ensure enough stack space for recursive calls
        RuntimeHelpers.EnsureSufficientExecutionStack();

        // Process field: Title
        __builder.Append("Title");
        __builder.Append("=");
        __builder.Append(@title);
        __builder.Append(", ");
        // Process field: Kind
        __builder.Append("Kind");
        __builder.Append("=");
        __builder.Append(@kind);
        __builder.Append(", ");
        // Process field: State
        __builder.Append("State");
        __builder.Append("=");
        __builder.Append(@state);
        __builder.Append(", ");
        // Process field: IsEnabled
        __builder.Append("IsEnabled");
        __builder.Append("=");
        __builder.Append(@isEnabled);
        __builder.Append(", ");
        // Process field: Description
        __builder.Append("Description");
        __builder.Append("=");
        // A null description adds nothing, producing "Description=, ".
        __builder.Append(@description);
        __builder.Append(", ");
        // Process field: itemCount
        __builder.Append("itemCount");
        __builder.Append("=");
        // The count prints in decimal, from the backing field.
        __builder.Append(@itemCountValue);
        __builder.Append(", ");
        // Process field: Details
        __builder.Append("Details");
        __builder.Append("=");
        // The text comes from IndexStatus's own ToString through Append(object). A null details
        // value prints as nothing.
        __builder.Append(@details);

        return true;
    }

    public static bool operator ==(SourceInfo left, SourceInfo right) {
        return left is null ? right is null : left.Equals(right);
    }
    public static bool operator !=(SourceInfo left, SourceInfo right) {
        return !(left == right);
    }
    
    /// <summary>
    /// Combines the type token and the seven fields in order with wrapping arithmetic. The Details
    /// term relies on IndexStatus's own GetHashCode.
    /// </summary>
    public override int GetHashCode() {
        unchecked {
            var hashCode = EqualityComparer<Type>.Default.GetHashCode(EqualityContract);
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(@title);
            hashCode = (hashCode * -1521134295) + EqualityComparer<SourceKind>.Default.GetHashCode(@kind);
            hashCode = (hashCode * -1521134295) + EqualityComparer<SourceState>.Default.GetHashCode(@state);
            hashCode = (hashCode * -1521134295) + EqualityComparer<bool>.Default.GetHashCode(@isEnabled);
            hashCode = (hashCode * -1521134295) + EqualityComparer<string?>.Default.GetHashCode(@description);
            hashCode = (hashCode * -1521134295) + EqualityComparer<uint>.Default.GetHashCode(@itemCountValue);
            hashCode = (hashCode * -1521134295) + EqualityComparer<IndexStatus>.Default.GetHashCode(@details);
            return hashCode;
        }
    }

    public override bool Equals(object obj) {
        return Equals(obj as SourceInfo);
    }

    public virtual bool Equals(SourceInfo other) {
        if (ReferenceEquals(this, other)) {
            return true;
        }

        // Equality of Details is decided by IndexStatus's Equals through the default comparer. The
        // description matches when both are null or both strings are equal.
        return other is not null && EqualityContract == other.EqualityContract &&
            
            EqualityComparer<string>.Default.Equals(@title, other.@title) &&
            EqualityComparer<SourceKind>.Default.Equals(@kind, other.@kind) &&
            EqualityComparer<SourceState>.Default.Equals(@state, other.@state) &&
            EqualityComparer<bool>.Default.Equals(@isEnabled, other.@isEnabled) &&
            EqualityComparer<string?>.Default.Equals(@description, other.@description) &&
            EqualityComparer<uint>.Default.Equals(@itemCountValue, other.@itemCountValue) &&
            EqualityComparer<IndexStatus>.Default.Equals(@details, other.@details);
    }
    

    // Creates a shallow copy of this record
    public virtual SourceInfo Clone() {
        // Details is shared by reference between the copy and the original, not duplicated.
        return new SourceInfo(this);
    }
    // Creates a shallow copy of the provided record instance
    protected SourceInfo(SourceInfo _original) {
        @title = _original.@title;
        @kind = _original.@kind;
        @state = _original.@state;
        @isEnabled = _original.@isEnabled;
        @description = _original.@description;
        @itemCountValue = _original.@itemCountValue;
        @details = _original.@details;
    }

    // Deconstruction support for record
    public void Deconstruct(out string @title, out SourceKind @kind, out SourceState @state, out bool @isEnabled, out string? @description, out uint @itemCount, out IndexStatus @details) {
        @title = this.@title;
        @kind = this.@kind;
        @state = this.@state;
        @isEnabled = this.@isEnabled;
        @description = this.@description;
        // The out value comes from itemCountValue, so deconstruction and the itemCount property
        // give the same number.
        @itemCount = this.@itemCountValue;
        @details = this.@details;
    }
}
}
