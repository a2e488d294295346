/*
 * Describes a single file or directory entry (two strings, a size, a flag and a tick count) as an
 * immutable value object with value equality. Fields are set once by the constructor or by `init`
 * accessors. Equals, GetHashCode and the operators all compare the same five fields plus
 * EqualityContract. ToString builds its text from MessageCatalog labels, and Clone and Deconstruct
 * copy the fields out in constructor order.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace uniffi.zenmevel_engine {
    internal class FileDescriptor: System.IEquatable<FileDescriptor> {
        
        readonly string _path;
        readonly ulong _sizeBytes;
        readonly bool _isDirectory;
        readonly ulong _modifiedTicks;
        readonly string _displayName;

        /// <summary>
        /// Strings are stored exactly as passed, and null is accepted for either one.
        /// </summary>
        public FileDescriptor(string path, ulong sizeBytes, bool isDirectory, ulong modifiedTicks, string displayName) {
            this._path = path;
            this._sizeBytes = sizeBytes;
            this._isDirectory = isDirectory;
            this._modifiedTicks = modifiedTicks;
            this._displayName = displayName;
        }

        /// <summary>
        /// Makes instances of a derived type that overrides this unequal to base instances even
        /// when all fields match.
        /// </summary>
        protected virtual Type EqualityContract {
            get {
                return typeof(FileDescriptor);
            }
        }

        public string Path {
            get => _path;
            // An object initializer can overwrite the constructor's path before the instance is
            // used; after that the value is fixed.
            init => _path = value;
        }

        public ulong SizeBytes {
            get => _sizeBytes;
            init => _sizeBytes = value;
        }

        public bool IsDirectory {
            get => _isDirectory;
            init => _isDirectory = value;
        }

        public ulong ModifiedTicks {
            get => _modifiedTicks;
            init => _modifiedTicks = value;
        }

        public string DisplayName {
            get => _displayName;
            init => _displayName = value;
        }

        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(MessageCatalog.GetString(53100));
            builder.Append(MessageCatalog.GetString(51381));
            // PrintMembers always returns true here, so a space always comes before the closing
            // brace.
            if (PrintMembers(builder)) {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        protected virtual bool PrintMembers(System.Text.StringBuilder builder) {
            RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append(MessageCatalog.GetString(51369));
            // A null Path or DisplayName interpolates as empty text, and IsDirectory prints as
            // True or False.
            builder.Append($@"{Path}");
            builder.Append(MessageCatalog.GetString(51337));
            builder.Append($@"{SizeBytes}");
            builder.Append(MessageCatalog.GetString(51410));
            builder.Append($@"{IsDirectory}");
            builder.Append(MessageCatalog.GetString(51404));
            builder.Append($@"{ModifiedTicks}");
            builder.Append(MessageCatalog.GetString(51250));
            builder.Append($@"{DisplayName}");
            return true;
        }
        
        public static bool operator !=(FileDescriptor left, FileDescriptor right) => !(left == right);
        /// <summary>
        /// Both null gives true, and a null left operand with a non-null right gives false, without
        /// calling Equals.
        /// </summary>
        public static bool operator ==(FileDescriptor left, FileDescriptor right) {
            return ReferenceEquals(left, right)
                || (left is not null
                    && left.Equals(right));
        }

        public override int GetHashCode() {

            unchecked {
                // Equal instances always produce equal hashes, because the same fields feed both.
                // A null string hashes to 0, and IsDirectory adds 1 for true and 0 for false.
                var hash = EqualityComparer<Type>.Default.GetHashCode(EqualityContract);
                // Wraps on overflow inside unchecked; e.g. a seed of 1 becomes -1521134295 before
                // the path's hash is added.
                hash = (hash * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Path);
                hash = (hash * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(SizeBytes);
                hash = (hash * -1521134295) + EqualityComparer<bool>.Default.GetHashCode(IsDirectory);
                hash = (hash * -1521134295) + EqualityComparer<ulong>.Default.GetHashCode(ModifiedTicks);
                hash = (hash * -1521134295) + EqualityComparer<string>.Default.GetHashCode(DisplayName);
                return hash;
            }
        }

        public override bool Equals(object obj) {
            // Anything not a FileDescriptor becomes null through `as` and compares unequal.
            return this.Equals(obj as FileDescriptor);
        }

        public virtual bool Equals(FileDescriptor obj) {
            // String fields compare ordinally and case-sensitively, so two paths that differ only
            // in letter case make the descriptors unequal; two nulls compare equal.
            return ReferenceEquals(this, obj)
                || (obj is not null
                    && EqualityContract == obj.EqualityContract
                    && EqualityComparer<string>.Default.Equals(this._path, obj._path)
                    && EqualityComparer<ulong>.Default.Equals(this._sizeBytes, obj._sizeBytes)
                    && EqualityComparer<bool>.Default.Equals(this._isDirectory, obj._isDirectory)
                    && EqualityComparer<ulong>.Default.Equals(this._modifiedTicks, obj._modifiedTicks)
                    && EqualityComparer<string>.Default.Equals(this._displayName, obj._displayName));
        }

        /// <summary>
        /// Returns a new instance with the same field values; the strings are shared, since strings
        /// are immutable.
        /// </summary>
        public virtual FileDescriptor Clone() {
            return new FileDescriptor(this);
        }

        protected FileDescriptor(FileDescriptor original) {
            this._path = original._path;
            this._sizeBytes = original._sizeBytes;
            this._isDirectory = original._isDirectory;
            this._modifiedTicks = original._modifiedTicks;
            this._displayName = original._displayName;
        }

        /// <summary>
        /// Lets callers write var (path, size, isDir, ticks, name) = descriptor, in constructor
        /// order.
        /// </summary>
        public void Deconstruct(out string path, out ulong sizeBytes, out bool isDirectory, out ulong modifiedTicks, out string displayName) {
            path = this.Path;
            sizeBytes = this.SizeBytes;
            isDirectory = this.IsDirectory;
            modifiedTicks = this.ModifiedTicks;
            displayName = this.DisplayName;
        }
        
    }

}
