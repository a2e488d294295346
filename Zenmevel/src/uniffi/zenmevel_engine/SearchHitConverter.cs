/*
 * Converts a SearchHit record to and from an FfiBuffer by handing each of its twelve fields to the
 * converter for that field's type. Read, SizeOf and Write all walk the fields in one fixed order,
 * from Path through Items. Read passes the decoded values by position to the SearchHit
 * constructor, so adding or reordering a field means changing all three methods together.
 */
namespace uniffi.zenmevel_engine;


internal class SearchHitConverter: FfiConverterRustBuffer<SearchHit> {
    public static SearchHitConverter Instance = new SearchHitConverter();

    public override SearchHit Read(FfiBuffer buf) {
      // C# evaluates arguments left to right, and each Read advances buf, so this argument order
      // is the buffer order. The two Int32 reads are Depth then MatchScore; swapping them would
      // still compile but would silently exchange the values.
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

    /// <summary>
    /// The total is the sum of each field's own size, so it varies with string lengths, whether
    /// Size is null and how many Items there are.
    /// </summary>
    public override int SizeOf(SearchHit value) {
      return 
      StringConverter.Instance.SizeOf(value.Path) +
      StringConverter.Instance.SizeOf(value.FileName) +
      BooleanConverter.Instance.SizeOf(value.IsFolder) +
      BooleanConverter.Instance.SizeOf(value.IsDeleted) +
      NullableUInt64Converter.Instance.SizeOf(value.Size) +
      UInt64Converter.Instance.SizeOf(value.DateModifiedMs) +
      ByteConverter.Instance.SizeOf(value.Priority) +
      Int32Converter.Instance.SizeOf(value.Depth) +
      Int32Converter.Instance.SizeOf(value.MatchScore) +
      UInt64Converter.Instance.SizeOf(value.CombinedScore) +
      SourceKindConverter.Instance.SizeOf(value.Kind) +
      ListConverters.ConfigItems.SizeOf(value.Items);
    }

    public override void Write(SearchHit value, FfiBuffer buf) {
      StringConverter.Instance.Write(value.Path, buf);
      StringConverter.Instance.Write(value.FileName, buf);
      BooleanConverter.Instance.Write(value.IsFolder, buf);
      BooleanConverter.Instance.Write(value.IsDeleted, buf);
      NullableUInt64Converter.Instance.Write(value.Size, buf);
      UInt64Converter.Instance.Write(value.DateModifiedMs, buf);
      ByteConverter.Instance.Write(value.Priority, buf);
      Int32Converter.Instance.Write(value.Depth, buf);
      Int32Converter.Instance.Write(value.MatchScore, buf);
      UInt64Converter.Instance.Write(value.CombinedScore, buf);
      SourceKindConverter.Instance.Write(value.Kind, buf);
      ListConverters.ConfigItems.Write(value.Items, buf);
    }
}
