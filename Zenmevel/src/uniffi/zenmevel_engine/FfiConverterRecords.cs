namespace uniffi.zenmevel_engine;

internal class SlotStatisticsConverter : FfiConverterRustBuffer<SlotStatistics>
{
    public override SlotStatistics Read(FfiBuffer buf)
    {
        ulong slotCount = UInt64Converter.Instance.Read(buf);
        ulong byteLength = UInt64Converter.Instance.Read(buf);
        ulong generation = UInt64Converter.Instance.Read(buf);
        ulong firstIndex = UInt64Converter.Instance.Read(buf);
        ulong lastIndex = UInt64Converter.Instance.Read(buf);
        ulong capacity = UInt64Converter.Instance.Read(buf);
        ulong checksum = UInt64Converter.Instance.Read(buf);
        ulong revision = UInt64Converter.Instance.Read(buf);
        return new SlotStatistics(slotCount, byteLength, generation, firstIndex, lastIndex, capacity, checksum, revision);
    }

    public override int SizeOf(SlotStatistics value)
    {
        return
              UInt64Converter.Instance.SizeOf(value.slotCount)
            + UInt64Converter.Instance.SizeOf(value.ByteLength)
            + UInt64Converter.Instance.SizeOf(value.Generation)
            + UInt64Converter.Instance.SizeOf(value.FirstIndex)
            + UInt64Converter.Instance.SizeOf(value.LastIndex)
            + UInt64Converter.Instance.SizeOf(value.Capacity)
            + UInt64Converter.Instance.SizeOf(value.Checksum)
            + UInt64Converter.Instance.SizeOf(value.Revision);
    }

    public override void Write(SlotStatistics value, FfiBuffer buf)
    {
        UInt64Converter.Instance.Write(value.slotCount, buf);
        UInt64Converter.Instance.Write(value.ByteLength, buf);
        UInt64Converter.Instance.Write(value.Generation, buf);
        UInt64Converter.Instance.Write(value.FirstIndex, buf);
        UInt64Converter.Instance.Write(value.LastIndex, buf);
        UInt64Converter.Instance.Write(value.Capacity, buf);
        UInt64Converter.Instance.Write(value.Checksum, buf);
        UInt64Converter.Instance.Write(value.Revision, buf);
    }
    public static SlotStatisticsConverter Instance = new SlotStatisticsConverter();
}



internal class PageConverter : FfiConverterRustBuffer<PageRecord>
{
    public override PageRecord Read(FfiBuffer buf)
    {
        var psv = StringConverter.Instance.Read(buf);
        ulong psw = UInt64Converter.Instance.Read(buf);
        bool psx = BooleanConverter.Instance.Read(buf);
        ulong psy = UInt64Converter.Instance.Read(buf);
        string psz = NullableStringConverter.Instance.Read(buf);
        return new PageRecord(psv, psw, psx, psy, psz);
    }

    public override int SizeOf(PageRecord value)
    {
        return
              StringConverter.Instance.SizeOf(value.psv)
            + UInt64Converter.Instance.SizeOf(value.psw)
            + BooleanConverter.Instance.SizeOf(value.psx)
            + UInt64Converter.Instance.SizeOf(value.psy)
            + NullableStringConverter.Instance.SizeOf(value.psz);
    }

    public override void Write(PageRecord value, FfiBuffer buf)
    {
        StringConverter.Instance.Write(value.psv, buf);
        UInt64Converter.Instance.Write(value.psw, buf);
        BooleanConverter.Instance.Write(value.psx, buf);
        UInt64Converter.Instance.Write(value.psy, buf);
        NullableStringConverter.Instance.Write(value.psz, buf);
    }
    public static PageConverter Instance = new PageConverter();
}


internal class SearchResultsPageConverter : FfiConverterRustBuffer<SearchResultsPage>
{
    public override SearchResultsPage Read(FfiBuffer buf)
    {
        var sessionId = StringConverter.Instance.Read(buf);
        ulong cursor = UInt64Converter.Instance.Read(buf);
        ulong hitCount = UInt64Converter.Instance.Read(buf);
        bool caseSensitive = BooleanConverter.Instance.Read(buf);
        string scope = NullableStringConverter.Instance.Read(buf);
        var hits = ListConverters.SearchHits.Read(buf);
        return new SearchResultsPage(sessionId, cursor, hitCount, caseSensitive, scope, hits);
    }

    public override int SizeOf(SearchResultsPage value)
    {
        return
              StringConverter.Instance.SizeOf(value.SessionId)
            + UInt64Converter.Instance.SizeOf(value.Cursor)
            + UInt64Converter.Instance.SizeOf(value.HitCount)
            + BooleanConverter.Instance.SizeOf(value.CaseSensitive)
            + NullableStringConverter.Instance.SizeOf(value.Scope)
            + ListConverters.SearchHits.SizeOf(value.Hits);
    }

    public override void Write(SearchResultsPage value, FfiBuffer buf)
    {
        StringConverter.Instance.Write(value.SessionId, buf);
        UInt64Converter.Instance.Write(value.Cursor, buf);
        UInt64Converter.Instance.Write(value.HitCount, buf);
        BooleanConverter.Instance.Write(value.CaseSensitive, buf);
        NullableStringConverter.Instance.Write(value.Scope, buf);
        ListConverters.SearchHits.Write(value.Hits, buf);
    }
    public static SearchResultsPageConverter Instance = new SearchResultsPageConverter();
}
