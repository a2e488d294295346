namespace uniffi.zenmevel_engine;


internal class SearchQueryConverter2: FfiConverterRustBuffer<SearchQuery2> {
    public static SearchQueryConverter2 Instance = new SearchQueryConverter2();

    public override SearchQuery2 Read(FfiBuffer buf) {
      return new SearchQuery2(
      Int64Converters.NumericConverter.Read(buf),
      Int64Converters.NumericConverter.Read(buf),
      BoolCodec.BooleanConverter.Read(buf),
      BoolCodec.BooleanConverter.Read(buf),
      NullableUInt64Converter.Instance.Read(buf),
      CoreConverters.PrimitiveConverter.Read(buf),
      FloatCodec.Instance.Read(buf),
      ByteArrayCodec.Instance.Read(buf),
      ByteArrayCodec.Instance.Read(buf),
      CoreConverters.PrimitiveConverter.Read(buf),
      SourceKindConverter.Instance.Read(buf),
      TimestampCodec.Instance.Read(buf));
    }

    public override int SizeOf(SearchQuery2 value) {
      return 
      Int64Converters.NumericConverter.SizeOf(value.Number1) +
      Int64Converters.NumericConverter.SizeOf(value.Number2) +
      BoolCodec.BooleanConverter.SizeOf(value.Flag1) +
      BoolCodec.BooleanConverter.SizeOf(value.Flag2) +
      NullableUInt64Converter.Instance.SizeOf(value.OptionalNumber) +
      CoreConverters.PrimitiveConverter.SizeOf(value.Unsigned1) +
      FloatCodec.Instance.SizeOf(value.Ratio) +
      ByteArrayCodec.Instance.SizeOf(value.Bytes1) +
      ByteArrayCodec.Instance.SizeOf(value.Bytes2) +
      CoreConverters.PrimitiveConverter.SizeOf(value.Unsigned2) +
      SourceKindConverter.Instance.SizeOf(value.Kind) +
      TimestampCodec.Instance.SizeOf(value.Timestamp);
    }

    public override void Write(SearchQuery2 value, FfiBuffer buf) {
      Int64Converters.NumericConverter.Write(value.Number1, buf);
      Int64Converters.NumericConverter.Write(value.Number2, buf);
      BoolCodec.BooleanConverter.Write(value.Flag1, buf);
      BoolCodec.BooleanConverter.Write(value.Flag2, buf);
      NullableUInt64Converter.Instance.Write(value.OptionalNumber, buf);
      CoreConverters.PrimitiveConverter.Write(value.Unsigned1, buf);
      FloatCodec.Instance.Write(value.Ratio, buf);
      ByteArrayCodec.Instance.Write(value.Bytes1, buf);
      ByteArrayCodec.Instance.Write(value.Bytes2, buf);
      CoreConverters.PrimitiveConverter.Write(value.Unsigned2, buf);
      SourceKindConverter.Instance.Write(value.Kind, buf);
      TimestampCodec.Instance.Write(value.Timestamp, buf);
    }
}
