namespace uniffi.zenmevel_engine;

internal class SlotsConverter : FfiConverterRustBuffer<SlotsRecord>
{
    public override SlotsRecord Read(FfiBuffer buf)
    {
        ulong slotCount = UInt64Converter.Instance.Read(buf);
        ulong psn = UInt64Converter.Instance.Read(buf);
        ulong pso = UInt64Converter.Instance.Read(buf);
        ulong psp = UInt64Converter.Instance.Read(buf);
        ulong psq = UInt64Converter.Instance.Read(buf);
        ulong psr = UInt64Converter.Instance.Read(buf);
        ulong pss = UInt64Converter.Instance.Read(buf);
        ulong pst = UInt64Converter.Instance.Read(buf);
        return new SlotsRecord(slotCount, psn, pso, psp, psq, psr, pss, pst);
    }

    public override int SizeOf(SlotsRecord value)
    {
        return
              UInt64Converter.Instance.SizeOf(value.slotCount)
            + UInt64Converter.Instance.SizeOf(value.psn)
            + UInt64Converter.Instance.SizeOf(value.pso)
            + UInt64Converter.Instance.SizeOf(value.psp)
            + UInt64Converter.Instance.SizeOf(value.psq)
            + UInt64Converter.Instance.SizeOf(value.psr)
            + UInt64Converter.Instance.SizeOf(value.pss)
            + UInt64Converter.Instance.SizeOf(value.pst);
    }

    public override void Write(SlotsRecord value, FfiBuffer buf)
    {
        UInt64Converter.Instance.Write(value.slotCount, buf);
        UInt64Converter.Instance.Write(value.psn, buf);
        UInt64Converter.Instance.Write(value.pso, buf);
        UInt64Converter.Instance.Write(value.psp, buf);
        UInt64Converter.Instance.Write(value.psq, buf);
        UInt64Converter.Instance.Write(value.psr, buf);
        UInt64Converter.Instance.Write(value.pss, buf);
        UInt64Converter.Instance.Write(value.pst, buf);
    }
    public static SlotsConverter Instance = new SlotsConverter();
}



internal class PageConverter : FfiConverterRustBuffer<PageRecord>
{
    public override PageRecord Read(FfiBuffer buf)
    {
        var psv = ErrorHandlers.Instance.Read(buf);
        ulong psw = UInt64Converter.Instance.Read(buf);
        bool psx = BooleanConverter.Instance.Read(buf);
        ulong psy = UInt64Converter.Instance.Read(buf);
        string psz = NullableStringConverter.Instance.Read(buf);
        return new PageRecord(psv, psw, psx, psy, psz);
    }

    public override int SizeOf(PageRecord value)
    {
        return
              ErrorHandlers.Instance.SizeOf(value.psv)
            + UInt64Converter.Instance.SizeOf(value.psw)
            + BooleanConverter.Instance.SizeOf(value.psx)
            + UInt64Converter.Instance.SizeOf(value.psy)
            + NullableStringConverter.Instance.SizeOf(value.psz);
    }

    public override void Write(PageRecord value, FfiBuffer buf)
    {
        ErrorHandlers.Instance.Write(value.psv, buf);
        UInt64Converter.Instance.Write(value.psw, buf);
        BooleanConverter.Instance.Write(value.psx, buf);
        UInt64Converter.Instance.Write(value.psy, buf);
        NullableStringConverter.Instance.Write(value.psz, buf);
    }
    public static PageConverter Instance = new PageConverter();
}


internal class ListingConverter : FfiConverterRustBuffer<ListingRecord>
{
    public override ListingRecord Read(FfiBuffer buf)
    {
        var ptb = ErrorHandlers.Instance.Read(buf);
        ulong ptc = UInt64Converter.Instance.Read(buf);
        ulong ptd = UInt64Converter.Instance.Read(buf);
        bool pte = BooleanConverter.Instance.Read(buf);
        string ptf = NullableStringConverter.Instance.Read(buf);
        var ptg = MapConverter.Instance.Read(buf);
        return new ListingRecord(ptb, ptc, ptd, pte, ptf, ptg);
    }

    public override int SizeOf(ListingRecord value)
    {
        return
              ErrorHandlers.Instance.SizeOf(value.ptb)
            + UInt64Converter.Instance.SizeOf(value.ptc)
            + UInt64Converter.Instance.SizeOf(value.ptd)
            + BooleanConverter.Instance.SizeOf(value.pte)
            + NullableStringConverter.Instance.SizeOf(value.ptf)
            + MapConverter.Instance.SizeOf(value.ptg);
    }

    public override void Write(ListingRecord value, FfiBuffer buf)
    {
        ErrorHandlers.Instance.Write(value.ptb, buf);
        UInt64Converter.Instance.Write(value.ptc, buf);
        UInt64Converter.Instance.Write(value.ptd, buf);
        BooleanConverter.Instance.Write(value.pte, buf);
        NullableStringConverter.Instance.Write(value.ptf, buf);
        MapConverter.Instance.Write(value.ptg, buf);
    }
    public static ListingConverter Instance = new ListingConverter();
}
