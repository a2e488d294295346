namespace uniffi.zenmevel_engine;

using System;

internal class FileRecordConverter: FfiConverterRustBuffer<FileRecord> {
    public static FileRecordConverter Instance = new FileRecordConverter();

    public override FileRecord Read(FfiBuffer buf) {
      return new FileRecord(
      StringConverter.Instance.Read(buf),
      UInt64Converter.Instance.Read(buf),
      UInt64Converter.Instance.Read(buf),
      BooleanConverter.Instance.Read(buf),
      UInt32Converter.Instance.Read(buf),
      BooleanConverter.Instance.Read(buf),
      BooleanConverter.Instance.Read(buf),
      NullableStringConverter.Instance.Read(buf));
    }

    public override int SizeOf(FileRecord value) {
      return 
      StringConverter.Instance.SizeOf(value.Name) +
      UInt64Converter.Instance.SizeOf(value.Size) +
      UInt64Converter.Instance.SizeOf(value.Modified) +
      BooleanConverter.Instance.SizeOf(value.IsHidden) +
      UInt32Converter.Instance.SizeOf(value.Attributes) +
      BooleanConverter.Instance.SizeOf(value.IsReadOnly) +
      BooleanConverter.Instance.SizeOf(value.IsLink) +
      NullableStringConverter.Instance.SizeOf(value.Hash);
    }

    public override void Write(FileRecord value, FfiBuffer buf) {
      StringConverter.Instance.Write(value.Name, buf);
      UInt64Converter.Instance.Write(value.Size, buf);
      UInt64Converter.Instance.Write(value.Modified, buf);
      BooleanConverter.Instance.Write(value.IsHidden, buf);
      UInt32Converter.Instance.Write(value.Attributes, buf);
      BooleanConverter.Instance.Write(value.IsReadOnly, buf);
      BooleanConverter.Instance.Write(value.IsLink, buf);
      NullableStringConverter.Instance.Write(value.Hash, buf);
    }
}
