/*
 * Holds eight unsigned 64-bit counters as an immutable value object with value equality. The
 * constructor or object-initializer `init` accessors fill the readonly fields once. Equals,
 * GetHashCode and the == and != operators all read the same eight fields plus EqualityContract, so
 * equal instances always hash alike. ToString frames the output of PrintMembers with label strings
 * fetched from MessageCatalog by number. Clone goes through the protected copy constructor, and
 * Deconstruct hands the fields back in constructor order.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace uniffi.zenmevel_engine {
    internal class SlotStatistics: System.IEquatable<SlotStatistics> {
        
        /// <summary>
        /// Readonly backing fields, assignable only by a constructor or by the `init` accessors
        /// below, so an instance never changes after its initializer finishes.
        /// </summary>
        readonly ulong _slotCount;
        readonly ulong _byteLength;
        readonly ulong _generation;
        readonly ulong _firstIndex;
        readonly ulong _lastIndex;
        readonly ulong _capacity;
        readonly ulong _checksum;
        readonly ulong _revision;

        /// <summary>
        /// Arguments are positional and all of type ulong, so swapping two of them at a call site
        /// still compiles; Deconstruct returns them in this same order.
        /// </summary>
        public SlotStatistics(ulong slotCount, ulong byteLength, ulong generation, ulong firstIndex, ulong lastIndex, ulong capacity, ulong checksum, ulong revision) {
            this._slotCount = slotCount;
            this._byteLength = byteLength;
            this._generation = generation;
            this._firstIndex = firstIndex;
            this._lastIndex = lastIndex;
            this._capacity = capacity;
            this._checksum = checksum;
            this._revision = revision;
        }

        /// <summary>
        /// Part of every equality check and the hash seed: a derived type that overrides this never
        /// compares equal to a plain SlotStatistics holding the same numbers.
        /// </summary>
        protected virtual Type EqualityContract {
            get {
                return typeof(SlotStatistics);
            }
        }

        public ulong slotCount {
            get => _slotCount;
            // Lets an object initializer replace the constructor's value, e.g. new
            // SlotStatistics(1, 2, 3, 4, 5, 6, 7, 8) { slotCount = 9 } ends with slotCount 9.
            init => _slotCount = value;
        }

        public ulong ByteLength {
            get => _byteLength;
            init => _byteLength = value;
        }

        public ulong Generation {
            get => _generation;
            init => _generation = value;
        }

        public ulong FirstIndex {
            get => _firstIndex;
            init => _firstIndex = value;
        }

        public ulong LastIndex {
            get => _lastIndex;
            init => _lastIndex = value;
        }

        public ulong Capacity {
            get => _capacity;
            init => _capacity = value;
        }

        public ulong Checksum {
            get => _checksum;
            init => _checksum = value;
        }

        public ulong Revision {
            get => _revision;
            init => _revision = value;
        }

        /// <summary>
        /// Output is two catalog strings, then the members, then a space and a closing brace.
        /// </summary>
        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(MessageCatalog.GetString(23239));
            builder.Append(MessageCatalog.GetString(23061));
            // PrintMembers here always returns true, so the space before '}' is always written; an
            // override returning false would drop it.
            if (PrintMembers(builder)) {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        protected virtual bool PrintMembers(System.Text.StringBuilder builder) {
            // Throws InsufficientExecutionStackException when the stack is nearly used up, instead
            // of letting a deeply nested dump crash the process.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append(MessageCatalog.GetString(23139));
            // Each value is appended as its plain decimal text, with a catalog label before it.
            builder.Append($@"{slotCount}");
            builder.Append(MessageCatalog.GetString(1941));
            builder.Append($@"{ByteLength}");
            builder.Append(MessageCatalog.GetString(5220));
            builder.Append($@"{Generation}");
            builder.Append(MessageCatalog.GetString(5524));
            builder.Append($@"{FirstIndex}");
            builder.Append(MessageCatalog.GetString(5770));
            builder.Append($@"{LastIndex}");
            builder.Append(MessageCatalog.GetString(12992));
            builder.Append($@"{Capacity}");
            builder.Append(MessageCatalog.GetString(12830));
            builder.Append($@"{Checksum}");
            builder.Append(MessageCatalog.GetString(53037));
            builder.Append($@"{Revision}");
            return true;
        }
        
        public static bool operator !=(SlotStatistics left, SlotStatistics right) => !(left == right);
        /// <summary>
        /// ReferenceEquals makes null == null true; if only left is null the result is false, and
        /// otherwise the instance Equals decides.
        /// </summary>
        public static bool operator ==(SlotStatistics left, SlotStatistics right) {
            return ReferenceEquals(left, right)
                || (left is not null
                    && left.Equals(right));
        }

        public override int GetHashCode() {

            // Multiplying and adding can overflow int; unchecked lets the value wrap instead of
            // throwing OverflowException.
            unchecked {
                // Hash is seeded from the contract type, then each field is folded in as hash =
                // hash * -1521134295 + fieldHash, in the same field order Equals uses.
                var hash = EqualityComparer<Type>.Default.GetHashCode(EqualityContract);
                // A ulong hashes to its low 32 bits XOR its high 32 bits, so 5 hashes to 5, while
                // 4294967297 (high 1, low 1) hashes to 0, the same as 0.
                hash = (hash * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(slotCount);
                hash = (hash * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(ByteLength);
                hash = (hash * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(Generation);
                hash = (hash * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(FirstIndex);
                hash = (hash * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(LastIndex);
                hash = (hash * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(Capacity);
                hash = (hash * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(Checksum);
                hash = (hash * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(Revision);
                return hash;
            }
        }

        public override bool Equals(object obj) {
            // A null argument or an object of another type becomes null through `as`, and the
            // typed Equals then returns false.
            return this.Equals(obj as SlotStatistics);
        }

        public virtual bool Equals(SlotStatistics obj) {
            // Compares every field plus EqualityContract; the && chain stops at the first
            // differing field.
            return ReferenceEquals(this, obj)
                || (obj is not null
                    && EqualityContract == obj.EqualityContract
                    && EqualityComparer<ulong>.Default.Equals(this._slotCount, obj._slotCount)
                    && EqualityComparer<ulong>.Default.Equals(this._byteLength, obj._byteLength)
                    && EqualityComparer<ulong>.Default.Equals(this._generation, obj._generation)
                    && EqualityComparer<ulong>.Default.Equals(this._firstIndex, obj._firstIndex)
                    && EqualityComparer<ulong>.Default.Equals(this._lastIndex, obj._lastIndex)
                    && EqualityComparer<ulong>.Default.Equals(this._capacity, obj._capacity)
                    && EqualityComparer<ulong>.Default.Equals(this._checksum, obj._checksum)
                    && EqualityComparer<ulong>.Default.Equals(this._revision, obj._revision));
        }

        /// <summary>
        /// Virtual, so a derived type can return its own copy; this one calls the protected copy
        /// constructor.
        /// </summary>
        public virtual SlotStatistics Clone() {
            return new SlotStatistics(this);
        }

        /// <summary>
        /// Copies all eight fields one by one; because they are value types, the copy shares
        /// nothing with the original.
        /// </summary>
        protected SlotStatistics(SlotStatistics original) {
            this._slotCount = original._slotCount;
            this._byteLength = original._byteLength;
            this._generation = original._generation;
            this._firstIndex = original._firstIndex;
            this._lastIndex = original._lastIndex;
            this._capacity = original._capacity;
            this._checksum = original._checksum;
            this._revision = original._revision;
        }

        /// <summary>
        /// Supports positional deconstruction, e.g. var (count, bytes, gen, first, last, cap, sum,
        /// rev) = stats.
        /// </summary>
        public void Deconstruct(out ulong slotCount, out ulong byteLength, out ulong generation, out ulong firstIndex, out ulong lastIndex, out ulong capacity, out ulong checksum, out ulong revision) {
            slotCount = this.slotCount;
            byteLength = this.ByteLength;
            generation = this.Generation;
            firstIndex = this.FirstIndex;
            lastIndex = this.LastIndex;
            capacity = this.Capacity;
            checksum = this.Checksum;
            revision = this.Revision;
        }
        
    }

}
