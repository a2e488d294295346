/*
 * Four record-like classes carry values to and from the native engine: a key with a count, a name
 * with a string list, a filter made of flags, extension lists and an optional TimeBucket, and an index
 * status that holds three lists of the first kind. They all follow one shape. Readonly fields are
 * set by a constructor or by init setters, and a protected copy constructor sits behind Clone.
 * Each class also has a Deconstruct and type-aware value equality. ToString wraps PrintMembers
 * output in resource-supplied text and a closing brace. List fields are stored, copied and
 * compared as references, so a list passed in stays shared with every record and clone that holds
 * it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;

namespace uniffi.zenmevel_engine {
    /// <summary>
    /// Pairs a key string with an unsigned 64-bit count, and FacetSummary keeps lists of these.
    /// Neither value is checked. A null key is stored as given and still hashes and compares,
    /// because EqualityComparer&lt;string&gt;.Default treats two nulls as equal.
    /// </summary>
    internal class ValuePair : System.IEquatable<ValuePair> {
        private readonly string key;
        private readonly ulong count;

        public ValuePair(string key, ulong count) {
            this.key = key;
            this.count = count;
        }

        /// <summary>
        /// Equals requires both sides to report the same Type here. A subclass that overrides this
        /// is therefore never equal to a plain ValuePair, even when its fields match, and the check
        /// keeps equality symmetric in both directions.
        /// </summary>
        virtual protected System.Type EqualityType {
            get { return typeof(ValuePair); }
        }
        /// <summary>
        /// An object initializer such as new ValuePair(p, s) { Key = q } runs this init setter
        /// after the constructor and overwrites the readonly field. Once initialization ends, that
        /// is no longer possible.
        /// </summary>
        public string Key {
            get {
                return this.key;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                key = value;
            }
        }
        public ulong Count {
            get {
                return this.count;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                count = value;
            }
        }

        /// <summary>
        /// The output is two resource strings, then the members written by PrintMembers, then a
        /// space and a closing brace. PrintMembers here always returns true, so the space is always
        /// added.
        /// </summary>
        override public string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append(StringResources.GetString(23704));
            builder.Append(StringResources.GetString(24247));
            if (PrintMembers(builder)) {
                // Add a space only if the first property added something. This
                // ensures there's no dangling whitespace.
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        /// <summary>
        /// EnsureSufficientExecutionStack throws InsufficientExecutionStackException if printing
        /// nests too deeply, instead of letting the process overflow its stack. Each member value
        /// follows its own resource-supplied label.
        /// </summary>
        protected virtual bool PrintMembers(StringBuilder builder) {
            RuntimeHelpers.EnsureSufficientExecutionStack();

            builder.Append(StringResources.GetString(24235));
            builder.Append(this.Key);
            builder.Append(StringResources.GetString(24236));
            builder.Append(this.Count);

            return true;
        }
        /// <summary>
        /// ReferenceEquals returns true when both operands are the same object or both are null. A
        /// null left operand makes left?.Equals yield null, which is not == true, so null ==
        /// nonNull is false. A non-null left defers to Equals(ValuePair).
        /// </summary>
        public static bool operator ==(ValuePair left, ValuePair right) {
            return ReferenceEquals(left, right) || left?.Equals(right) == true;
        }
        public static bool operator !=(ValuePair left, ValuePair right) {
            return !(left == right);
        }

        // Note the 'Record' pattern-matching trick for overriding equality.
        // See https://github.com/dotnet/csharplang/blob/main/proposals/records.md#sample-implementation-translation
        public override int GetHashCode() {
            // Each field hash is folded in as h = h * -1521134295 + next, and int overflow wraps
            // silently in the default unchecked context. The ulong count contributes its low and
            // high 32-bit halves XORed together. So a count of 5 hashes to 5, while 4294967297,
            // whose halves are both 1, hashes to 0. Equal records always get equal hashes because
            // the same fields feed Equals.
            return
                (EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityType) * -1521134295 +
                EqualityComparer<string>.Default.GetHashCode(this.key)) * -1521134295 +
                EqualityComparer<ulong>.Default.GetHashCode(this.count);
        }

        /// <summary>
        /// The as cast yields null for a null argument or any other type, and Equals(ValuePair)
        /// returns false for null. Comparing against an unrelated object is therefore false rather
        /// than an exception.
        /// </summary>
        public override bool Equals(object obj) {
            return this.Equals(obj as ValuePair);
        }

        /// <summary>
        /// This is virtual so a subclass can compare extra fields of its own. It short-circuits in
        /// order: same reference, then non-null, then same EqualityType, then key, then count.
        /// </summary>
        virtual public bool Equals(ValuePair other) {
            return ReferenceEquals(this, other) ||
                other != null &&
                this.EqualityType == other.EqualityType && EqualityComparer<string>.Default.Equals(this.key, other.key) && EqualityComparer<ulong>.Default.Equals(this.count, other.count);
        }

        /// <summary>
        /// The copy is shallow, but both fields are a string and a value type, so the clone shares
        /// nothing that can later change.
        /// </summary>
        virtual public ValuePair Clone() {
            return new ValuePair(this);
        }

        /// <summary>
        /// Only Clone and subclasses can call this, since it is protected. It reads the original's
        /// fields directly and throws NullReferenceException if original is null.
        /// </summary>
        protected ValuePair(ValuePair original) {
            this.key = original.key;
            this.count = original.count;
        }
        /// <summary>
        /// Allows var (key, count) = pair. The values come from the properties, which return the
        /// stored fields unchanged.
        /// </summary>
        public void Deconstruct(out string key, out ulong count) {
            key = this.Key;
            count = this.Count;
        }
    }

    /// <summary>
    /// Pairs a name with a list of strings. The list is held by reference, never copied. A change
    /// made to it by whoever passed it in, or through Extensions, is seen by this record and by all its
    /// clones.
    /// </summary>
    internal class FacetGroup : System.IEquatable<FacetGroup> {
        private readonly string name;
        private readonly System.Collections.Generic.List<string> extensions;

        public FacetGroup(string name, System.Collections.Generic.List<string> extensions) {
            this.name = name;
            this.extensions = extensions;
        }

        virtual protected System.Type EqualityType {
            get { return typeof(FacetGroup); }
        }
        public string Name {
            get {
                return this.name;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                name = value;
            }
        }
        /// <summary>
        /// This returns the stored list itself. Adding to it changes what the record holds without
        /// changing its hash or equality, because both use only the list's identity.
        /// </summary>
        public System.Collections.Generic.List<string> Extensions {
            get {
                return this.extensions;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                extensions = value;
            }
        }

        override public string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append(StringResources.GetString(24288));
            builder.Append(StringResources.GetString(24276));
            if (PrintMembers(builder)) {
                // Add a space only if the first property added something. This
                // ensures there's no dangling whitespace.
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        /// <summary>
        /// Prints the name and then the list, each after its own resource label. The list is
        /// appended through StringBuilder.Append(object), so its own ToString decides the text.
        /// </summary>
        protected virtual bool PrintMembers(StringBuilder builder) {
            RuntimeHelpers.EnsureSufficientExecutionStack();

            builder.Append(StringResources.GetString(24100));
            builder.Append(this.Name);
            builder.Append(StringResources.GetString(22896));
            builder.Append(this.Extensions);

            return true;
        }
        public static bool operator ==(FacetGroup left, FacetGroup right) {
            return ReferenceEquals(left, right) || left?.Equals(right) == true;
        }
        public static bool operator !=(FacetGroup left, FacetGroup right) {
            return !(left == right);
        }

        // Note the 'Record' pattern-matching trick for overriding equality.
        // See https://github.com/dotnet/csharplang/blob/main/proposals/records.md#sample-implementation-translation
        public override int GetHashCode() {
            // List<string> does not override GetHashCode, so the extensions field contributes an
            // identity hash. Two FacetGroup objects with the same name and separately built lists
            // holding the same strings will usually hash differently.
            return
                (EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityType) * -1521134295 +
                EqualityComparer<string>.Default.GetHashCode(this.name)) * -1521134295 +
                EqualityComparer<System.Collections.Generic.List<string>>.Default.GetHashCode(this.extensions);
        }

        public override bool Equals(object obj) {
            return this.Equals(obj as FacetGroup);
        }

        /// <summary>
        /// The lists match only when both sides hold the very same List object or both are null. A
        /// null list and an empty list are therefore unequal.
        /// </summary>
        virtual public bool Equals(FacetGroup other) {
            return ReferenceEquals(this, other) ||
                other != null &&
                this.EqualityType == other.EqualityType && EqualityComparer<string>.Default.Equals(this.name, other.name) && EqualityComparer<System.Collections.Generic.List<string>>.Default.Equals(this.extensions, other.extensions);
        }

        /// <summary>
        /// The clone shares the Extensions list with the original. The two stay equal, and any change to
        /// the list shows up in both.
        /// </summary>
        virtual public FacetGroup Clone() {
            return new FacetGroup(this);
        }

        protected FacetGroup(FacetGroup original) {
            this.name = original.name;
            this.extensions = original.extensions;
        }
        public void Deconstruct(out string name, out System.Collections.Generic.List<string> extensions) {
            name = this.Name;
            extensions = this.Extensions;
        }
    }

    /// <summary>
    /// Holds two inclusion flags, two extension lists and an optional TimeBucket. The class only stores,
    /// prints and compares these values and applies none of them.
    /// </summary>
    internal class FacetFilter : System.IEquatable<FacetFilter> {
        private readonly bool includeFiles;
        private readonly bool includeFolders;
        private readonly System.Collections.Generic.List<string> extensions;
        private readonly System.Collections.Generic.List<string> otherFilesExcluding;
        /// <summary>
        /// A null value means no time value was given. Equality treats two nulls as equal, treats
        /// null as unequal to any value, and a null contributes 0 to the hash.
        /// </summary>
        private readonly TimeBucket? timeFilter;

        /// <summary>
        /// Every parameter is optional. new FacetFilter() gives IncludeFiles = true,
        /// IncludeFolders = true, both extension lists null and TimeFilter null. Passing empty lists
        /// instead gives a record that is not Equal to that default one.
        /// </summary>
        public FacetFilter(bool includeFiles = true, bool includeFolders = true, System.Collections.Generic.List<string> extensions = null, System.Collections.Generic.List<string> otherFilesExcluding = null, TimeBucket? timeFilter = default) {
            this.includeFiles = includeFiles;
            this.includeFolders = includeFolders;
            this.extensions = extensions;
            this.otherFilesExcluding = otherFilesExcluding;
            this.timeFilter = timeFilter;
        }

        virtual protected System.Type EqualityType {
            get { return typeof(FacetFilter); }
        }
        public bool IncludeFiles {
            get {
                return this.includeFiles;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                includeFiles = value;
            }
        }
        public bool IncludeFolders {
            get {
                return this.includeFolders;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                includeFolders = value;
            }
        }
        public System.Collections.Generic.List<string> Extensions {
            get {
                return this.extensions;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                extensions = value;
            }
        }
        public System.Collections.Generic.List<string> OtherFilesExcluding {
            get {
                return this.otherFilesExcluding;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                otherFilesExcluding = value;
            }
        }
        public TimeBucket? TimeFilter {
            get {
                return this.timeFilter;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                timeFilter = value;
            }
        }

        override public string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append(StringResources.GetString(23701));
            builder.Append(StringResources.GetString(1380));
            if (PrintMembers(builder)) {
                // Add a space only if the first property added something. This
                // ensures there's no dangling whitespace.
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        /// <summary>
        /// Prints all five members in declaration order, each after its own label. A null list or a
        /// TimeFilter without a value appends nothing after its label, because Append(object)
        /// ignores null.
        /// </summary>
        protected virtual bool PrintMembers(StringBuilder builder) {
            RuntimeHelpers.EnsureSufficientExecutionStack();

            builder.Append(StringResources.GetString(1348));
            builder.Append(this.IncludeFiles);
            builder.Append(StringResources.GetString(1691));
            builder.Append(this.IncludeFolders);
            builder.Append(StringResources.GetString(1673));
            builder.Append(this.Extensions);
            builder.Append(StringResources.GetString(557));
            builder.Append(this.OtherFilesExcluding);
            builder.Append(StringResources.GetString(532));
            builder.Append(this.TimeFilter);

            return true;
        }
        public static bool operator ==(FacetFilter left, FacetFilter right) {
            return ReferenceEquals(left, right) || left?.Equals(right) == true;
        }
        public static bool operator !=(FacetFilter left, FacetFilter right) {
            return !(left == right);
        }

        // Note the 'Record' pattern-matching trick for overriding equality.
        // See https://github.com/dotnet/csharplang/blob/main/proposals/records.md#sample-implementation-translation
        public override int GetHashCode() {
            // This is the same folding with six inputs: the type, then the fields in declaration
            // order. A bool hashes to 1 for true and 0 for false, a missing TimeFilter adds 0, and
            // each list adds its identity hash.
            return
                ((((EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityType) * -1521134295 +
                EqualityComparer<bool>.Default.GetHashCode(this.includeFiles)) * -1521134295 +
                EqualityComparer<bool>.Default.GetHashCode(this.includeFolders)) * -1521134295 +
                EqualityComparer<System.Collections.Generic.List<string>>.Default.GetHashCode(this.extensions)) * -1521134295 +
                EqualityComparer<System.Collections.Generic.List<string>>.Default.GetHashCode(this.otherFilesExcluding)) * -1521134295 +
                EqualityComparer<TimeBucket?>.Default.GetHashCode(this.timeFilter);
        }

        public override bool Equals(object obj) {
            return this.Equals(obj as FacetFilter);
        }

        virtual public bool Equals(FacetFilter other) {
            // Checks the type first, then the two flags, then the two lists by reference, and
            // finally the TimeFilter, stopping at the first mismatch.
            return ReferenceEquals(this, other) ||
                other != null &&
                this.EqualityType == other.EqualityType && EqualityComparer<bool>.Default.Equals(this.includeFiles, other.includeFiles) && EqualityComparer<bool>.Default.Equals(this.includeFolders, other.includeFolders) && EqualityComparer<System.Collections.Generic.List<string>>.Default.Equals(this.extensions, other.extensions) && EqualityComparer<System.Collections.Generic.List<string>>.Default.Equals(this.otherFilesExcluding, other.otherFilesExcluding) && EqualityComparer<TimeBucket?>.Default.Equals(this.timeFilter, other.timeFilter);
        }

        /// <summary>
        /// The clone shares both extension lists with the original, so a later change to either list
        /// affects both records.
        /// </summary>
        virtual public FacetFilter Clone() {
            return new FacetFilter(this);
        }

        protected FacetFilter(FacetFilter original) {
            this.includeFiles = original.includeFiles;
            this.includeFolders = original.includeFolders;
            this.extensions = original.extensions;
            this.otherFilesExcluding = original.otherFilesExcluding;
            this.timeFilter = original.timeFilter;
        }
        /// <summary>
        /// Returns all five values in constructor order, so the tuple can be passed back to the
        /// constructor to rebuild an equal record.
        /// </summary>
        public void Deconstruct(out bool includeFiles, out bool includeFolders, out System.Collections.Generic.List<string> extensions, out System.Collections.Generic.List<string> otherFilesExcluding, out TimeBucket? timeFilter) {
            includeFiles = this.IncludeFiles;
            includeFolders = this.IncludeFolders;
            extensions = this.Extensions;
            otherFilesExcluding = this.OtherFilesExcluding;
            timeFilter = this.TimeFilter;
        }
    }

    /// <summary>
    /// Carries a ready flag, three unsigned counters and three lists of ValuePair. The counters are
    /// stored exactly as given, and no relation between them, or between fileCount and the list
    /// lengths, is enforced here.
    /// </summary>
    internal class FacetSummary : System.IEquatable<FacetSummary> {
        private readonly bool isReady;
        private readonly ulong totalSize;
        private readonly ulong indexedSize;
        /// <summary>
        /// Inside the constructor, the parameter fileCount hides the property of the same name. The
        /// assignment there therefore writes the parameter straight into this field.
        /// </summary>
        private readonly ulong fileCountValue;
        private readonly System.Collections.Generic.List<ValuePair> extensionCounts;
        private readonly System.Collections.Generic.List<ValuePair> folderCounts;
        private readonly System.Collections.Generic.List<ValuePair> changed;

        /// <summary>
        /// None of the arguments is checked, and any of the three lists may be null. Each list is
        /// kept by reference.
        /// </summary>
        public FacetSummary(bool isReady, ulong totalSize, ulong indexedSize, ulong fileCount, System.Collections.Generic.List<ValuePair> extensionCounts, System.Collections.Generic.List<ValuePair> folderCounts, System.Collections.Generic.List<ValuePair> changed) {
            this.isReady = isReady;
            this.totalSize = totalSize;
            this.indexedSize = indexedSize;
            this.fileCountValue = fileCount;
            this.extensionCounts = extensionCounts;
            this.folderCounts = folderCounts;
            this.changed = changed;
        }

        virtual protected System.Type EqualityType {
            get { return typeof(FacetSummary); }
        }
        public bool IsReady {
            get {
                return this.isReady;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                isReady = value;
            }
        }
        public ulong TotalSize {
            get {
                return this.totalSize;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                totalSize = value;
            }
        }
        public ulong IndexedSize {
            get {
                return this.indexedSize;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                indexedSize = value;
            }
        }
        /// <summary>
        /// This property alone starts with a lower-case letter. PrintMembers and Deconstruct read
        /// it through this.fileCount, which avoids the out parameter of the same name in
        /// Deconstruct.
        /// </summary>
        public ulong fileCount {
            get {
                return this.fileCountValue;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                fileCountValue = value;
            }
        }
        public System.Collections.Generic.List<ValuePair> ExtensionCounts {
            get {
                return this.extensionCounts;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                extensionCounts = value;
            }
        }
        public System.Collections.Generic.List<ValuePair> FolderCounts {
            get {
                return this.folderCounts;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                folderCounts = value;
            }
        }
        public System.Collections.Generic.List<ValuePair> Changed {
            get {
                return this.changed;
            }
            init {
                // Silences warnings on 'init' props without initializers.
                changed = value;
            }
        }

        override public string ToString() {
            StringBuilder builder = new StringBuilder();
            builder.Append(StringResources.GetString(23680));
            builder.Append(StringResources.GetString(31051));
            if (PrintMembers(builder)) {
                // Add a space only if the first property added something. This
                // ensures there's no dangling whitespace.
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        /// <summary>
        /// Prints the seven members in declaration order, each after its own resource label. Null
        /// lists add nothing after their labels.
        /// </summary>
        protected virtual bool PrintMembers(StringBuilder builder) {
            RuntimeHelpers.EnsureSufficientExecutionStack();

            builder.Append(StringResources.GetString(31041));
            builder.Append(this.IsReady);
            builder.Append(StringResources.GetString(31367));
            builder.Append(this.TotalSize);
            builder.Append(StringResources.GetString(31467));
            builder.Append(this.IndexedSize);
            builder.Append(StringResources.GetString(31450));
            builder.Append(this.fileCount);
            builder.Append(StringResources.GetString(31427));
            builder.Append(this.ExtensionCounts);
            builder.Append(StringResources.GetString(31283));
            builder.Append(this.FolderCounts);
            builder.Append(StringResources.GetString(31267));
            builder.Append(this.Changed);

            return true;
        }
        public static bool operator ==(FacetSummary left, FacetSummary right) {
            return ReferenceEquals(left, right) || left?.Equals(right) == true;
        }
        public static bool operator !=(FacetSummary left, FacetSummary right) {
            return !(left == right);
        }

        // Note the 'Record' pattern-matching trick for overriding equality.
        // See https://github.com/dotnet/csharplang/blob/main/proposals/records.md#sample-implementation-translation
        public override int GetHashCode() {
            // Folds eight inputs: the type, the flag, the three counters, then the three lists by
            // identity. Counter hashes can collide. A TotalSize of 4294967296 (low half 0, high
            // half 1) hashes to 1, just like a TotalSize of 1, and Equals then tells them apart.
            return
                ((((((EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityType) * -1521134295 +
                EqualityComparer<bool>.Default.GetHashCode(this.isReady)) * -1521134295 +
                EqualityComparer<ulong>.Default.GetHashCode(this.totalSize)) * -1521134295 +
                EqualityComparer<ulong>.Default.GetHashCode(this.indexedSize)) * -1521134295 +
                EqualityComparer<ulong>.Default.GetHashCode(this.fileCountValue)) * -1521134295 +
                EqualityComparer<System.Collections.Generic.List<ValuePair>>.Default.GetHashCode(this.extensionCounts)) * -1521134295 +
                EqualityComparer<System.Collections.Generic.List<ValuePair>>.Default.GetHashCode(this.folderCounts)) * -1521134295 +
                EqualityComparer<System.Collections.Generic.List<ValuePair>>.Default.GetHashCode(this.changed);
        }

        public override bool Equals(object obj) {
            return this.Equals(obj as FacetSummary);
        }

        virtual public bool Equals(FacetSummary other) {
            // All seven fields must match. The three lists match only as the same object or both
            // null. An entry rebuilt from fresh lists is not equal to the original, even though
            // the ValuePair elements inside would compare equal by value.
            return ReferenceEquals(this, other) ||
                other != null &&
                this.EqualityType == other.EqualityType && EqualityComparer<bool>.Default.Equals(this.isReady, other.isReady) && EqualityComparer<ulong>.Default.Equals(this.totalSize, other.totalSize) && EqualityComparer<ulong>.Default.Equals(this.indexedSize, other.indexedSize) && EqualityComparer<ulong>.Default.Equals(this.fileCountValue, other.fileCountValue) && EqualityComparer<System.Collections.Generic.List<ValuePair>>.Default.Equals(this.extensionCounts, other.extensionCounts) && EqualityComparer<System.Collections.Generic.List<ValuePair>>.Default.Equals(this.folderCounts, other.folderCounts) && EqualityComparer<System.Collections.Generic.List<ValuePair>>.Default.Equals(this.changed, other.changed);
        }

        /// <summary>
        /// The clone shares the three lists with the original. Modifying one
        /// of them changes what both entries report.
        /// </summary>
        virtual public FacetSummary Clone() {
            return new FacetSummary(this);
        }

        protected FacetSummary(FacetSummary original) {
            this.isReady = original.isReady;
            this.totalSize = original.totalSize;
            this.indexedSize = original.indexedSize;
            this.fileCountValue = original.fileCountValue;
            this.extensionCounts = original.extensionCounts;
            this.folderCounts = original.folderCounts;
            this.changed = original.changed;
        }
        /// <summary>
        /// The fourth out parameter is named fileCount and is filled from the property of that name
        /// through this, so the order matches the constructor's parameters.
        /// </summary>
        public void Deconstruct(out bool isReady, out ulong totalSize, out ulong indexedSize, out ulong fileCount, out System.Collections.Generic.List<ValuePair> extensionCounts, out System.Collections.Generic.List<ValuePair> folderCounts, out System.Collections.Generic.List<ValuePair> changed) {
            isReady = this.IsReady;
            totalSize = this.TotalSize;
            indexedSize = this.IndexedSize;
            fileCount = this.fileCount;
            extensionCounts = this.ExtensionCounts;
            folderCounts = this.FolderCounts;
            changed = this.Changed;
        }
    }
}
