namespace uniffi.zenmevel_engine {
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;

    /// Helper class to read Uniffi objects.
    internal class EngineStateConverter: FfiConverterRustBuffer<EngineState>
    {
        public override EngineState Read(FfiBuffer a) {
            return new EngineState(
                ErrorHandlers.INSTANCE.Read(a),
                FourFieldRecordConverter2.Instance.Read(a),
                FlagConverters.INSTANCE.Read(a),
                CustomIndexUpdateConverter.Instance.Read(a),
                UInt32Converter.INSTANCE.Read(a),
                UInt32Converter.INSTANCE.Read(a),
                UInt32Converter.INSTANCE.Read(a),
                BooleanConverter.INSTANCE.Read(a)
                );
        }

        /// Calculate the size of the buffer needed to store this object.
        ///
        /// This is uses to estimate the size of a data container that will be passed across the FFI.
        public override int SizeOf(EngineState a) {
            return 
                ErrorHandlers.INSTANCE.SizeOf(a.Id)
                + FourFieldRecordConverter2.Instance.SizeOf(a.Record)
                + FlagConverters.INSTANCE.SizeOf(a.Flags)
                + CustomIndexUpdateConverter.Instance.SizeOf(a.UpdateType)
                + UInt32Converter.INSTANCE.SizeOf(a.FirstCount)
                + UInt32Converter.INSTANCE.SizeOf(a.SecondCount)
                + UInt32Converter.INSTANCE.SizeOf(a.ThirdCount)
                + BooleanConverter.INSTANCE.SizeOf(a.Enabled)
            ;
        }

        /// Write a Uniffi object into a buffer.
        ///
        /// This is used to pass an object as a data-container type such inside a `Vec` or record.
        public override void Write(EngineState a, FfiBuffer b) {
            ErrorHandlers.INSTANCE.Write(a.Id, b);
            FourFieldRecordConverter2.Instance.Write(a.Record, b);
            FlagConverters.INSTANCE.Write(a.Flags, b);
            CustomIndexUpdateConverter.Instance.Write(a.UpdateType, b);
            UInt32Converter.INSTANCE.Write(a.FirstCount, b);
            UInt32Converter.INSTANCE.Write(a.SecondCount, b);
            UInt32Converter.INSTANCE.Write(a.ThirdCount, b);
            BooleanConverter.INSTANCE.Write(a.Enabled, b);
        }

        public static EngineStateConverter INSTANCE = new EngineStateConverter();
    }

    /// Helper class to read Uniffi objects.
    internal class TripleIntConverter: FfiConverterRustBuffer<TripleInt>
    {
        public override TripleInt Read(FfiBuffer a) {
            return new TripleInt(
                UInt64Converter.INSTANCE.Read(a),
                UInt64Converter.INSTANCE.Read(a),
                UInt64Converter.INSTANCE.Read(a)
                );
        }

        /// Calculate the size of the buffer needed to store this object.
        ///
        /// This is uses to estimate the size of a data container that will be passed across the FFI.
        public override int SizeOf(TripleInt a) {
            return 
                UInt64Converter.INSTANCE.SizeOf(a.First)
                + UInt64Converter.INSTANCE.SizeOf(a.Second)
                + UInt64Converter.INSTANCE.SizeOf(a.Third)
            ;
        }

        /// Write a Uniffi object into a buffer.
        ///
        /// This is used to pass an object as a data-container type such inside a `Vec` or record.
        public override void Write(TripleInt a, FfiBuffer b) {
            UInt64Converter.INSTANCE.Write(a.First, b);
            UInt64Converter.INSTANCE.Write(a.Second, b);
            UInt64Converter.INSTANCE.Write(a.Third, b);
        }

        public static TripleIntConverter INSTANCE = new TripleIntConverter();
    }

    /// Helper class to read Uniffi objects.
    internal class SingleIntConverter: FfiConverterRustBuffer<SingleInt>
    {
        public override SingleInt Read(FfiBuffer a) {
            return new SingleInt(
                UInt64Converter.INSTANCE.Read(a)
                );
        }

        /// Calculate the size of the buffer needed to store this object.
        ///
        /// This is uses to estimate the size of a data container that will be passed across the FFI.
        public override int SizeOf(SingleInt a) {
            return 
                UInt64Converter.INSTANCE.SizeOf(a.Value)
            ;
        }

        /// Write a Uniffi object into a buffer.
        ///
        /// This is used to pass an object as a data-container type such inside a `Vec` or record.
        public override void Write(SingleInt a, FfiBuffer b) {
            UInt64Converter.INSTANCE.Write(a.Value, b);
        }

        public static SingleIntConverter INSTANCE = new SingleIntConverter();
    }

    /// Helper class to read Uniffi objects.
    internal class PageInfoConverter: FfiConverterRustBuffer<PageInfo>
    {
        public override PageInfo Read(FfiBuffer a) {
            return new PageInfo(
                UInt64Converter.INSTANCE.Read(a),
                UInt64Converter.INSTANCE.Read(a),
                UInt64Converter.INSTANCE.Read(a),
                UInt64Converter.INSTANCE.Read(a)
                );
        }

        /// Calculate the size of the buffer needed to store this object.
        ///
        /// This is uses to estimate the size of a data container that will be passed across the FFI.
        public override int SizeOf(PageInfo a) {
            return 
                UInt64Converter.INSTANCE.SizeOf(a.PageIndex)
                + UInt64Converter.INSTANCE.SizeOf(a.pageCount)
                + UInt64Converter.INSTANCE.SizeOf(a.PageSize)
                + UInt64Converter.INSTANCE.SizeOf(a.TotalCount)
            ;
        }

        /// Write a Uniffi object into a buffer.
        ///
        /// This is used to pass an object as a data-container type such inside a `Vec` or record.
        public override void Write(PageInfo a, FfiBuffer b) {
            UInt64Converter.INSTANCE.Write(a.PageIndex, b);
            UInt64Converter.INSTANCE.Write(a.pageCount, b);
            UInt64Converter.INSTANCE.Write(a.PageSize, b);
            UInt64Converter.INSTANCE.Write(a.TotalCount, b);
        }

        public static PageInfoConverter INSTANCE = new PageInfoConverter();
    }

    /// Helper class to read Uniffi objects.
    internal class PairConverter: FfiConverterRustBuffer<Pair>
    {
        public override Pair Read(FfiBuffer a) {
            return new Pair(
                UInt32Converter.INSTANCE.Read(a),
                UInt32Converter.INSTANCE.Read(a)
                );
        }

        /// Calculate the size of the buffer needed to store this object.
        ///
        /// This is uses to estimate the size of a data container that will be passed across the FFI.
        public override int SizeOf(Pair a) {
            return 
                UInt32Converter.INSTANCE.SizeOf(a.First)
                + UInt32Converter.INSTANCE.SizeOf(a.Second)
            ;
        }

        /// Write a Uniffi object into a buffer.
        ///
        /// This is used to pass an object as a data-container type such inside a `Vec` or record.
        public override void Write(Pair a, FfiBuffer b) {
            UInt32Converter.INSTANCE.Write(a.First, b);
            UInt32Converter.INSTANCE.Write(a.Second, b);
        }

        public static PairConverter INSTANCE = new PairConverter();
    }
}
