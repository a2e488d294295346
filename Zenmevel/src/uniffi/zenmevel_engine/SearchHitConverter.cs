namespace uniffi.zenmevel_engine;


internal class SearchHitConverter: FfiConverterRustBuffer<SearchHit> {
    public static SearchHitConverter Instance = new SearchHitConverter();

    public override SearchHit Read(FfiBuffer buf) {
      return new SearchHit(
      StringConverter.Instance.Read(buf),
      StringConverter.Instance.Read(buf),
      BooleanConverter.Instance.Read(buf),
      BooleanConverter.Instance.Read(buf),
      NullableUInt64Converter.Instance.Read(buf),
      UInt64Converter.Instance.Read(buf),
      ByteConverter.Instance.Read(buf),
      Int32Converter.Instance.Read(buf),
      Int32Converter.Instance.Read(buf),
      UInt64Converter.Instance.Read(buf),
      SourceKindConverter.Instance.Read(buf),
      ListConverters.ConfigItems.Read(buf));
    }

    public override int SizeOf(SearchHit value) {
      return 
      StringConverter.Instance.SizeOf(value.Path) +
      StringConverter.Instance.SizeOf(value.Label) +
      BooleanConverter.Instance.SizeOf(value.Recursive) +
      BooleanConverter.Instance.SizeOf(value.FollowLinks) +
      NullableUInt64Converter.Instance.SizeOf(value.MaxBytes) +
      UInt64Converter.Instance.SizeOf(value.Offset) +
      ByteConverter.Instance.SizeOf(value.Priority) +
      Int32Converter.Instance.SizeOf(value.Depth) +
      Int32Converter.Instance.SizeOf(value.Limit) +
      UInt64Converter.Instance.SizeOf(value.Seed) +
      SourceKindConverter.Instance.SizeOf(value.Kind) +
      ListConverters.ConfigItems.SizeOf(value.Items);
    }

    public override void Write(SearchHit value, FfiBuffer buf) {
      StringConverter.Instance.Write(value.Path, buf);
      StringConverter.Instance.Write(value.Label, buf);
      BooleanConverter.Instance.Write(value.Recursive, buf);
      BooleanConverter.Instance.Write(value.FollowLinks, buf);
      NullableUInt64Converter.Instance.Write(value.MaxBytes, buf);
      UInt64Converter.Instance.Write(value.Offset, buf);
      ByteConverter.Instance.Write(value.Priority, buf);
      Int32Converter.Instance.Write(value.Depth, buf);
      Int32Converter.Instance.Write(value.Limit, buf);
      UInt64Converter.Instance.Write(value.Seed, buf);
      SourceKindConverter.Instance.Write(value.Kind, buf);
      ListConverters.ConfigItems.Write(value.Items, buf);
    }
}
