/*
 * Turns four record types into bytes in a shared FfiBuffer and back, by passing each field to its
 * own converter in turn. A record's encoding is simply its fields' encodings placed one after
 * another. For each type, Read, SizeOf and Write go through the same fields in the same order, and
 * that order alone defines the byte layout, so the three methods must change together. SizeOf lets
 * a caller size the buffer before Write fills it. A nested record is handled by its own singleton
 * converter.
 */
namespace uniffi.zenmevel_engine {
/// <summary>
/// The field order is the wire layout: title, kind, state, enabled flag, optional description, item
/// count, then optional index status.
/// </summary>
internal class SourceInfoConverter: FfiConverterRustBuffer<SourceInfo> {
    public override SourceInfo Read(FfiBuffer buffer) {
        // C# evaluates named arguments in the order they are written, not in the constructor's
        // parameter order, so the order of these lines sets the read sequence; moving one line
        // shifts every field after it.
        return new SourceInfo(
            title: StringConverter.Instance.Read(buffer),
            kind: SourceKindConverter.Instance.Read(buffer),
            state: SourceStateConverter.Instance.Read(buffer),
            isEnabled: BooleanConverter.Instance.Read(buffer),
            description: NullableStringConverter.Instance.Read(buffer),
            itemCount: UInt32Converter.Instance.Read(buffer),
            details: NullableIndexStatusConverter.Instance.Read(buffer)
            );
    }

    /// <summary>
    /// The result is the sum of each field's encoded size, so it equals the number of bytes Write
    /// emits for the same value; a mismatch would leave the buffer sized wrong.
    /// </summary>
    public override int SizeOf(SourceInfo value) {
        return
            StringConverter.Instance.SizeOf(value.Title) +
            SourceKindConverter.Instance.SizeOf(value.Kind) +
            SourceStateConverter.Instance.SizeOf(value.State) +
            BooleanConverter.Instance.SizeOf(value.IsEnabled) +
            NullableStringConverter.Instance.SizeOf(value.Description) +
            UInt32Converter.Instance.SizeOf(value.itemCount) +
            NullableIndexStatusConverter.Instance.SizeOf(value.Details);
    }

    /// <summary>
    /// Each call moves the buffer position forward, so these statements must stay in the same order
    /// as the arguments in Read.
    /// </summary>
    public override void Write(SourceInfo value, FfiBuffer buffer) {
        StringConverter.Instance.Write(value.Title, buffer);
        SourceKindConverter.Instance.Write(value.Kind, buffer);
        SourceStateConverter.Instance.Write(value.State, buffer);
        BooleanConverter.Instance.Write(value.IsEnabled, buffer);
        NullableStringConverter.Instance.Write(value.Description, buffer);
        UInt32Converter.Instance.Write(value.itemCount, buffer);
        // The optional status is the last field, so it is read last and counted last in SizeOf.
        NullableIndexStatusConverter.Instance.Write(value.Details, buffer);
    }


    public SourceInfoConverter() {
    }
    /// <summary>
    /// One shared instance serves every call; the class has no instance fields, so reusing it
    /// across values needs no reset.
    /// </summary>
    public static SourceInfoConverter Instance = new SourceInfoConverter();
}

/// <summary>
/// The layout is three 64-bit counters, then slot statistics, then five page records, each going
/// through the same PageInfo converter.
/// </summary>
internal class IndexStatusConverter: FfiConverterRustBuffer<IndexStatus> {
    public override IndexStatus Read(FfiBuffer buffer) {
        return new IndexStatus(
            rootCount: UInt64Converter.Instance.Read(buffer),
            itemCount: UInt64Converter.Instance.Read(buffer),
            pendingCount: UInt64Converter.Instance.Read(buffer),
            slots: SlotStatisticsConverter.Instance.Read(buffer),
            pageInfo1: PageInfoConverter.Instance.Read(buffer),
            pageInfo2: PageInfoConverter.Instance.Read(buffer),
            pageInfo3: PageInfoConverter.Instance.Read(buffer),
            pageInfo4: PageInfoConverter.Instance.Read(buffer),
            pageInfo5: PageInfoConverter.Instance.Read(buffer)
            );
    }

    /// <summary>
    /// Each of the five page records is measured on its own value, so the total stays correct
    /// whatever size PageInfoConverter reports for each one.
    /// </summary>
    public override int SizeOf(IndexStatus value) {
        return
            UInt64Converter.Instance.SizeOf(value.rootCount) +
            UInt64Converter.Instance.SizeOf(value.itemCount) +
            UInt64Converter.Instance.SizeOf(value.pendingCount) +
            SlotStatisticsConverter.Instance.SizeOf(value.slots) +
            PageInfoConverter.Instance.SizeOf(value.pageInfo1) +
            PageInfoConverter.Instance.SizeOf(value.pageInfo2) +
            PageInfoConverter.Instance.SizeOf(value.pageInfo3) +
            PageInfoConverter.Instance.SizeOf(value.pageInfo4) +
            PageInfoConverter.Instance.SizeOf(value.pageInfo5);
    }

