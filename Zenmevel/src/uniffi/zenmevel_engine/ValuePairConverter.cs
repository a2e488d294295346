/*
 * Converts four record types to and from an FfiBuffer by handing each field, in a fixed order, to
 * the converter for that field's type. Nested records reuse these converters: FacetSummary's lists
 * are encoded through a ValuePair list converter. Read, Write and SizeOf in each class must visit
 * the same fields in the same order, because Read takes values from the stream by position alone.
 * Each class exposes one shared static Instance.
 */
namespace uniffi.zenmevel_engine {
/// <summary>
/// Encodes a ValuePair as its string Key followed by its 64-bit Count.
/// </summary>
internal class ValuePairConverter : FfiConverterRustBuffer<ValuePair> {
        public static ValuePairConverter Instance = new ValuePairConverter();

        public override ValuePair Read(FfiBuffer stream) {
            // C# evaluates constructor arguments left to right, so the key is consumed from the
            // stream before the count, matching Write.
            return new ValuePair(
                StringConverter.Instance.Read(stream),
                UInt64Converter.Instance.Read(stream)
            );
        }

        public override int SizeOf(ValuePair value) {
            // The total must equal the bytes Write emits, since it is the sum of the same
            // per-field sizes in the same order.
            return StringConverter.Instance.SizeOf(value.Key) +
                UInt64Converter.Instance.SizeOf(value.Count);
        }

        public override void Write(ValuePair value, FfiBuffer stream) {
            StringConverter.Instance.Write(value.Key, stream);
            UInt64Converter.Instance.Write(value.Count, stream);
        }
    }
    internal class FacetGroupConverter : FfiConverterRustBuffer<FacetGroup> {
        public static FacetGroupConverter Instance = new FacetGroupConverter();

        public override FacetGroup Read(FfiBuffer stream) {
            // Reads Name first, then the Extensions string list, mirroring Write below.
            return new FacetGroup(
                StringConverter.Instance.Read(stream),
                ListConverters.Strings.Read(stream)
            );
        }

        public override int SizeOf(FacetGroup value) {
            return StringConverter.Instance.SizeOf(value.Name) +
                ListConverters.Strings.SizeOf(value.Extensions);
        }

        public override void Write(FacetGroup value, FfiBuffer stream) {
            StringConverter.Instance.Write(value.Name, stream);
            ListConverters.Strings.Write(value.Extensions, stream);
        }
    }
    internal class FacetFilterConverter : FfiConverterRustBuffer<FacetFilter> {
        public static FacetFilterConverter Instance = new FacetFilterConverter();

        public override FacetFilter Read(FfiBuffer stream) {
            // The two booleans are told apart only by position: the first is IncludeFiles, the
            // second IncludeFolders. Reordering either side would silently swap the flags, since
            // both have the same type.
            return new FacetFilter(
                BooleanConverter.Instance.Read(stream),
                BooleanConverter.Instance.Read(stream),
                ListConverters.Strings.Read(stream),
                ListConverters.Strings.Read(stream),
                NullableTimeBucketConverter.Instance.Read(stream)
            );
        }

        public override int SizeOf(FacetFilter value) {
            return BooleanConverter.Instance.SizeOf(value.IncludeFiles) +
                BooleanConverter.Instance.SizeOf(value.IncludeFolders) +
                ListConverters.Strings.SizeOf(value.Extensions) +
                ListConverters.Strings.SizeOf(value.OtherFilesExcluding) +
                NullableTimeBucketConverter.Instance.SizeOf(value.TimeFilter);
        }

        /// <summary>
        /// Write must keep this exact field order, or Read on the other side would assign values to
        /// the wrong fields.
        /// </summary>
        public override void Write(FacetFilter value, FfiBuffer stream) {
            BooleanConverter.Instance.Write(value.IncludeFiles, stream);
            BooleanConverter.Instance.Write(value.IncludeFolders, stream);
            ListConverters.Strings.Write(value.Extensions, stream);
            ListConverters.Strings.Write(value.OtherFilesExcluding, stream);
            NullableTimeBucketConverter.Instance.Write(value.TimeFilter, stream);
        }
    }
    internal class FacetSummaryConverter : FfiConverterRustBuffer<FacetSummary> {
        public static FacetSummaryConverter Instance = new FacetSummaryConverter();

        public override FacetSummary Read(FfiBuffer stream) {
            // Three UInt64 values arrive as TotalSize, IndexedSize and fileCount, then three
            // ValuePair lists as ExtensionCounts, FolderCounts and Changed. Same-typed fields are
            // matched by position only.
            return new FacetSummary(
                BooleanConverter.Instance.Read(stream),
                UInt64Converter.Instance.Read(stream),
                UInt64Converter.Instance.Read(stream),
                UInt64Converter.Instance.Read(stream),
                ListConverters.ValuePairs.Read(stream),
                ListConverters.ValuePairs.Read(stream),
                ListConverters.ValuePairs.Read(stream)
            );
        }

        public override int SizeOf(FacetSummary value) {
            // SizeOf adds the size of each of the seven fields, in the same order that Write emits
            // them.
            return BooleanConverter.Instance.SizeOf(value.IsReady) +
                UInt64Converter.Instance.SizeOf(value.TotalSize) +
                UInt64Converter.Instance.SizeOf(value.IndexedSize) +
                UInt64Converter.Instance.SizeOf(value.fileCount) +
                ListConverters.ValuePairs.SizeOf(value.ExtensionCounts) +
                ListConverters.ValuePairs.SizeOf(value.FolderCounts) +
                ListConverters.ValuePairs.SizeOf(value.Changed);
        }

        public override void Write(FacetSummary value, FfiBuffer stream) {
            BooleanConverter.Instance.Write(value.IsReady, stream);
            UInt64Converter.Instance.Write(value.TotalSize, stream);
            UInt64Converter.Instance.Write(value.IndexedSize, stream);
            UInt64Converter.Instance.Write(value.fileCount, stream);
            // Each of these lists is written with the ValuePair list converter, so every element
            // is a key string followed by a count.
            ListConverters.ValuePairs.Write(value.ExtensionCounts, stream);
            ListConverters.ValuePairs.Write(value.FolderCounts, stream);
            ListConverters.ValuePairs.Write(value.Changed, stream);
        }
    }
}
