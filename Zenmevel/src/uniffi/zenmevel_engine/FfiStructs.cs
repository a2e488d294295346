/*
 * Converts five record types to and from an FfiBuffer stream, with one converter class per record.
 * Each converter reads, sizes and writes the record's fields by delegating to per-field
 * converters, in one fixed order, so the three methods describe a single layout. SizeOf adds up
 * the per-field sizes, which lets a caller size the buffer before Write fills it. Read takes
 * fields back in the order Write produced them and passes them by position to the record's
 * constructor, so reordering a field in only one method misaligns every field after it.
 */
using System;

namespace uniffi.zenmevel_engine {
    internal class FacetSummaryRequestConverter : FfiConverterRustBuffer<FacetSummaryRequest> {
        public override FacetSummaryRequest Read(FfiBuffer stream) {
            // The constructor arguments are positional (cursor, request id, groups, filter,
            // enabled) and must follow Write's order, because each Read advances the stream past
            // its field.
            return new FacetSummaryRequest(
                UInt64Converter.Instance.Read(stream),
                NullableStringConverter.Instance.Read(stream),
                ListConverters.FacetGroups.Read(stream),
                NullableFacetFilterConverter.Instance.Read(stream),
                BooleanConverter.Instance.Read(stream)
            );
        }
        public override int SizeOf(FacetSummaryRequest value) {
            // The total is just the sum of the field sizes, with no separator or header added
            // here, so it matches Write exactly only if each field converter's SizeOf matches its
            // own Write.
            return UInt64Converter.Instance.SizeOf(value.Cursor) +
                NullableStringConverter.Instance.SizeOf(value.RequestId) +
                ListConverters.FacetGroups.SizeOf(value.Groups) +
                NullableFacetFilterConverter.Instance.SizeOf(value.Filter) +
                BooleanConverter.Instance.SizeOf(value.Enabled);
        }
        public override void Write(FacetSummaryRequest value, FfiBuffer stream) {
            UInt64Converter.Instance.Write(value.Cursor, stream);
            // RequestId and Filter go through nullable converters, so either may be absent; how
            // absence is encoded is left to those converters.
            NullableStringConverter.Instance.Write(value.RequestId, stream);
            ListConverters.FacetGroups.Write(value.Groups, stream);
            NullableFacetFilterConverter.Instance.Write(value.Filter, stream);
            BooleanConverter.Instance.Write(value.Enabled, stream);
        }

        /// <summary>
        /// A single shared instance serves every call, which works because the converter keeps no
        /// per-call state.
        /// </summary>
        public static FacetSummaryRequestConverter Instance = new FacetSummaryRequestConverter();
    }

    internal class PriorityRankConverter : FfiConverterRustBuffer<PriorityRank> {
        public override PriorityRank Read(FfiBuffer stream) {
            // Level is read first, then Attribute as an unsigned 32-bit value, mirroring Write.
            return new PriorityRank(
                PriorityConverter.Instance.Read(stream),
                UInt32Converter.Instance.Read(stream)
            );
        }
        public override int SizeOf(PriorityRank value) {
            return PriorityConverter.Instance.SizeOf(value.Level) +
                UInt32Converter.Instance.SizeOf(value.Attribute);
        }
        public override void Write(PriorityRank value, FfiBuffer stream) {
            PriorityConverter.Instance.Write(value.Level, stream);
            UInt32Converter.Instance.Write(value.Attribute, stream);
        }

        public static PriorityRankConverter Instance = new PriorityRankConverter();
    }

    internal class PriorityNoteConverter : FfiConverterRustBuffer<PriorityNote> {
        public override PriorityNote Read(FfiBuffer stream) {
            // PriorityNote and PriorityLabel share this layout, a level followed by one string, so
            // bytes written by either converter would also parse under the other.
            return new PriorityNote(
                PriorityConverter.Instance.Read(stream),
                StringConverter.Instance.Read(stream)
            );
        }
        public override int SizeOf(PriorityNote value) {
            return PriorityConverter.Instance.SizeOf(value.Level) +
                StringConverter.Instance.SizeOf(value.Folder);
        }
        public override void Write(PriorityNote value, FfiBuffer stream) {
            PriorityConverter.Instance.Write(value.Level, stream);
            StringConverter.Instance.Write(value.Folder, stream);
        }

        public static PriorityNoteConverter Instance = new PriorityNoteConverter();
    }

    internal class PriorityEntryConverter : FfiConverterRustBuffer<PriorityEntry> {
        public override PriorityEntry Read(FfiBuffer stream) {
            // Both flags are booleans, so swapping ApplyToFolders and ApplyToFiles in only Read or
            // only Write would exchange their values silently instead of failing.
            return new PriorityEntry(
                PriorityConverter.Instance.Read(stream),
                StringConverter.Instance.Read(stream),
                BooleanConverter.Instance.Read(stream),
                BooleanConverter.Instance.Read(stream)
            );
        }
        public override int SizeOf(PriorityEntry value) {
            return PriorityConverter.Instance.SizeOf(value.Level) +
                StringConverter.Instance.SizeOf(value.Pattern) +
                BooleanConverter.Instance.SizeOf(value.ApplyToFolders) +
                BooleanConverter.Instance.SizeOf(value.ApplyToFiles);
        }
        public override void Write(PriorityEntry value, FfiBuffer stream) {
            PriorityConverter.Instance.Write(value.Level, stream);
            StringConverter.Instance.Write(value.Pattern, stream);
            BooleanConverter.Instance.Write(value.ApplyToFolders, stream);
            BooleanConverter.Instance.Write(value.ApplyToFiles, stream);
        }

        public static PriorityEntryConverter Instance = new PriorityEntryConverter();
    }

    internal class PriorityLabelConverter : FfiConverterRustBuffer<PriorityLabel> {
        public override PriorityLabel Read(FfiBuffer stream) {
            return new PriorityLabel(
                PriorityConverter.Instance.Read(stream),
                StringConverter.Instance.Read(stream)
            );
        }
        public override int SizeOf(PriorityLabel value) {
            return PriorityConverter.Instance.SizeOf(value.Level) +
                StringConverter.Instance.SizeOf(value.Label);
        }
        public override void Write(PriorityLabel value, FfiBuffer stream) {
            PriorityConverter.Instance.Write(value.Level, stream);
            StringConverter.Instance.Write(value.Label, stream);
        }

        /// <summary>
        /// This follows the same pattern: a stateless shared instance that other converters can
        /// reuse for nested PriorityLabel fields.
        /// </summary>
        public static PriorityLabelConverter Instance = new PriorityLabelConverter();
    }
}
