/*
 * Encodes and decodes a SearchSummary record in an FfiBuffer, handing each of its eight fields to
 * the converter for its type. Read, SizeOf and Write must visit SessionId, Cursor, HitCount,
 * IsHidden, Attributes, IsReadOnly, IsLink and Hash in the same order, because Read passes the
 * values to the SearchSummary constructor by position.
 */
namespace uniffi.zenmevel_engine;

using System;

internal class SearchSummaryConverter: FfiConverterRustBuffer<SearchSummary> {
    public static SearchSummaryConverter Instance = new SearchSummaryConverter();

    public override SearchSummary Read(FfiBuffer buf) {
      // The three Boolean reads are at different positions: IsHidden comes before Attributes, and
      // IsReadOnly and IsLink come after it. Moving any of them would swap flags without raising
      // an error.
      return new SearchSummary(
      StringConverter.Instance.Read(buf),
      UInt64Converter.Instance.Read(buf),
      UInt64Converter.Instance.Read(buf),
      BooleanConverter.Instance.Read(buf),
      UInt32Converter.Instance.Read(buf),
      BooleanConverter.Instance.Read(buf),
      BooleanConverter.Instance.Read(buf),
      NullableStringConverter.Instance.Read(buf));
    }

    public override int SizeOf(SearchSummary value) {
      return 
      StringConverter.Instance.SizeOf(value.SessionId) +
      UInt64Converter.Instance.SizeOf(value.Cursor) +
      UInt64Converter.Instance.SizeOf(value.HitCount) +
      BooleanConverter.Instance.SizeOf(value.IsHidden) +
      UInt32Converter.Instance.SizeOf(value.Attributes) +
      BooleanConverter.Instance.SizeOf(value.IsReadOnly) +
      BooleanConverter.Instance.SizeOf(value.IsLink) +
      NullableStringConverter.Instance.SizeOf(value.Hash);
    }

    public override void Write(SearchSummary value, FfiBuffer buf) {
      StringConverter.Instance.Write(value.SessionId, buf);
      UInt64Converter.Instance.Write(value.Cursor, buf);
      UInt64Converter.Instance.Write(value.HitCount, buf);
      BooleanConverter.Instance.Write(value.IsHidden, buf);
      UInt32Converter.Instance.Write(value.Attributes, buf);
      BooleanConverter.Instance.Write(value.IsReadOnly, buf);
      BooleanConverter.Instance.Write(value.IsLink, buf);
      NullableStringConverter.Instance.Write(value.Hash, buf);
    }
}
