namespace uniffi.zenmevel_engine {
internal class ValuePairConverter : FfiConverterRustBuffer<ValuePair> {
        public static ValuePairConverter Instance = new ValuePairConverter();

        public override ValuePair Read(FfiBuffer stream) {
            return new ValuePair(
                StringConverter.Instance.Read(stream),
                UInt64Converter.Instance.Read(stream)
            );
        }

        public override int SizeOf(ValuePair value) {
            return StringConverter.Instance.SizeOf(value.Path) +
                UInt64Converter.Instance.SizeOf(value.Size);
        }

        public override void Write(ValuePair value, FfiBuffer stream) {
            StringConverter.Instance.Write(value.Path, stream);
            UInt64Converter.Instance.Write(value.Size, stream);
        }
    }
    internal class NamedPairConverter : FfiConverterRustBuffer<NamedPair> {
        public static NamedPairConverter Instance = new NamedPairConverter();

        public override NamedPair Read(FfiBuffer stream) {
            return new NamedPair(
                StringConverter.Instance.Read(stream),
                ListConverters.Strings.Read(stream)
            );
        }

        public override int SizeOf(NamedPair value) {
            return StringConverter.Instance.SizeOf(value.Name) +
                ListConverters.Strings.SizeOf(value.Items);
        }

        public override void Write(NamedPair value, FfiBuffer stream) {
            StringConverter.Instance.Write(value.Name, stream);
            ListConverters.Strings.Write(value.Items, stream);
        }
    }
    internal class FiveFieldConverter : FfiConverterRustBuffer<FiveFieldRecord> {
        public static FiveFieldConverter Instance = new FiveFieldConverter();

        public override FiveFieldRecord Read(FfiBuffer stream) {
            return new FiveFieldRecord(
                BooleanConverter.Instance.Read(stream),
                BooleanConverter.Instance.Read(stream),
                ListConverters.Strings.Read(stream),
                ListConverters.Strings.Read(stream),
                NullableTimeBucketConverter.Instance.Read(stream)
            );
        }

        public override int SizeOf(FiveFieldRecord value) {
            return BooleanConverter.Instance.SizeOf(value.IncludeFiles) +
                BooleanConverter.Instance.SizeOf(value.IncludeFolders) +
                ListConverters.Strings.SizeOf(value.IncludedPaths) +
                ListConverters.Strings.SizeOf(value.ExcludedPaths) +
                NullableTimeBucketConverter.Instance.SizeOf(value.TimeFilter);
        }

        public override void Write(FiveFieldRecord value, FfiBuffer stream) {
            BooleanConverter.Instance.Write(value.IncludeFiles, stream);
            BooleanConverter.Instance.Write(value.IncludeFolders, stream);
            ListConverters.Strings.Write(value.IncludedPaths, stream);
            ListConverters.Strings.Write(value.ExcludedPaths, stream);
            NullableTimeBucketConverter.Instance.Write(value.TimeFilter, stream);
        }
    }
    internal class FileIndexEntryConverter : FfiConverterRustBuffer<FileIndexEntry> {
        public static FileIndexEntryConverter Instance = new FileIndexEntryConverter();

        public override FileIndexEntry Read(FfiBuffer stream) {
            return new FileIndexEntry(
                BooleanConverter.Instance.Read(stream),
                UInt64Converter.Instance.Read(stream),
                UInt64Converter.Instance.Read(stream),
                UInt64Converter.Instance.Read(stream),
                ListConverters.ValuePairs.Read(stream),
                ListConverters.ValuePairs.Read(stream),
                ListConverters.ValuePairs.Read(stream)
            );
        }

        public override int SizeOf(FileIndexEntry value) {
            return BooleanConverter.Instance.SizeOf(value.IsReady) +
                UInt64Converter.Instance.SizeOf(value.TotalSize) +
                UInt64Converter.Instance.SizeOf(value.IndexedSize) +
                UInt64Converter.Instance.SizeOf(value.fileCount) +
                ListConverters.ValuePairs.SizeOf(value.Added) +
                ListConverters.ValuePairs.SizeOf(value.Removed) +
                ListConverters.ValuePairs.SizeOf(value.Changed);
        }

        public override void Write(FileIndexEntry value, FfiBuffer stream) {
            BooleanConverter.Instance.Write(value.IsReady, stream);
            UInt64Converter.Instance.Write(value.TotalSize, stream);
            UInt64Converter.Instance.Write(value.IndexedSize, stream);
            UInt64Converter.Instance.Write(value.fileCount, stream);
            ListConverters.ValuePairs.Write(value.Added, stream);
            ListConverters.ValuePairs.Write(value.Removed, stream);
            ListConverters.ValuePairs.Write(value.Changed, stream);
        }
    }
}
