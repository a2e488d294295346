/*
 * Two immutable record-style classes carry one outline in memory: ItemRecord holds a title, a
 * total and a list of TreeNodeRecord entries. Each node points at its parent by number through
 * ParentId, not by object reference, so the tree is stored as a flat list. Both classes build
 * equality, hashing, copying and text from the same fixed set of fields. Equals and GetHashCode
 * read the backing fields directly, while ToString and Deconstruct go through the properties. A
 * copy is made only through the protected copy constructor that Clone calls.
 */
using System;
using System.Collections.Generic;

namespace uniffi.zenmevel_engine {
    /// <summary>
    /// One outline node. Its fields are set once, either by the constructor or by init accessors in
    /// an object initializer, and never change after that.
    /// </summary>
    internal class TreeNodeRecord : System.IEquatable<TreeNodeRecord> {
        private readonly TreeNodeKind _kind;
        /// <summary>
        /// A null value means no parent is recorded for this node.
        /// </summary>
        private readonly uint? _parentId;
        private readonly ushort _depth;
        private readonly string _name;
        private readonly uint _startOffset;
        private readonly uint _endOffset;
        private readonly uint _childCount;
        private readonly bool _hasChildren;
        private readonly bool _isExpanded;
        /// <summary>
        /// Stores every argument as given, with no checks. For example, hasChildren and childCount
        /// are set independently, and nothing here requires the start offset to be at or below the
        /// end offset.
        /// </summary>
        public TreeNodeRecord(TreeNodeKind kind, uint? parentId, ushort depth, string name, uint startOffset, uint endOffset, uint childCount, bool hasChildren, bool isExpanded) {
            _kind = kind;
            _parentId = parentId;
            _depth = depth;
            _name = name;
            _startOffset = startOffset;
            _endOffset = endOffset;
            _childCount = childCount;
            _hasChildren = hasChildren;
            _isExpanded = isExpanded;
        }
        /// <summary>
        /// Equals compares this type value, so an instance of a derived class that overrides it is
        /// never equal to a plain TreeNodeRecord with the same fields. GetHashCode also folds it
        /// in.
        /// </summary>
        protected virtual Type EqualityContract { get => typeof(TreeNodeRecord); }

        public TreeNodeKind Kind {
            get => _kind;
            init { _kind = value; }
        }

        public uint? ParentId {
            get => _parentId;
            init { _parentId = value; }
        }

        public ushort Depth {
            get => _depth;
            init { _depth = value; }
        }

        public string Name {
            get => _name;
            init { _name = value; }
        }

        public uint StartOffset {
            get => _startOffset;
            init { _startOffset = value; }
        }

        public uint EndOffset {
            get => _endOffset;
            init { _endOffset = value; }
        }

        public uint ChildCount {
            get => _childCount;
            init { _childCount = value; }
        }

        /// <summary>
        /// The property name keeps its lower-case spelling. Callers and Deconstruct use it as
        /// hasChildren.
        /// </summary>
        public bool hasChildren {
            get => _hasChildren;
            init { _hasChildren = value; }
        }

        public bool IsExpanded {
            get => _isExpanded;
            init { _isExpanded = value; }
        }

