using System;

namespace uniffi.zenmevel_engine {
    internal class FiveFieldRecordConverter : FfiConverterRustBuffer<FiveFieldRecord> {
        public override FiveFieldRecord Read(FfiBuffer stream) {
            return new FiveFieldRecord(
                UInt64Converter.Instance.Read(stream),
                NullableStringConverter.Instance.Read(stream),
                MapConverters.Instance.Read(stream),
                NullableObjectConverter.Instance.Read(stream),
                BooleanConverter.Instance.Read(stream)
            );
        }
        public override int SizeOf(FiveFieldRecord value) {
            return UInt64Converter.Instance.SizeOf(value.Number) +
                NullableStringConverter.Instance.SizeOf(value.Text) +
                MapConverters.Instance.SizeOf(value.Entries) +
                NullableObjectConverter.Instance.SizeOf(value.Payload) +
                BooleanConverter.Instance.SizeOf(value.Flag);
        }
        public override void Write(FiveFieldRecord value, FfiBuffer stream) {
            UInt64Converter.Instance.Write(value.Number, stream);
            NullableStringConverter.Instance.Write(value.Text, stream);
            MapConverters.Instance.Write(value.Entries, stream);
            NullableObjectConverter.Instance.Write(value.Payload, stream);
            BooleanConverter.Instance.Write(value.Flag, stream);
        }

        public static FiveFieldRecordConverter Instance = new FiveFieldRecordConverter();
    }

    internal class TwoFieldRecordConverterA : FfiConverterRustBuffer<TwoFieldRecordA> {
        public override TwoFieldRecordA Read(FfiBuffer stream) {
            return new TwoFieldRecordA(
                PriorityConverter.Instance.Read(stream),
                UInt32Converter.Instance.Read(stream)
            );
        }
        public override int SizeOf(TwoFieldRecordA value) {
            return PriorityConverter.Instance.SizeOf(value.Priority) +
                UInt32Converter.Instance.SizeOf(value.Count);
        }
        public override void Write(TwoFieldRecordA value, FfiBuffer stream) {
            PriorityConverter.Instance.Write(value.Priority, stream);
            UInt32Converter.Instance.Write(value.Count, stream);
        }

        public static TwoFieldRecordConverterA Instance = new TwoFieldRecordConverterA();
    }

    internal class TwoFieldRecordConverterB : FfiConverterRustBuffer<TwoFieldRecordB> {
        public override TwoFieldRecordB Read(FfiBuffer stream) {
            return new TwoFieldRecordB(
                PriorityConverter.Instance.Read(stream),
                ErrorHandlers.Instance.Read(stream)
            );
        }
        public override int SizeOf(TwoFieldRecordB value) {
            return PriorityConverter.Instance.SizeOf(value.Priority) +
                ErrorHandlers.Instance.SizeOf(value.Value);
        }
        public override void Write(TwoFieldRecordB value, FfiBuffer stream) {
            PriorityConverter.Instance.Write(value.Priority, stream);
            ErrorHandlers.Instance.Write(value.Value, stream);
        }

        public static TwoFieldRecordConverterB Instance = new TwoFieldRecordConverterB();
    }

    internal class FourFieldRecordConverter : FfiConverterRustBuffer<FourFieldRecord> {
        public override FourFieldRecord Read(FfiBuffer stream) {
            return new FourFieldRecord(
                PriorityConverter.Instance.Read(stream),
                ErrorHandlers.Instance.Read(stream),
                BooleanConverter.Instance.Read(stream),
                BooleanConverter.Instance.Read(stream)
            );
        }
        public override int SizeOf(FourFieldRecord value) {
            return PriorityConverter.Instance.SizeOf(value.Priority) +
                ErrorHandlers.Instance.SizeOf(value.Value) +
                BooleanConverter.Instance.SizeOf(value.FirstFlag) +
                BooleanConverter.Instance.SizeOf(value.SecondFlag);
        }
        public override void Write(FourFieldRecord value, FfiBuffer stream) {
            PriorityConverter.Instance.Write(value.Priority, stream);
            ErrorHandlers.Instance.Write(value.Value, stream);
            BooleanConverter.Instance.Write(value.FirstFlag, stream);
            BooleanConverter.Instance.Write(value.SecondFlag, stream);
        }

        public static FourFieldRecordConverter Instance = new FourFieldRecordConverter();
    }

    internal class TwoFieldRecordConverterC : FfiConverterRustBuffer<TwoFieldRecordC> {
        public override TwoFieldRecordC Read(FfiBuffer stream) {
            return new TwoFieldRecordC(
                PriorityConverter.Instance.Read(stream),
                ErrorHandlers.Instance.Read(stream)
            );
        }
        public override int SizeOf(TwoFieldRecordC value) {
            return PriorityConverter.Instance.SizeOf(value.Priority) +
                ErrorHandlers.Instance.SizeOf(value.Value);
        }
        public override void Write(TwoFieldRecordC value, FfiBuffer stream) {
            PriorityConverter.Instance.Write(value.Priority, stream);
            ErrorHandlers.Instance.Write(value.Value, stream);
        }

        public static TwoFieldRecordConverterC Instance = new TwoFieldRecordConverterC();
    }
}
