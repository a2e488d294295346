namespace uniffi.zenmevel_engine {
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;

    /// Helper class to read Uniffi objects.
    internal class CustomFolderSpecConverter: FfiConverterRustBuffer<CustomFolderSpec>
    {
        public override CustomFolderSpec Read(FfiBuffer a) {
            return new CustomFolderSpec(
                StringConverter.Instance.Read(a),
                ScoringWeightsConverter.Instance.Read(a),
                ListConverters.Strings.Read(a),
                CustomIndexUpdateConverter.Instance.Read(a),
                UInt32Converter.Instance.Read(a),
                UInt32Converter.Instance.Read(a),
                UInt32Converter.Instance.Read(a),
                BooleanConverter.Instance.Read(a)
                );
        }

        /// Calculate the size of the buffer needed to store this object.
        ///
        /// This is uses to estimate the size of a data container that will be passed across the FFI.
        public override int SizeOf(CustomFolderSpec a) {
            return 
                StringConverter.Instance.SizeOf(a.Path)
                + ScoringWeightsConverter.Instance.SizeOf(a.Weights)
                + ListConverters.Strings.SizeOf(a.Excludes)
                + CustomIndexUpdateConverter.Instance.SizeOf(a.UpdateType)
                + UInt32Converter.Instance.SizeOf(a.IntervalSeconds)
                + UInt32Converter.Instance.SizeOf(a.TimeOfDaySeconds)
                + UInt32Converter.Instance.SizeOf(a.Weekday)
                + BooleanConverter.Instance.SizeOf(a.OnlyWhenIdle)
            ;
        }

        /// Write a Uniffi object into a buffer.
        ///
        /// This is used to pass an object as a data-container type such inside a `Vec` or record.
        public override void Write(CustomFolderSpec a, FfiBuffer b) {
            StringConverter.Instance.Write(a.Path, b);
            ScoringWeightsConverter.Instance.Write(a.Weights, b);
            ListConverters.Strings.Write(a.Excludes, b);
            CustomIndexUpdateConverter.Instance.Write(a.UpdateType, b);
            UInt32Converter.Instance.Write(a.IntervalSeconds, b);
            UInt32Converter.Instance.Write(a.TimeOfDaySeconds, b);
            UInt32Converter.Instance.Write(a.Weekday, b);
            BooleanConverter.Instance.Write(a.OnlyWhenIdle, b);
        }

        public static CustomFolderSpecConverter Instance = new CustomFolderSpecConverter();
    }

    /// Helper class to read Uniffi objects.
    internal class PageRequestConverter: FfiConverterRustBuffer<PageRequest>
    {
        public override PageRequest Read(FfiBuffer a) {
            return new PageRequest(
                UInt64Converter.Instance.Read(a),
                UInt64Converter.Instance.Read(a),
                UInt64Converter.Instance.Read(a)
                );
        }

        /// Calculate the size of the buffer needed to store this object.
        ///
        /// This is uses to estimate the size of a data container that will be passed across the FFI.
        public override int SizeOf(PageRequest a) {
            return 
                UInt64Converter.Instance.SizeOf(a.Cursor)
                + UInt64Converter.Instance.SizeOf(a.Offset)
                + UInt64Converter.Instance.SizeOf(a.Limit)
            ;
        }

        /// Write a Uniffi object into a buffer.
        ///
        /// This is used to pass an object as a data-container type such inside a `Vec` or record.
        public override void Write(PageRequest a, FfiBuffer b) {
            UInt64Converter.Instance.Write(a.Cursor, b);
            UInt64Converter.Instance.Write(a.Offset, b);
            UInt64Converter.Instance.Write(a.Limit, b);
        }

        public static PageRequestConverter Instance = new PageRequestConverter();
    }

    /// Helper class to read Uniffi objects.
    internal class SingleIntConverter: FfiConverterRustBuffer<SingleInt>
    {
        public override SingleInt Read(FfiBuffer a) {
            return new SingleInt(
                UInt64Converter.Instance.Read(a)
                );
        }

        /// Calculate the size of the buffer needed to store this object.
        ///
        /// This is uses to estimate the size of a data container that will be passed across the FFI.
        public override int SizeOf(SingleInt a) {
            return 
                UInt64Converter.Instance.SizeOf(a.Value)
            ;
        }

        /// Write a Uniffi object into a buffer.
        ///
        /// This is used to pass an object as a data-container type such inside a `Vec` or record.
        public override void Write(SingleInt a, FfiBuffer b) {
            UInt64Converter.Instance.Write(a.Value, b);
        }

        public static SingleIntConverter Instance = new SingleIntConverter();
    }

    /// Helper class to read Uniffi objects.
    internal class PageInfoConverter: FfiConverterRustBuffer<PageInfo>
    {
        public override PageInfo Read(FfiBuffer a) {
            return new PageInfo(
                UInt64Converter.Instance.Read(a),
                UInt64Converter.Instance.Read(a),
                UInt64Converter.Instance.Read(a),
                UInt64Converter.Instance.Read(a)
                );
        }

        /// Calculate the size of the buffer needed to store this object.
        ///
        /// This is uses to estimate the size of a data container that will be passed across the FFI.
        public override int SizeOf(PageInfo a) {
            return 
                UInt64Converter.Instance.SizeOf(a.PageIndex)
                + UInt64Converter.Instance.SizeOf(a.pageCount)
                + UInt64Converter.Instance.SizeOf(a.PageSize)
                + UInt64Converter.Instance.SizeOf(a.TotalCount)
            ;
        }

        /// Write a Uniffi object into a buffer.
        ///
        /// This is used to pass an object as a data-container type such inside a `Vec` or record.
        public override void Write(PageInfo a, FfiBuffer b) {
            UInt64Converter.Instance.Write(a.PageIndex, b);
            UInt64Converter.Instance.Write(a.pageCount, b);
            UInt64Converter.Instance.Write(a.PageSize, b);
            UInt64Converter.Instance.Write(a.TotalCount, b);
        }

        public static PageInfoConverter Instance = new PageInfoConverter();
    }

    /// Helper class to read Uniffi objects.
    internal class PairConverter: FfiConverterRustBuffer<Pair>
    {
        public override Pair Read(FfiBuffer a) {
            return new Pair(
                UInt32Converter.Instance.Read(a),
                UInt32Converter.Instance.Read(a)
                );
        }

        /// Calculate the size of the buffer needed to store this object.
        ///
        /// This is uses to estimate the size of a data container that will be passed across the FFI.
        public override int SizeOf(Pair a) {
            return 
                UInt32Converter.Instance.SizeOf(a.First)
                + UInt32Converter.Instance.SizeOf(a.Second)
            ;
        }

        /// Write a Uniffi object into a buffer.
        ///
        /// This is used to pass an object as a data-container type such inside a `Vec` or record.
        public override void Write(Pair a, FfiBuffer b) {
            UInt32Converter.Instance.Write(a.First, b);
            UInt32Converter.Instance.Write(a.Second, b);
        }

        public static PairConverter Instance = new PairConverter();
    }
}