        /// <summary>
        /// The text is two looked-up prefixes, then the member list from PrintMembers, then a
        /// closing brace. A space is added before the brace only when PrintMembers returns true,
        /// which it always does here.
        /// </summary>
        public override string ToString() {
            System.Text.StringBuilder a = new System.Text.StringBuilder();
            a.Append(StringResources.GetString(25720));
            a.Append(StringResources.GetString(25695));
            if (PrintMembers(a)) a.Append(' ');
            a.Append('}');
            return a.ToString();
        }
        protected virtual bool PrintMembers(System.Text.StringBuilder a) {
            // Throws InsufficientExecutionStackException when the stack is nearly used up, instead
            // of overflowing while building the text.
            System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
            a.Append(StringResources.GetString(25483));
            a.Append(Kind.ToString());
            a.Append(StringResources.GetString(25557));
            // A null ParentId adds no characters, because a Nullable with no value formats as
            // empty text. A null Name on the next lines likewise adds nothing.
            a.Append(ParentId.ToString());
            a.Append(StringResources.GetString(2700));
            a.Append(Depth.ToString());
            a.Append(StringResources.GetString(2799));
            a.Append(Name);
            a.Append(StringResources.GetString(2772));
            a.Append(StartOffset.ToString());
            a.Append(StringResources.GetString(2613));
            a.Append(EndOffset.ToString());
            a.Append(StringResources.GetString(2589));
            a.Append(ChildCount.ToString());
            a.Append(StringResources.GetString(2560));
            a.Append(hasChildren.ToString());
            a.Append(StringResources.GetString(2679));
            a.Append(IsExpanded.ToString());
            return true;
        }
        /// <summary>
        /// Two null operands compare equal. A null left operand with a non-null right operand is
        /// unequal, and otherwise the check is passed on to the virtual Equals.
        /// </summary>
        public static bool operator==(TreeNodeRecord left, TreeNodeRecord right) {
            return left is null ? right is null : left.Equals(right);
        }
        public static bool operator!=(TreeNodeRecord left, TreeNodeRecord right) {
            return !(left == right);
        }

        /// <summary>
        /// Folds the type and all nine fields with multiply-and-add, in the same field order Equals
        /// uses. In an unchecked context the result wraps. For example, if the first step gives 3,
        /// the next multiply gives 3 × -1521134295 = -4563402885, which wraps to -268435589 before
        /// the parent hash is added.
        /// </summary>
        public override int GetHashCode() {
            int res = EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<TreeNodeKind>.Default.GetHashCode(_kind);
            // A null ParentId hashes as 0, so it matches every other node with no parent.
            res = res * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(_parentId);
            res = res * -1521134295 + EqualityComparer<ushort>.Default.GetHashCode(_depth);
            res = res * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_name);
            res = res * -1521134295 + EqualityComparer<uint>.Default.GetHashCode(_startOffset);
            res = res * -1521134295 + EqualityComparer<uint>.Default.GetHashCode(_endOffset);
            res = res * -1521134295 + EqualityComparer<uint>.Default.GetHashCode(_childCount);
            res = res * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(_hasChildren);
            res = res * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(_isExpanded);
            return res;
        }

        /// <summary>
        /// The as cast turns any object that is not a TreeNodeRecord into null, so such input
        /// returns false.
        /// </summary>
        public override bool Equals(object other) {
            return Equals(other as TreeNodeRecord);
        }

        /// <summary>
        /// Returns true at once for the same reference. Otherwise every field must match, and the
        /// node kind must also match through EqualityContract.
        /// </summary>
        public virtual bool Equals(TreeNodeRecord other) {
            return ((object)this == (object)other) || ((object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<TreeNodeKind>.Default.Equals(_kind, other._kind) && EqualityComparer<uint?>.Default.Equals(_parentId, other._parentId) && EqualityComparer<ushort>.Default.Equals(_depth, other._depth) && EqualityComparer<string>.Default.Equals(_name, other._name) && EqualityComparer<uint>.Default.Equals(_startOffset, other._startOffset) && EqualityComparer<uint>.Default.Equals(_endOffset, other._endOffset) && EqualityComparer<uint>.Default.Equals(_childCount, other._childCount) && EqualityComparer<bool>.Default.Equals(_hasChildren, other._hasChildren) && EqualityComparer<bool>.Default.Equals(_isExpanded, other._isExpanded));
        }
        /// <summary>
        /// Virtual, so a derived class can return a copy of its own type. The copy is made by the
        /// protected constructor below.
        /// </summary>
        public virtual TreeNodeRecord Clone() {
            return new TreeNodeRecord(this);
        }
        /// <summary>
        /// Copies each field as it stands. The string name is shared with the original, not
        /// duplicated.
        /// </summary>
        protected TreeNodeRecord(TreeNodeRecord original) {
            _kind = original._kind;
            _parentId = original._parentId;
            _depth = original._depth;
            _name = original._name;
            _startOffset = original._startOffset;
            _endOffset = original._endOffset;
            _childCount = original._childCount;
            _hasChildren = original._hasChildren;
            _isExpanded = original._isExpanded;
        }
        /// <summary>
        /// Returns the same nine values, in the same order, that the public constructor takes, so
        /// positional deconstruction mirrors construction.
        /// </summary>
        public void Deconstruct(out TreeNodeKind kind, out uint? parentId, out ushort depth, out string name, out uint startOffset, out uint endOffset, out uint childCount, out bool hasChildren, out bool isExpanded) {
            kind = this.Kind;
            parentId = this.ParentId;
            depth = this.Depth;
            name = this.Name;
            startOffset = this.StartOffset;
            endOffset = this.EndOffset;
            childCount = this.ChildCount;
            hasChildren = this.hasChildren;
            isExpanded = this.IsExpanded;
        }
    }
    /// <summary>
    /// The container for one outline. It follows the same equality, text and copy pattern as
    /// TreeNodeRecord, over three fields.
    /// </summary>
    internal class ItemRecord : System.IEquatable<ItemRecord> {
        private readonly string _title;
        private readonly ulong _total;
        /// <summary>
        /// Holds the caller's list itself, not a copy. Changes made later through that list show up
        /// in this record.
        /// </summary>
        private readonly List<TreeNodeRecord> _nodes;
        public ItemRecord(string title, ulong total, List<TreeNodeRecord> nodes) {
            _title = title;
            _total = total;
            _nodes = nodes;
        }
        protected virtual Type EqualityContract { get => typeof(ItemRecord); }

