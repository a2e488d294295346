namespace uniffi.zenmevel_engine {
internal class SearchStateConverter: FfiConverterRustBuffer<SearchState> {
    public override SearchState Read(FfiBuffer buffer) {
        return new SearchState(
            sourceId: Int64Converters.NumericConverter.Read(buffer),
            kind: SourceKindConverter.Instance.Read(buffer),
            state: SourceStateConverter.Instance.Read(buffer),
            enabled: BoolCodec.BooleanConverter.Read(buffer),
            name: NullableStringConverter.Instance.Read(buffer),
            itemCount: CountConverters.Instance.Read(buffer),
            status: NullableHandleConverter.Instance.Read(buffer)
            );
    }

    public override int SizeOf(SearchState value) {
        return
            Int64Converters.NumericConverter.SizeOf(value.sourceId) +
            SourceKindConverter.Instance.SizeOf(value.kind) +
            SourceStateConverter.Instance.SizeOf(value.state) +
            BoolCodec.BooleanConverter.SizeOf(value.enabled) +
            NullableStringConverter.Instance.SizeOf(value.name) +
            CountConverters.Instance.SizeOf(value.itemCount) +
            NullableHandleConverter.Instance.SizeOf(value.status);
    }

    public override void Write(SearchState value, FfiBuffer buffer) {
        Int64Converters.NumericConverter.Write(value.sourceId, buffer);
        SourceKindConverter.Instance.Write(value.kind, buffer);
        SourceStateConverter.Instance.Write(value.state, buffer);
        BoolCodec.BooleanConverter.Write(value.enabled, buffer);
        NullableStringConverter.Instance.Write(value.name, buffer);
        CountConverters.Instance.Write(value.itemCount, buffer);
        NullableHandleConverter.Instance.Write(value.status, buffer);
    }


    public SearchStateConverter() {
    }
    public static SearchStateConverter Instance = new SearchStateConverter();
}

internal class IndexStatusConverter: FfiConverterRustBuffer<IndexStatus> {
    public override IndexStatus Read(FfiBuffer buffer) {
        return new IndexStatus(
            rootCount: CoreConverters.PrimitiveConverter.Read(buffer),
            itemCount: CoreConverters.PrimitiveConverter.Read(buffer),
            pendingCount: CoreConverters.PrimitiveConverter.Read(buffer),
            slots: SlotsConverter.Instance.Read(buffer),
            pageInfo1: PageInfoConverter.INSTANCE.Read(buffer),
            pageInfo2: PageInfoConverter.INSTANCE.Read(buffer),
            pageInfo3: PageInfoConverter.INSTANCE.Read(buffer),
            pageInfo4: PageInfoConverter.INSTANCE.Read(buffer),
            pageInfo5: PageInfoConverter.INSTANCE.Read(buffer)
            );
    }

    public override int SizeOf(IndexStatus value) {
        return
            CoreConverters.PrimitiveConverter.SizeOf(value.rootCount) +
            CoreConverters.PrimitiveConverter.SizeOf(value.itemCount) +
            CoreConverters.PrimitiveConverter.SizeOf(value.pendingCount) +
            SlotsConverter.Instance.SizeOf(value.slots) +
            PageInfoConverter.INSTANCE.SizeOf(value.pageInfo1) +
            PageInfoConverter.INSTANCE.SizeOf(value.pageInfo2) +
            PageInfoConverter.INSTANCE.SizeOf(value.pageInfo3) +
            PageInfoConverter.INSTANCE.SizeOf(value.pageInfo4) +
            PageInfoConverter.INSTANCE.SizeOf(value.pageInfo5);
    }

    public override void Write(IndexStatus value, FfiBuffer buffer) {
        CoreConverters.PrimitiveConverter.Write(value.rootCount, buffer);
        CoreConverters.PrimitiveConverter.Write(value.itemCount, buffer);
        CoreConverters.PrimitiveConverter.Write(value.pendingCount, buffer);
        SlotsConverter.Instance.Write(value.slots, buffer);
        PageInfoConverter.INSTANCE.Write(value.pageInfo1, buffer);
        PageInfoConverter.INSTANCE.Write(value.pageInfo2, buffer);
        PageInfoConverter.INSTANCE.Write(value.pageInfo3, buffer);
        PageInfoConverter.INSTANCE.Write(value.pageInfo4, buffer);
        PageInfoConverter.INSTANCE.Write(value.pageInfo5, buffer);
    }


    public IndexStatusConverter() {
    }
    public static IndexStatusConverter Instance = new IndexStatusConverter();
}

internal class ScanReportConverter: FfiConverterRustBuffer<ScanReport> {
    public override ScanReport Read(FfiBuffer buffer) {
        return new ScanReport(
            sourceId: Int64Converters.NumericConverter.Read(buffer),
            duration: Int64Converters.NumericConverter.Read(buffer),
            kind: SourceKindConverter.Instance.Read(buffer),
            state: SourceStateConverter.Instance.Read(buffer),
            enabled: BoolCodec.BooleanConverter.Read(buffer),
            name: NullableStringConverter.Instance.Read(buffer),
            totalSize: NullableUInt64Converter.Instance.Read(buffer),
            itemCount: CountConverters.Instance.Read(buffer)
            );
    }

    public override int SizeOf(ScanReport value) {
        return
            Int64Converters.NumericConverter.SizeOf(value.sourceId) +
            Int64Converters.NumericConverter.SizeOf(value.duration) +
            SourceKindConverter.Instance.SizeOf(value.kind) +
            SourceStateConverter.Instance.SizeOf(value.state) +
            BoolCodec.BooleanConverter.SizeOf(value.enabled) +
            NullableStringConverter.Instance.SizeOf(value.name) +
            NullableUInt64Converter.Instance.SizeOf(value.totalSize) +
            CountConverters.Instance.SizeOf(value.itemCount);
    }

    public override void Write(ScanReport value, FfiBuffer buffer) {
        Int64Converters.NumericConverter.Write(value.sourceId, buffer);
        Int64Converters.NumericConverter.Write(value.duration, buffer);
        SourceKindConverter.Instance.Write(value.kind, buffer);
        SourceStateConverter.Instance.Write(value.state, buffer);
        BoolCodec.BooleanConverter.Write(value.enabled, buffer);
        NullableStringConverter.Instance.Write(value.name, buffer);
        NullableUInt64Converter.Instance.Write(value.totalSize, buffer);
        CountConverters.Instance.Write(value.itemCount, buffer);
    }


    public ScanReportConverter() {
    }
    public static ScanReportConverter Instance = new ScanReportConverter();
}

internal class PagedResultConverter: FfiConverterRustBuffer<PagedResult> {
    public override PagedResult Read(FfiBuffer buffer) {
        return new PagedResult(
            total: Int64Converters.NumericConverter.Read(buffer),
            matcherType: StringMatcherTypeConverter.Instance.Read(buffer)
            );
    }

    public override int SizeOf(PagedResult value) {
        return
            Int64Converters.NumericConverter.SizeOf(value.total) +
            StringMatcherTypeConverter.Instance.SizeOf(value.matcherType);
    }

    public override void Write(PagedResult value, FfiBuffer buffer) {
        Int64Converters.NumericConverter.Write(value.total, buffer);
        StringMatcherTypeConverter.Instance.Write(value.matcherType, buffer);
    }


    public PagedResultConverter() {
    }
    public static PagedResultConverter Instance = new PagedResultConverter();
}
}
