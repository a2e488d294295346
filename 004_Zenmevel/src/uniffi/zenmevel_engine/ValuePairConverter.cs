namespace uniffi.zenmevel_engine {
internal class ValuePairConverter : FfiConverterRustBuffer<ValuePair> {
        public static ValuePairConverter Instance = new ValuePairConverter();

        public override ValuePair Read(FfiBuffer stream) {
            return new ValuePair(
                Int64Converters.NumericConverter.Read(stream),
                CoreConverters.PrimitiveConverter.Read(stream)
            );
        }

        public override int SizeOf(ValuePair value) {
            return Int64Converters.NumericConverter.SizeOf(value.key) +
                CoreConverters.PrimitiveConverter.SizeOf(value.value);
        }

        public override void Write(ValuePair value, FfiBuffer stream) {
            Int64Converters.NumericConverter.Write(value.key, stream);
            CoreConverters.PrimitiveConverter.Write(value.value, stream);
        }
    }
    internal class NamedPairConverter : FfiConverterRustBuffer<NamedPair> {
        public static NamedPairConverter Instance = new NamedPairConverter();

        public override NamedPair Read(FfiBuffer stream) {
            return new NamedPair(
                Int64Converters.NumericConverter.Read(stream),
                FlagConverters.FlagConverter.Read(stream)
            );
        }

        public override int SizeOf(NamedPair value) {
            return Int64Converters.NumericConverter.SizeOf(value.name) +
                FlagConverters.FlagConverter.SizeOf(value.flag);
        }

        public override void Write(NamedPair value, FfiBuffer stream) {
            Int64Converters.NumericConverter.Write(value.name, stream);
            FlagConverters.FlagConverter.Write(value.flag, stream);
        }
    }
    internal class FiveFieldConverter : FfiConverterRustBuffer<FiveFieldRecord> {
        public static FiveFieldConverter Instance = new FiveFieldConverter();

        public override FiveFieldRecord Read(FfiBuffer stream) {
            return new FiveFieldRecord(
                BoolCodec.BooleanConverter.Read(stream),
                BoolCodec.BooleanConverter.Read(stream),
                FlagConverters.FlagConverter.Read(stream),
                FlagConverters.FlagConverter.Read(stream),
                BoolConverters.BoolConverter.Read(stream)
            );
        }

        public override int SizeOf(FiveFieldRecord value) {
            return BoolCodec.BooleanConverter.SizeOf(value.enabled) +
                BoolCodec.BooleanConverter.SizeOf(value.visible) +
                FlagConverters.FlagConverter.SizeOf(value.primaryFlag) +
                FlagConverters.FlagConverter.SizeOf(value.secondaryFlag) +
                BoolConverters.BoolConverter.SizeOf(value.option);
        }

        public override void Write(FiveFieldRecord value, FfiBuffer stream) {
            BoolCodec.BooleanConverter.Write(value.enabled, stream);
            BoolCodec.BooleanConverter.Write(value.visible, stream);
            FlagConverters.FlagConverter.Write(value.primaryFlag, stream);
            FlagConverters.FlagConverter.Write(value.secondaryFlag, stream);
            BoolConverters.BoolConverter.Write(value.option, stream);
        }
    }
    internal class FileIndexEntryConverter : FfiConverterRustBuffer<FileIndexEntry> {
        public static FileIndexEntryConverter Instance = new FileIndexEntryConverter();

        public override FileIndexEntry Read(FfiBuffer stream) {
            return new FileIndexEntry(
                BoolCodec.BooleanConverter.Read(stream),
                CoreConverters.PrimitiveConverter.Read(stream),
                CoreConverters.PrimitiveConverter.Read(stream),
                CoreConverters.PrimitiveConverter.Read(stream),
                TimestampConverters.TimestampConverter.Read(stream),
                TimestampConverters.TimestampConverter.Read(stream),
                TimestampConverters.TimestampConverter.Read(stream)
            );
        }

        public override int SizeOf(FileIndexEntry value) {
            return BoolCodec.BooleanConverter.SizeOf(value.isActive) +
                CoreConverters.PrimitiveConverter.SizeOf(value.totalSize) +
                CoreConverters.PrimitiveConverter.SizeOf(value.folderCount) +
                CoreConverters.PrimitiveConverter.SizeOf(value.fileCount) +
                TimestampConverters.TimestampConverter.SizeOf(value.startTime) +
                TimestampConverters.TimestampConverter.SizeOf(value.endTime) +
                TimestampConverters.TimestampConverter.SizeOf(value.lastUpdateTime);
        }

        public override void Write(FileIndexEntry value, FfiBuffer stream) {
            BoolCodec.BooleanConverter.Write(value.isActive, stream);
            CoreConverters.PrimitiveConverter.Write(value.totalSize, stream);
            CoreConverters.PrimitiveConverter.Write(value.folderCount, stream);
            CoreConverters.PrimitiveConverter.Write(value.fileCount, stream);
            TimestampConverters.TimestampConverter.Write(value.startTime, stream);
            TimestampConverters.TimestampConverter.Write(value.endTime, stream);
            TimestampConverters.TimestampConverter.Write(value.lastUpdateTime, stream);
        }
    }
}