        public string Title {
            get => _title;
            init { _title = value; }
        }

        public ulong Total {
            get => _total;
            init { _total = value; }
        }

        public List<TreeNodeRecord> Nodes {
            get => _nodes;
            init { _nodes = value; }
        }

        public override string ToString() {
            System.Text.StringBuilder a = new System.Text.StringBuilder();
            a.Append(StringResources.GetString(25696));
            a.Append(StringResources.GetString(26032));
            if (PrintMembers(a)) a.Append(' ');
            a.Append('}');
            return a.ToString();
        }
        protected virtual bool PrintMembers(System.Text.StringBuilder a) {
            System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
            a.Append(StringResources.GetString(26036));
            a.Append(Title);
            a.Append(StringResources.GetString(26000));
            a.Append(Total.ToString());
            a.Append(StringResources.GetString(25986));
            // StringBuilder.Append(object) writes the list object's own ToString text here. It
            // does not write each node's text.
            a.Append(Nodes);
            return true;
        }
        public static bool operator==(ItemRecord left, ItemRecord right) {
            return left is null ? right is null : left.Equals(right);
        }
        public static bool operator!=(ItemRecord left, ItemRecord right) {
            return !(left == right);
        }

        public override int GetHashCode() {
            int res = EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(_title);
            res = res * -1521134295 + EqualityComparer<ulong>.Default.GetHashCode(_total);
            // List does not override GetHashCode, so this hashes the list's identity, not its
            // contents.
            res = res * -1521134295 + EqualityComparer<List<TreeNodeRecord>>.Default.GetHashCode(_nodes);
            return res;
        }

        public override bool Equals(object other) {
            return Equals(other as ItemRecord);
        }

        public virtual bool Equals(ItemRecord other) {
            // The lists are compared by reference. Two records whose separate lists hold equal
            // nodes are therefore unequal, while a record and its Clone are equal because they
            // share one list.
            return ((object)this == (object)other) || ((object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(_title, other._title) && EqualityComparer<ulong>.Default.Equals(_total, other._total) && EqualityComparer<List<TreeNodeRecord>>.Default.Equals(_nodes, other._nodes));
        }
        public virtual ItemRecord Clone() {
            return new ItemRecord(this);
        }
        /// <summary>
        /// Copies the list reference, so the clone and the original share one node list. Adding or
        /// removing a node through either one changes both.
        /// </summary>
        protected ItemRecord(ItemRecord original) {
            _title = original._title;
            _total = original._total;
            _nodes = original._nodes;
        }
        /// <summary>
        /// Gives back the same list instance the record holds, not a copy.
        /// </summary>
        public void Deconstruct(out string title, out ulong total, out List<TreeNodeRecord> nodes) {
            title = this.Title;
            total = this.Total;
            nodes = this.Nodes;
        }
    }
}
