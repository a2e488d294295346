using NLog;
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace uniffi.zenmevel_engine {
    /*
     * 开始为uniffi生成各种Lift/Lower/Read/Write工具类
     */

    internal class TreeNodeRecordConverter : FfiConverterRustBuffer<TreeNodeRecord> {

        public override TreeNodeRecord Read(FfiBuffer buffer)
        {
            return new TreeNodeRecord(TreeNodeKindConverter.Instance.Read(buffer), NullableUInt32Converter.Instance.Read(buffer), (ushort)Int32Converter.Instance.Read(buffer), StringConverter.Instance.Read(buffer), UInt32Converter.Instance.Read(buffer), UInt32Converter.Instance.Read(buffer), UInt32Converter.Instance.Read(buffer), BooleanConverter.Instance.Read(buffer), BooleanConverter.Instance.Read(buffer));
        }

        public override int SizeOf(TreeNodeRecord value)
        {
            return TreeNodeKindConverter.Instance.SizeOf(value.Kind) + NullableUInt32Converter.Instance.SizeOf(value.ParentId) + Int32Converter.Instance.SizeOf(value.Depth) + StringConverter.Instance.SizeOf(value.Name) + UInt32Converter.Instance.SizeOf(value.StartOffset) + UInt32Converter.Instance.SizeOf(value.EndOffset) + UInt32Converter.Instance.SizeOf(value.ChildCount) + BooleanConverter.Instance.SizeOf(value.hasChildren) + BooleanConverter.Instance.SizeOf(value.IsExpanded);
        }

        public override void Write(TreeNodeRecord value, FfiBuffer buffer)
        {
            TreeNodeKindConverter.Instance.Write(value.Kind, buffer);
            NullableUInt32Converter.Instance.Write(value.ParentId, buffer);
            Int32Converter.Instance.Write(value.Depth, buffer);
            StringConverter.Instance.Write(value.Name, buffer);
            UInt32Converter.Instance.Write(value.StartOffset, buffer);
            UInt32Converter.Instance.Write(value.EndOffset, buffer);
            UInt32Converter.Instance.Write(value.ChildCount, buffer);
            BooleanConverter.Instance.Write(value.hasChildren, buffer);
            BooleanConverter.Instance.Write(value.IsExpanded, buffer);
        }

        public TreeNodeRecordConverter() {
        }

        public static TreeNodeRecordConverter Instance = new TreeNodeRecordConverter();
    }

    internal class ItemRecordConverter : FfiConverterRustBuffer<ItemRecord> {

        public override ItemRecord Read(FfiBuffer buffer)
        {
            return new ItemRecord(StringConverter.Instance.Read(buffer), UInt64Converter.Instance.Read(buffer), ListConverters.TreeNodes.Read(buffer));
        }

        public override int SizeOf(ItemRecord value)
        {
            return StringConverter.Instance.SizeOf(value.Title) + UInt64Converter.Instance.SizeOf(value.Total) + ListConverters.TreeNodes.SizeOf(value.Nodes);
        }

        public override void Write(ItemRecord value, FfiBuffer buffer)
        {
            StringConverter.Instance.Write(value.Title, buffer);
            UInt64Converter.Instance.Write(value.Total, buffer);
            ListConverters.TreeNodes.Write(value.Nodes, buffer);
        }

        public ItemRecordConverter() {
        }

        public static ItemRecordConverter Instance = new ItemRecordConverter();
    }


    /*
     * 开始为uniffi生成各种Lift/Lower/Read/Write工具类
     */

    internal class CustomIndexUpdateConverter : FfiConverterRustBuffer<CustomIndexUpdateType> {
        public override CustomIndexUpdateType Read(FfiBuffer buffer)
        {
            int ordinal = buffer.ReadInt() - 1;
            if (Enum.IsDefined(typeof(CustomIndexUpdateType), ((int)ordinal))) {
                return (CustomIndexUpdateType)ordinal;
            } else {
                throw new InternalUniffiException(String.Format(MessageCatalog.GetString(26101), ordinal));
            }
        }

        public override int SizeOf(CustomIndexUpdateType value)
        {
            return 4;
        }

        public override void Write(CustomIndexUpdateType value, FfiBuffer buffer)
        {
            buffer.WriteInt(((int)value) + 1);
        }


        public CustomIndexUpdateConverter() {
        }

        public static CustomIndexUpdateConverter Instance = new CustomIndexUpdateConverter();
    }

    internal class EngineError : UniffiException {
        private EngineError() : base() {
        }

        private EngineError(string message) : base(message) {
        }

        public class TextFailure : EngineError {
            public string Message;

            public TextFailure(string entryPath)
                : base(MessageCatalog.GetString(25881) + entryPath) {
                Message = entryPath;
            }
        }
        public class EmptyFailure : EngineError {
            public EmptyFailure() {
            }
        }
        public class UnitFailure : EngineError {
            public UnitFailure() {
            }
        }
        public class NumberFailure : EngineError {
            public ulong Value;

            public NumberFailure(ulong batchSize)
                : base(MessageCatalog.GetString(25879) + batchSize.ToString()) {
                Value = batchSize;
            }
        }
        public class FlagFailure : EngineError {
            public FlagFailure() {
            }
        }
        public class MarkerFailure : EngineError {
            public MarkerFailure() {
            }
        }
        public class LabelFailure : EngineError {
            public string Text;

            public LabelFailure(string message)
                : base(MessageCatalog.GetString(25861) + message) {
                Text = message;
            }
        }
    }

    /*
     * 开始为uniffi生成各种Lift/Lower/Read/Write工具类
     */

    internal class EngineErrorConverter : FfiConverterRustBuffer<EngineError>, ErrorHandler<EngineError> {
        public override EngineError Read(FfiBuffer buffer)
        {
            int tag = buffer.ReadInt();
            switch (tag) {
                case 1: return new EngineError.TextFailure(StringConverter.Instance.Read(buffer));
                case 2: return new EngineError.EmptyFailure();
                case 3: return new EngineError.UnitFailure();
                case 4: return new EngineError.NumberFailure(UInt64Converter.Instance.Read(buffer));
                case 5: return new EngineError.FlagFailure();
                case 6: return new EngineError.MarkerFailure();
                case 7: return new EngineError.LabelFailure(StringConverter.Instance.Read(buffer));
                default: throw new InternalUniffiException(String.Format(MessageCatalog.GetString(25976), tag));
            }
        }

        public override int SizeOf(EngineError value)
        {
            switch(value) {
                case EngineError.TextFailure inner_value: return 4 + StringConverter.Instance.SizeOf(inner_value.Message);
                case EngineError.EmptyFailure _ when value is EngineError.EmptyFailure:
                    return 4;
                case EngineError.UnitFailure _ when value is EngineError.UnitFailure:
                    return 4;
                case EngineError.NumberFailure inner_value: return 4 + UInt64Converter.Instance.SizeOf(inner_value.Value);
                case EngineError.FlagFailure _ when value is EngineError.FlagFailure:
                    return 4;
                case EngineError.MarkerFailure _ when value is EngineError.MarkerFailure:
                    return 4;
                case EngineError.LabelFailure inner_value: return 4 + StringConverter.Instance.SizeOf(inner_value.Text);
            }

            throw new InternalUniffiException(String.Format(MessageCatalog.GetString(26296), value));
        }

        public override void Write(EngineError value, FfiBuffer buffer)
        {
            switch(value) {
                case EngineError.TextFailure inner_value:
                    buffer.WriteInt(1);
                    StringConverter.Instance.Write(inner_value.Message, buffer);
                    return;
                case EngineError.EmptyFailure _ when value is EngineError.EmptyFailure:
                    buffer.WriteInt(2);
                    return;
                case EngineError.UnitFailure _ when value is EngineError.UnitFailure:
                    buffer.WriteInt(3);
                    return;
                case EngineError.NumberFailure inner_value:
                    buffer.WriteInt(4);
                    UInt64Converter.Instance.Write(inner_value.Value, buffer);
                    return;
                case EngineError.FlagFailure _ when value is EngineError.FlagFailure:
                    buffer.WriteInt(5);
                    return;
                case EngineError.MarkerFailure _ when value is EngineError.MarkerFailure:
                    buffer.WriteInt(6);
                    return;
                case EngineError.LabelFailure inner_value:
                    buffer.WriteInt(7);
                    StringConverter.Instance.Write(inner_value.Text, buffer);
                    return;
            }
            throw new InternalUniffiException(String.Format(MessageCatalog.GetString(26348), value));
        }


        public EngineErrorConverter() {
        }

        public static EngineErrorConverter Instance = new EngineErrorConverter();
    }

    internal class PersistedSourceKindConverter : FfiConverterRustBuffer<PersistedSourceKind> {
        public override PersistedSourceKind Read(FfiBuffer buffer)
        {
            int ordinal = buffer.ReadInt() - 1;
            if (Enum.IsDefined(typeof(PersistedSourceKind), ((int)ordinal))) {
                return (PersistedSourceKind)ordinal;
            } else {
                throw new InternalUniffiException(String.Format(MessageCatalog.GetString(26147), ordinal));
            }
        }

        public override int SizeOf(PersistedSourceKind value)
        {
            return 4;
        }

        public override void Write(PersistedSourceKind value, FfiBuffer buffer)
        {
            buffer.WriteInt(((int)value) + 1);
        }


        public PersistedSourceKindConverter() {
        }

        public static PersistedSourceKindConverter Instance = new PersistedSourceKindConverter();
    }

    internal class PriorityConverter : FfiConverterRustBuffer<Priority> {
        public override Priority Read(FfiBuffer buffer)
        {
            int ordinal = buffer.ReadInt() - 1;
            if (Enum.IsDefined(typeof(Priority), ((int)ordinal))) {
                return (Priority)ordinal;
            } else {
                throw new InternalUniffiException(String.Format(MessageCatalog.GetString(26212), ordinal));
            }
        }

        public override int SizeOf(Priority value)
        {
            return 4;
        }

        public override void Write(Priority value, FfiBuffer buffer)
        {
            buffer.WriteInt(((int)value) + 1);
        }


        public PriorityConverter() {
        }

        public static PriorityConverter Instance = new PriorityConverter();
    }

    internal class QueryTokenKindConverter : FfiConverterRustBuffer<QueryTokenKind> {
        public override QueryTokenKind Read(FfiBuffer buffer)
        {
            int ordinal = buffer.ReadInt() - 1;
            if (Enum.IsDefined(typeof(QueryTokenKind), ((int)ordinal))) {
                return (QueryTokenKind)ordinal;
            } else {
                throw new InternalUniffiException(String.Format(MessageCatalog.GetString(26528), ordinal));
            }
        }

        public override int SizeOf(QueryTokenKind value)
        {
            return 4;
        }

        public override void Write(QueryTokenKind value, FfiBuffer buffer)
        {
            buffer.WriteInt(((int)value) + 1);
        }


        public QueryTokenKindConverter() {
        }

        public static QueryTokenKindConverter Instance = new QueryTokenKindConverter();
    }

    internal class SortByConverter : FfiConverterRustBuffer<SortBy> {
        public override SortBy Read(FfiBuffer buffer)
        {
            int ordinal = buffer.ReadInt() - 1;
            if (Enum.IsDefined(typeof(SortBy), ((int)ordinal))) {
                return (SortBy)ordinal;
            } else {
                throw new InternalUniffiException(String.Format(MessageCatalog.GetString(26598), ordinal));
            }
        }

        public override int SizeOf(SortBy value)
        {
            return 4;
        }

        public override void Write(SortBy value, FfiBuffer buffer)
        {
            buffer.WriteInt(((int)value) + 1);
        }


        public SortByConverter() {
        }

        public static SortByConverter Instance = new SortByConverter();
    }

    internal class SourceKindConverter : FfiConverterRustBuffer<SourceKind> {
        public override SourceKind Read(FfiBuffer buffer)
        {
            int ordinal = buffer.ReadInt() - 1;
            if (Enum.IsDefined(typeof(SourceKind), ((int)ordinal))) {
                return (SourceKind)ordinal;
            } else {
                throw new InternalUniffiException(String.Format(MessageCatalog.GetString(26370), ordinal));
            }
        }

        public override int SizeOf(SourceKind value)
        {
            return 4;
        }

        public override void Write(SourceKind value, FfiBuffer buffer)
        {
            buffer.WriteInt(((int)value) + 1);
        }


        public SourceKindConverter() {
        }

        public static SourceKindConverter Instance = new SourceKindConverter();
    }

    internal class SourceStateConverter : FfiConverterRustBuffer<SourceState> {
        public override SourceState Read(FfiBuffer buffer)
        {
            int ordinal = buffer.ReadInt() - 1;
            if (Enum.IsDefined(typeof(SourceState), ((int)ordinal))) {
                return (SourceState)ordinal;
            } else {
                throw new InternalUniffiException(String.Format(MessageCatalog.GetString(24741), ordinal));
            }
        }

        public override int SizeOf(SourceState value)
        {
            return 4;
        }

        public override void Write(SourceState value, FfiBuffer buffer)
        {
            buffer.WriteInt(((int)value) + 1);
        }


        public SourceStateConverter() {
        }

        public static SourceStateConverter Instance = new SourceStateConverter();
    }

    internal class StringMatcherTypeConverter : FfiConverterRustBuffer<StringMatcherType> {
        public override StringMatcherType Read(FfiBuffer buffer)
        {
            int ordinal = buffer.ReadInt() - 1;
            if (Enum.IsDefined(typeof(StringMatcherType), ((int)ordinal))) {
                return (StringMatcherType)ordinal;
            } else {
                throw new InternalUniffiException(String.Format(MessageCatalog.GetString(24633), ordinal));
            }
        }

        public override int SizeOf(StringMatcherType value)
        {
            return 4;
        }

        public override void Write(StringMatcherType value, FfiBuffer buffer)
        {
            buffer.WriteInt(((int)value) + 1);
        }


        public StringMatcherTypeConverter() {
        }

        public static StringMatcherTypeConverter Instance = new StringMatcherTypeConverter();
    }

    internal class TimeBucketConverter : FfiConverterRustBuffer<TimeBucket> {
        public override TimeBucket Read(FfiBuffer buffer)
        {
            int ordinal = buffer.ReadInt() - 1;
            if (Enum.IsDefined(typeof(TimeBucket), ((int)ordinal))) {
                return (TimeBucket)ordinal;
            } else {
                throw new InternalUniffiException(String.Format(MessageCatalog.GetString(24700), ordinal));
            }
        }

        public override int SizeOf(TimeBucket value)
        {
            return 4;
        }

        public override void Write(TimeBucket value, FfiBuffer buffer)
        {
            buffer.WriteInt(((int)value) + 1);
        }


        public TimeBucketConverter() {
        }

        public static TimeBucketConverter Instance = new TimeBucketConverter();
    }

    internal class TreeNodeKindConverter : FfiConverterRustBuffer<TreeNodeKind> {
        public override TreeNodeKind Read(FfiBuffer buffer)
        {
            int ordinal = buffer.ReadInt() - 1;
            if (Enum.IsDefined(typeof(TreeNodeKind), ((int)ordinal))) {
                return (TreeNodeKind)ordinal;
            } else {
                throw new InternalUniffiException(String.Format(MessageCatalog.GetString(25022), ordinal));
            }
        }

        public override int SizeOf(TreeNodeKind value)
        {
            return 4;
        }

        public override void Write(TreeNodeKind value, FfiBuffer buffer)
        {
            buffer.WriteInt(((int)value) + 1);
        }


        public TreeNodeKindConverter() {
        }

        public static TreeNodeKindConverter Instance = new TreeNodeKindConverter();
    }

    /*
     * 开始为uniffi生成各种Lift/Lower/Read/Write工具类
     */

    internal class NullableUInt32Converter : FfiConverterRustBuffer<uint?> {
        public override uint? Read(FfiBuffer buffer)
        {
            if (buffer.ReadByte() == 0) {
                return null;
            }
            return UInt32Converter.Instance.Read(buffer);
        }

        public override int SizeOf(uint? value)
        {
            if (value == null) {
                return 1;
            }
            return 1 + UInt32Converter.Instance.SizeOf((uint)value);
        }

        public override void Write(uint? value, FfiBuffer buffer)
        {
            if (value == null) {
                buffer.WriteByte(0);
                return;
            }
            buffer.WriteByte(1);
            UInt32Converter.Instance.Write((uint)value, buffer);
        }


        public NullableUInt32Converter() {
        }

        public static NullableUInt32Converter Instance = new NullableUInt32Converter();
    }

    internal class NullableUInt64Converter : FfiConverterRustBuffer<ulong?> {
        public override ulong? Read(FfiBuffer buffer)
        {
            if (buffer.ReadByte() == 0) {
                return null;
            }
            return UInt64Converter.Instance.Read(buffer);
        }

        public override int SizeOf(ulong? value)
        {
            if (value == null) {
                return 1;
            }
            return 1 + UInt64Converter.Instance.SizeOf((ulong)value);
        }

        public override void Write(ulong? value, FfiBuffer buffer)
        {
            if (value == null) {
                buffer.WriteByte(0);
                return;
            }
            buffer.WriteByte(1);
            UInt64Converter.Instance.Write((ulong)value, buffer);
        }


        public NullableUInt64Converter() {
        }

        public static NullableUInt64Converter Instance = new NullableUInt64Converter();
    }

    internal class NullableStringConverter : FfiConverterRustBuffer<string> {
        public override string Read(FfiBuffer buffer)
        {
            if (buffer.ReadByte() == 0) {
                return null;
            }
            return StringConverter.Instance.Read(buffer);
        }

        public override int SizeOf(string value)
        {
            if (value == null) {
                return 1;
            }
            return 1 + StringConverter.Instance.SizeOf(value);
        }

        public override void Write(string value, FfiBuffer buffer)
        {
            if (value == null) {
                buffer.WriteByte(0);
                return;
            }
            buffer.WriteByte(1);
            StringConverter.Instance.Write(value, buffer);
        }


        public NullableStringConverter() {
        }

        public static NullableStringConverter Instance = new NullableStringConverter();
    }

    internal class NullableFacetFilterConverter : FfiConverterRustBuffer<FacetFilter> {
        public override FacetFilter Read(FfiBuffer buffer)
        {
            if (buffer.ReadByte() == 0) {
                return null;
            }
            return FacetFilterConverter.Instance.Read(buffer);
        }

        public override int SizeOf(FacetFilter value)
        {
            if (value == null) {
                return 1;
            }
            return 1 + FacetFilterConverter.Instance.SizeOf(value);
        }

        public override void Write(FacetFilter value, FfiBuffer buffer)
        {
            if (value == null) {
                buffer.WriteByte(0);
                return;
            }
            buffer.WriteByte(1);
            FacetFilterConverter.Instance.Write(value, buffer);
        }


        public NullableFacetFilterConverter() {
        }

        public static NullableFacetFilterConverter Instance = new NullableFacetFilterConverter();
    }

    internal class NullableIndexStatusConverter : FfiConverterRustBuffer<IndexStatus> {
        public override IndexStatus Read(FfiBuffer buffer)
        {
            if (buffer.ReadByte() == 0) {
                return null;
            }
            return IndexStatusConverter.Instance.Read(buffer);
        }

        public override int SizeOf(IndexStatus value)
        {
            if (value == null) {
                return 1;
            }
            return 1 + IndexStatusConverter.Instance.SizeOf(value);
        }

        public override void Write(IndexStatus value, FfiBuffer buffer)
        {
            if (value == null) {
                buffer.WriteByte(0);
                return;
            }
            buffer.WriteByte(1);
            IndexStatusConverter.Instance.Write(value, buffer);
        }


        public NullableIndexStatusConverter() {
        }

        public static NullableIndexStatusConverter Instance = new NullableIndexStatusConverter();
    }
}
