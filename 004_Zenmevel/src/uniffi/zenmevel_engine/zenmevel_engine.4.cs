using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace uniffi.zenmevel_engine {
class SixFieldRecordConverter: FfiConverterRustBuffer<SixFieldRecord> {
    public override SixFieldRecord Read(FfiBuffer a) {
        return new SixFieldRecord(
            Int64Converters.NumericConverter.Read(a),
            FourFieldRecordConverter2.Instance.Read(a),
            FlagConverters.Instance.Read(a),
            NullableUInt64Converter.Instance.Read(a),
            NullableUInt64Converter.Instance.Read(a),
            NullableUInt64Converter.Instance.Read(a)
        );
    }
    public override int SizeOf(SixFieldRecord a) {
        return
            Int64Converters.NumericConverter.SizeOf(a.Id) +
            FourFieldRecordConverter2.Instance.SizeOf(a.Details) +
            FlagConverters.Instance.SizeOf(a.Flag) +
            NullableUInt64Converter.Instance.SizeOf(a.Value1) +
            NullableUInt64Converter.Instance.SizeOf(a.Value2) +
            NullableUInt64Converter.Instance.SizeOf(a.Value3)
        ;
    }
    public override void Write(SixFieldRecord a, FfiBuffer b) {
        Int64Converters.NumericConverter.Write(a.Id, b);
        FourFieldRecordConverter2.Instance.Write(a.Details, b);
        FlagConverters.Instance.Write(a.Flag, b);
        NullableUInt64Converter.Instance.Write(a.Value1, b);
        NullableUInt64Converter.Instance.Write(a.Value2, b);
        NullableUInt64Converter.Instance.Write(a.Value3, b);
    }
    public static SixFieldRecordConverter Instance = new SixFieldRecordConverter();
}
class OneFieldRecordConverter: FfiConverterRustBuffer<OneFieldRecord> {
    public override OneFieldRecord Read(FfiBuffer a) {
        return new OneFieldRecord(
            SingleValueConverters.Instance.Read(a)
        );
    }
    public override int SizeOf(OneFieldRecord a) {
        return
            SingleValueConverters.Instance.SizeOf(a.Value)
        ;
    }
    public override void Write(OneFieldRecord a, FfiBuffer b) {
        SingleValueConverters.Instance.Write(a.Value, b);
    }
    public static OneFieldRecordConverter Instance = new OneFieldRecordConverter();
}
class TwoFieldRecordConverter: FfiConverterRustBuffer<TwoFieldRecord> {
    public override TwoFieldRecord Read(FfiBuffer a) {
        return new TwoFieldRecord(
            Int64Converters.NumericConverter.Read(a),
            PersistedSourceKindConverter.Instance.Read(a)
        );
    }
    public override int SizeOf(TwoFieldRecord a) {
        return
            Int64Converters.NumericConverter.SizeOf(a.Id) +
            PersistedSourceKindConverter.Instance.SizeOf(a.SourceKind)
        ;
    }
    public override void Write(TwoFieldRecord a, FfiBuffer b) {
        Int64Converters.NumericConverter.Write(a.Id, b);
        PersistedSourceKindConverter.Instance.Write(a.SourceKind, b);
    }
    public static TwoFieldRecordConverter Instance = new TwoFieldRecordConverter();
}
class FourFieldRecordConverter2: FfiConverterRustBuffer<FourFieldRecord2> {
    public override FourFieldRecord2 Read(FfiBuffer a) {
        return new FourFieldRecord2(
            TextConverters.Instance.Read(a),
            CountConverters2.Instance.Read(a),
            FlagConverters2.Instance.Read(a),
            ScoreConverters.Instance.Read(a)
        );
    }
    public override int SizeOf(FourFieldRecord2 a) {
        return
            TextConverters.Instance.SizeOf(a.Text) +
            CountConverters2.Instance.SizeOf(a.Count) +
            FlagConverters2.Instance.SizeOf(a.Flag) +
            ScoreConverters.Instance.SizeOf(a.Score)
        ;
    }
    public override void Write(FourFieldRecord2 a, FfiBuffer b) {
        TextConverters.Instance.Write(a.Text, b);
        CountConverters2.Instance.Write(a.Count, b);
        FlagConverters2.Instance.Write(a.Flag, b);
        ScoreConverters.Instance.Write(a.Score, b);
    }
    public static FourFieldRecordConverter2 Instance = new FourFieldRecordConverter2();
}
class ThreeFieldRecordConverter: FfiConverterRustBuffer<ThreeFieldRecord> {
    public override ThreeFieldRecord Read(FfiBuffer a) {
        return new ThreeFieldRecord(
            Int64Converters.NumericConverter.Read(a),
            QueryTokenKindConverter.Instance.Read(a),
            BoolCodec.BooleanConverter.Read(a)
        );
    }
    public override int SizeOf(ThreeFieldRecord a) {
        return
            Int64Converters.NumericConverter.SizeOf(a.Id) +
            QueryTokenKindConverter.Instance.SizeOf(a.TokenKind) +
            BoolCodec.BooleanConverter.SizeOf(a.Flag)
        ;
    }
    public override void Write(ThreeFieldRecord a, FfiBuffer b) {
        Int64Converters.NumericConverter.Write(a.Id, b);
        QueryTokenKindConverter.Instance.Write(a.TokenKind, b);
        BoolCodec.BooleanConverter.Write(a.Flag, b);
    }
    public static ThreeFieldRecordConverter Instance = new ThreeFieldRecordConverter();
}
}