    public override void Write(IndexStatus value, FfiBuffer buffer) {
        UInt64Converter.Instance.Write(value.rootCount, buffer);
        UInt64Converter.Instance.Write(value.itemCount, buffer);
        UInt64Converter.Instance.Write(value.pendingCount, buffer);
        SlotStatisticsConverter.Instance.Write(value.slots, buffer);
        // The names pageInfo1 through pageInfo5 only mark positions; swapping two of these writes
        // leaves SizeOf unchanged but gives each page to the wrong field on read.
        PageInfoConverter.Instance.Write(value.pageInfo1, buffer);
        PageInfoConverter.Instance.Write(value.pageInfo2, buffer);
        PageInfoConverter.Instance.Write(value.pageInfo3, buffer);
        PageInfoConverter.Instance.Write(value.pageInfo4, buffer);
        PageInfoConverter.Instance.Write(value.pageInfo5, buffer);
    }


    public IndexStatusConverter() {
    }
    public static IndexStatusConverter Instance = new IndexStatusConverter();
}

/// <summary>
/// Unlike SourceInfo, this record has a root string after the name, an optional error, and an
/// optional 64-bit total size placed before a 32-bit item count.
/// </summary>
internal class SourceSnapshotConverter: FfiConverterRustBuffer<SourceSnapshot> {
    public override SourceSnapshot Read(FfiBuffer buffer) {
        return new SourceSnapshot(
            name: StringConverter.Instance.Read(buffer),
            root: StringConverter.Instance.Read(buffer),
            kind: SourceKindConverter.Instance.Read(buffer),
            state: SourceStateConverter.Instance.Read(buffer),
            enabled: BooleanConverter.Instance.Read(buffer),
            lastError: NullableStringConverter.Instance.Read(buffer),
            totalSize: NullableUInt64Converter.Instance.Read(buffer),
            itemCount: UInt32Converter.Instance.Read(buffer)
            );
    }

    public override int SizeOf(SourceSnapshot value) {
        return
            StringConverter.Instance.SizeOf(value.Name) +
            StringConverter.Instance.SizeOf(value.Root) +
            SourceKindConverter.Instance.SizeOf(value.Kind) +
            SourceStateConverter.Instance.SizeOf(value.State) +
            BooleanConverter.Instance.SizeOf(value.Enabled) +
            NullableStringConverter.Instance.SizeOf(value.LastError) +
            NullableUInt64Converter.Instance.SizeOf(value.TotalSize) +
            UInt32Converter.Instance.SizeOf(value.ItemCount);
    }

    public override void Write(SourceSnapshot value, FfiBuffer buffer) {
        StringConverter.Instance.Write(value.Name, buffer);
        StringConverter.Instance.Write(value.Root, buffer);
        SourceKindConverter.Instance.Write(value.Kind, buffer);
        SourceStateConverter.Instance.Write(value.State, buffer);
        BooleanConverter.Instance.Write(value.Enabled, buffer);
        NullableStringConverter.Instance.Write(value.LastError, buffer);
        // The optional total size comes before the item count in all three methods; Read lists
        // totalSize ahead of itemCount to match.
        NullableUInt64Converter.Instance.Write(value.TotalSize, buffer);
        UInt32Converter.Instance.Write(value.ItemCount, buffer);
    }


    public SourceSnapshotConverter() {
    }
    public static SourceSnapshotConverter Instance = new SourceSnapshotConverter();
}

/// <summary>
/// Pairs a query string with a matcher type, string first, and all three methods use this two-field
/// layout.
/// </summary>
internal class QueryMatcherConverter: FfiConverterRustBuffer<QueryMatcher> {
    public override QueryMatcher Read(FfiBuffer buffer) {
        return new QueryMatcher(
            query: StringConverter.Instance.Read(buffer),
            matcherType: StringMatcherTypeConverter.Instance.Read(buffer)
            );
    }

    public override int SizeOf(QueryMatcher value) {
        return
            StringConverter.Instance.SizeOf(value.Query) +
            StringMatcherTypeConverter.Instance.SizeOf(value.MatcherType);
    }

    public override void Write(QueryMatcher value, FfiBuffer buffer) {
        StringConverter.Instance.Write(value.Query, buffer);
        // Writing the type before the query would not change SizeOf, so an ordering slip would go
        // unnoticed until values are read back.
        StringMatcherTypeConverter.Instance.Write(value.MatcherType, buffer);
    }


    public QueryMatcherConverter() {
    }
    public static QueryMatcherConverter Instance = new QueryMatcherConverter();
}
}
