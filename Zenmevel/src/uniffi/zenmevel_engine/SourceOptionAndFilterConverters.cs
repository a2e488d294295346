/*
 * Converts one payload and four record types to and from a shared FfiBuffer by chaining per-field
 * converters. In each converter, Read consumes fields in a fixed sequence and passes them by
 * position to the record's constructor. Write emits the same fields in the same sequence, and
 * SizeOf adds up the sizes the same field converters report. Fields are matched purely by
 * position, so Read, SizeOf and Write must keep identical field order and converter choice.
 * AddNtfsVolumePayloadConverter nests ScoringWeightsConverter for its weights, so any change to
 * the ScoringWeights layout also changes the payload layout.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace uniffi.zenmevel_engine {
class AddNtfsVolumePayloadConverter: FfiConverterRustBuffer<AddNtfsVolumePayload> {
    /// <summary>
    /// Reads path, weights and excludes, then three nullable handles; those three reads are
    /// identical and told apart only by position, so reordering constructor parameters would
    /// silently swap volume, root and journal handles.
    /// </summary>
    public override AddNtfsVolumePayload Read(FfiBuffer a) {
        return new AddNtfsVolumePayload(
            StringConverter.Instance.Read(a),
            ScoringWeightsConverter.Instance.Read(a),
            ListConverters.Strings.Read(a),
            NullableUInt64Converter.Instance.Read(a),
            NullableUInt64Converter.Instance.Read(a),
            NullableUInt64Converter.Instance.Read(a)
        );
    }
    /// <summary>
    /// Sums the sizes of the same six fields that Write emits, so a field added to Write but not
    /// here makes the reported size disagree with the written bytes.
    /// </summary>
    public override int SizeOf(AddNtfsVolumePayload a) {
        return
            StringConverter.Instance.SizeOf(a.Path) +
            ScoringWeightsConverter.Instance.SizeOf(a.Weights) +
            ListConverters.Strings.SizeOf(a.Excludes) +
            NullableUInt64Converter.Instance.SizeOf(a.VolumeHandle) +
            NullableUInt64Converter.Instance.SizeOf(a.RootHandle) +
            NullableUInt64Converter.Instance.SizeOf(a.JournalHandle)
        ;
    }
    public override void Write(AddNtfsVolumePayload a, FfiBuffer b) {
        StringConverter.Instance.Write(a.Path, b);
        ScoringWeightsConverter.Instance.Write(a.Weights, b);
        ListConverters.Strings.Write(a.Excludes, b);
        NullableUInt64Converter.Instance.Write(a.VolumeHandle, b);
        NullableUInt64Converter.Instance.Write(a.RootHandle, b);
        NullableUInt64Converter.Instance.Write(a.JournalHandle, b);
    }
    /// <summary>
    /// The converter holds no per-instance state, so one shared instance serves every call,
    /// including the nested use by other converters.
    /// </summary>
    public static AddNtfsVolumePayloadConverter Instance = new AddNtfsVolumePayloadConverter();
}
class AttributeFilterConverter: FfiConverterRustBuffer<AttributeFilter> {
    /// <summary>
    /// The record wraps a single matcher list, so its encoding is exactly that list's encoding with
    /// nothing added.
    /// </summary>
    public override AttributeFilter Read(FfiBuffer a) {
        return new AttributeFilter(
            ListConverters.QueryMatchers.Read(a)
        );
    }
    public override int SizeOf(AttributeFilter a) {
        return
            ListConverters.QueryMatchers.SizeOf(a.Value)
        ;
    }
    public override void Write(AttributeFilter a, FfiBuffer b) {
        ListConverters.QueryMatchers.Write(a.Value, b);
    }
    public static AttributeFilterConverter Instance = new AttributeFilterConverter();
}
class PersistedSourceConverter: FfiConverterRustBuffer<PersistedSource> {
    /// <summary>
    /// The id string comes first, and the kind converter reads whatever bytes follow it.
    /// </summary>
    public override PersistedSource Read(FfiBuffer a) {
        return new PersistedSource(
            StringConverter.Instance.Read(a),
            PersistedSourceKindConverter.Instance.Read(a)
        );
    }
    public override int SizeOf(PersistedSource a) {
        return
            StringConverter.Instance.SizeOf(a.Id) +
            PersistedSourceKindConverter.Instance.SizeOf(a.SourceKind)
        ;
    }
    public override void Write(PersistedSource a, FfiBuffer b) {
        StringConverter.Instance.Write(a.Id, b);
        PersistedSourceKindConverter.Instance.Write(a.SourceKind, b);
    }
    public static PersistedSourceConverter Instance = new PersistedSourceConverter();
}
class ScoringWeightsConverter: FfiConverterRustBuffer<ScoringWeights> {
    /// <summary>
    /// The four lists map in order to Folders, Attributes, NamePatterns and Labels, each through
    /// its own list converter; the same field-to-converter pairing must hold in SizeOf and Write.
    /// </summary>
    public override ScoringWeights Read(FfiBuffer a) {
        return new ScoringWeights(
            ListConverters.PriorityNotes.Read(a),
            ListConverters.PriorityRanks.Read(a),
            ListConverters.PriorityEntries.Read(a),
            ListConverters.PriorityLabels.Read(a)
        );
    }
    public override int SizeOf(ScoringWeights a) {
        return
            ListConverters.PriorityNotes.SizeOf(a.Folders) +
            ListConverters.PriorityRanks.SizeOf(a.Attributes) +
            ListConverters.PriorityEntries.SizeOf(a.NamePatterns) +
            ListConverters.PriorityLabels.SizeOf(a.Labels)
        ;
    }
    public override void Write(ScoringWeights a, FfiBuffer b) {
        ListConverters.PriorityNotes.Write(a.Folders, b);
        ListConverters.PriorityRanks.Write(a.Attributes, b);
        ListConverters.PriorityEntries.Write(a.NamePatterns, b);
        ListConverters.PriorityLabels.Write(a.Labels, b);
    }
    public static ScoringWeightsConverter Instance = new ScoringWeightsConverter();
}
class PathFilterConverter: FfiConverterRustBuffer<PathFilter> {
    /// <summary>
    /// Reads text, then kind, then the negated flag, in the same order Write produces them.
    /// </summary>
    public override PathFilter Read(FfiBuffer a) {
        return new PathFilter(
            StringConverter.Instance.Read(a),
            QueryTokenKindConverter.Instance.Read(a),
            BooleanConverter.Instance.Read(a)
        );
    }
    public override int SizeOf(PathFilter a) {
        return
            StringConverter.Instance.SizeOf(a.Text) +
            QueryTokenKindConverter.Instance.SizeOf(a.Kind) +
            BooleanConverter.Instance.SizeOf(a.Negated)
        ;
    }
    /// <summary>
    /// This write order is the layout that Read expects.
    /// </summary>
    public override void Write(PathFilter a, FfiBuffer b) {
        StringConverter.Instance.Write(a.Text, b);
        QueryTokenKindConverter.Instance.Write(a.Kind, b);
        BooleanConverter.Instance.Write(a.Negated, b);
    }
    public static PathFilterConverter Instance = new PathFilterConverter();
}
}
