namespace uniffi.zenmevel_engine;

using System;

internal class FileEntryConverter: FfiConverterRustBuffer<FileEntry> {
    public static FileEntryConverter Instance = new FileEntryConverter();

    public override FileEntry Read(FfiBuffer buf) {
      return new FileEntry(
      Int64Converters.NumericConverter.Read(buf),
      CoreConverters.PrimitiveConverter.Read(buf),
      CoreConverters.PrimitiveConverter.Read(buf),
      BoolCodec.BooleanConverter.Read(buf),
      CountConverters.Instance.Read(buf),
      BoolCodec.BooleanConverter.Read(buf),
      BoolCodec.BooleanConverter.Read(buf),
      NullableStringConverter.Instance.Read(buf));
    }

    public override int SizeOf(FileEntry value) {
      return 
      Int64Converters.NumericConverter.SizeOf(value.Id) +
      CoreConverters.PrimitiveConverter.SizeOf(value.Unsigned1) +
      CoreConverters.PrimitiveConverter.SizeOf(value.Unsigned2) +
      BoolCodec.BooleanConverter.SizeOf(value.Flag1) +
      CountConverters.Instance.SizeOf(value.Count) +
      BoolCodec.BooleanConverter.SizeOf(value.Flag2) +
      BoolCodec.BooleanConverter.SizeOf(value.Flag3) +
      NullableStringConverter.Instance.SizeOf(value.OptionalText);
    }

    public override void Write(FileEntry value, FfiBuffer buf) {
      Int64Converters.NumericConverter.Write(value.Id, buf);
      CoreConverters.PrimitiveConverter.Write(value.Unsigned1, buf);
      CoreConverters.PrimitiveConverter.Write(value.Unsigned2, buf);
      BoolCodec.BooleanConverter.Write(value.Flag1, buf);
      CountConverters.Instance.Write(value.Count, buf);
      BoolCodec.BooleanConverter.Write(value.Flag2, buf);
      BoolCodec.BooleanConverter.Write(value.Flag3, buf);
      NullableStringConverter.Instance.Write(value.OptionalText, buf);
    }
}
