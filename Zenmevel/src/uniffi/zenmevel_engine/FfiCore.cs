using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace uniffi.zenmevel_engine {
    /// <summary>
    /// The engine object as the program holds it; ZenmevelEngine implements it over the native
    /// library.
    /// </summary>
    internal interface ObjectBase : IDisposable {
        SourceSnapshot AddNtfsSourceWithOptions(AddNtfsVolumePayload options);
        SourceSnapshot AddFolderSourceWithOptions(CustomFolderSpec spec);
        SourceSnapshot UpdateFolderSourceOptions(CustomFolderSpec spec);
        SourceSnapshot RebuildNtfsSource(string volume);
        SourceSnapshot RebuildFolderSource(string path);
        bool RemoveSource(string sourceId);
        bool PollSource(string sourceId);
        List<SourceSnapshot> GetSourceInfos();
        string GetIndexerDiagnostics(string sourceId);
        void UpdatePriorityRules(ScoringWeights rules, List<string> paths);
        bool WaitForSources(ulong timeoutMs);
        bool WaitForSourceIds(List<string> sourceIds, ulong timeoutMs);
        void OpenSession(string sessionId);
        void ReleaseSession(string sessionId);
        SearchSummary Search(string sessionId, SearchQuery query);
        SearchResultsPage GetSearchResults(string sessionId, PageRequest range);
        FacetSummary GetFacetSummary(string sessionId, FacetSummaryRequest query);
        void CancelRequest(string requestId);
        void SaveSources();
        void Shutdown();
    }

    internal interface ErrorHandler<E> {
        E Lift(RustBuffer buffer);
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ForeignBytes {
        public int length;
        public IntPtr data;
    }

    /// <summary>Big-endian reader/writer over a buffer's bytes, as the native side lays them out.</summary>
    internal class FfiBuffer {
        private readonly Stream stream;

        public FfiBuffer(Stream stream) {
            this.stream = stream;
        }

        public long Position => stream.Position;

        public bool HasRemaining() {
            return stream.Length - stream.Position > 0;
        }

        public byte ReadByte() {
            var value = stream.ReadByte();
            if (value < 0) {
                throw new InternalUniffiException("buffer ended early");
            }
            return (byte)value;
        }

        public byte[] ReadBytes(int count) {
            var result = new byte[count];
            var read = 0;
            while (read < count) {
                var n = stream.Read(result, read, count - read);
                if (n <= 0) {
                    throw new InternalUniffiException("buffer ended early");
                }
                read += n;
            }
            return result;
        }

        public int ReadInt() {
            var b = ReadBytes(4);
            return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
        }

        public long ReadLong() {
            return ((long)(uint)ReadInt() << 32) | (uint)ReadInt();
        }

        public void WriteByte(byte value) {
            stream.WriteByte(value);
        }

        public void WriteBytes(byte[] value) {
            stream.Write(value, 0, value.Length);
        }

        public void WriteInt(int value) {
            WriteBytes(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }

        public void WriteLong(long value) {
            WriteInt((int)(value >> 32));
            WriteInt((int)value);
        }
    }

    internal class BooleanConverter : FfiConverter<bool, sbyte> {
        public static BooleanConverter Instance = new BooleanConverter();
        public override bool Lift(sbyte value) => value != 0;
        public override sbyte Lower(bool value) => value ? (sbyte)1 : (sbyte)0;
        public override bool Read(FfiBuffer stream) => stream.ReadByte() != 0;
        public override int SizeOf(bool value) => 1;
        public override void Write(bool value, FfiBuffer stream) => stream.WriteByte(value ? (byte)1 : (byte)0);
    }

    internal class ByteConverter : FfiConverter<byte, byte> {
        public static ByteConverter Instance = new ByteConverter();
        public override byte Lift(byte value) => value;
        public override byte Lower(byte value) => value;
        public override byte Read(FfiBuffer stream) => stream.ReadByte();
        public override int SizeOf(byte value) => 1;
        public override void Write(byte value, FfiBuffer stream) => stream.WriteByte(value);
    }

    internal class Int32Converter : FfiConverter<int, int> {
        public static Int32Converter Instance = new Int32Converter();
        public override int Lift(int value) => value;
        public override int Lower(int value) => value;
        public override int Read(FfiBuffer stream) => stream.ReadInt();
        public override int SizeOf(int value) => 4;
        public override void Write(int value, FfiBuffer stream) => stream.WriteInt(value);
    }

    internal class UInt32Converter : FfiConverter<uint, uint> {
        public static UInt32Converter Instance = new UInt32Converter();
        public override uint Lift(uint value) => value;
        public override uint Lower(uint value) => value;
        public override uint Read(FfiBuffer stream) => (uint)stream.ReadInt();
        public override int SizeOf(uint value) => 4;
        public override void Write(uint value, FfiBuffer stream) => stream.WriteInt((int)value);
    }

    internal class UInt64Converter : FfiConverter<ulong, ulong> {
        public static UInt64Converter Instance = new UInt64Converter();
        public override ulong Lift(ulong value) => value;
        public override ulong Lower(ulong value) => value;
        public override ulong Read(FfiBuffer stream) => (ulong)stream.ReadLong();
        public override int SizeOf(ulong value) => 8;
        public override void Write(ulong value, FfiBuffer stream) => stream.WriteLong((long)value);
    }

    /// <summary>A string: raw UTF-8 when it is a whole buffer, length-prefixed inside records.</summary>
    internal class StringConverter : FfiConverter<string, RustBuffer> {
        public static StringConverter Instance = new StringConverter();

        public override string Lift(RustBuffer value) {
            try {
                var length = Convert.ToInt32(value.Length);
                var bytes = new byte[length];
                if (length > 0) {
                    Marshal.Copy((IntPtr)value.DataPointer, bytes, 0, length);
                }
                return Encoding.UTF8.GetString(bytes);
            } finally {
                RustBuffer.Free(value);
            }
        }

        public override RustBuffer Lower(string value) {
            var bytes = Encoding.UTF8.GetBytes(value);
            var rbuf = RustBuffer.AllocWithSize(bytes.Length);
            if (bytes.Length > 0) {
                Marshal.Copy(bytes, 0, (IntPtr)rbuf.DataPointer, bytes.Length);
            }
            rbuf.Length = (ulong)bytes.Length;
            return rbuf;
        }

        public override string Read(FfiBuffer stream) {
            return Encoding.UTF8.GetString(stream.ReadBytes(stream.ReadInt()));
        }

        public override int SizeOf(string value) {
            return 4 + Encoding.UTF8.GetByteCount(value);
        }

        public override void Write(string value, FfiBuffer stream) {
            var bytes = Encoding.UTF8.GetBytes(value);
            stream.WriteInt(bytes.Length);
            stream.WriteBytes(bytes);
        }
    }

    internal class ListConverter<T, F> : FfiConverterRustBuffer<List<T>> {
        private readonly FfiConverter<T, F> item;

        public ListConverter(FfiConverter<T, F> item) {
            this.item = item;
        }

        public override List<T> Read(FfiBuffer stream) {
            var count = stream.ReadInt();
            var result = new List<T>(count);
            for (var i = 0; i < count; i++) {
                result.Add(item.Read(stream));
            }
            return result;
        }

        public override int SizeOf(List<T> value) {
            var size = 4;
            foreach (var entry in value) {
                size += item.SizeOf(entry);
            }
            return size;
        }

        public override void Write(List<T> value, FfiBuffer stream) {
            stream.WriteInt(value.Count);
            foreach (var entry in value) {
                item.Write(entry, stream);
            }
        }
    }

    internal static class ListConverters {
        public static readonly ListConverter<string, RustBuffer> Strings = new ListConverter<string, RustBuffer>(StringConverter.Instance);
        public static readonly ListConverter<PriorityNote, RustBuffer> PriorityNotes = new ListConverter<PriorityNote, RustBuffer>(PriorityNoteConverter.Instance);
        public static readonly ListConverter<PriorityRank, RustBuffer> PriorityRanks = new ListConverter<PriorityRank, RustBuffer>(PriorityRankConverter.Instance);
        public static readonly ListConverter<PriorityEntry, RustBuffer> PriorityEntries = new ListConverter<PriorityEntry, RustBuffer>(PriorityEntryConverter.Instance);
        public static readonly ListConverter<PriorityLabel, RustBuffer> PriorityLabels = new ListConverter<PriorityLabel, RustBuffer>(PriorityLabelConverter.Instance);
        public static readonly ListConverter<SourceSnapshot, RustBuffer> SourceSnapshots = new ListConverter<SourceSnapshot, RustBuffer>(SourceSnapshotConverter.Instance);
        public static readonly ListConverter<SourceInfo, RustBuffer> SourceInfos = new ListConverter<SourceInfo, RustBuffer>(SourceInfoConverter.Instance);
        public static readonly ListConverter<QueryMatcher, RustBuffer> QueryMatchers = new ListConverter<QueryMatcher, RustBuffer>(QueryMatcherConverter.Instance);
        public static readonly ListConverter<TreeNodeRecord, RustBuffer> TreeNodes = new ListConverter<TreeNodeRecord, RustBuffer>(TreeNodeRecordConverter.Instance);
        public static readonly ListConverter<PathFilter, RustBuffer> PathFilters = new ListConverter<PathFilter, RustBuffer>(PathFilterConverter.Instance);
        public static readonly ListConverter<AttributeFilter, RustBuffer> AttributeFilters = new ListConverter<AttributeFilter, RustBuffer>(AttributeFilterConverter.Instance);
        public static readonly ListConverter<SearchHit, RustBuffer> SearchHits = new ListConverter<SearchHit, RustBuffer>(SearchHitConverter.Instance);
        public static readonly ListConverter<FacetGroup, RustBuffer> FacetGroups = new ListConverter<FacetGroup, RustBuffer>(FacetGroupConverter.Instance);
        public static readonly ListConverter<ValuePair, RustBuffer> ValuePairs = new ListConverter<ValuePair, RustBuffer>(ValuePairConverter.Instance);
        public static readonly ListConverter<ConfigItem, RustBuffer> ConfigItems = new ListConverter<ConfigItem, RustBuffer>(ConfigItemConverter.Instance);
    }

    internal class NullableTimeBucketConverter : FfiConverterRustBuffer<TimeBucket?> {
        public static NullableTimeBucketConverter Instance = new NullableTimeBucketConverter();

        public override TimeBucket? Read(FfiBuffer stream) {
            return stream.ReadByte() == 0 ? (TimeBucket?)null : TimeBucketConverter.Instance.Read(stream);
        }

        public override int SizeOf(TimeBucket? value) {
            return value == null ? 1 : 5;
        }

        public override void Write(TimeBucket? value, FfiBuffer stream) {
            if (value == null) {
                stream.WriteByte(0);
                return;
            }
            stream.WriteByte(1);
            TimeBucketConverter.Instance.Write(value.Value, stream);
        }
    }
}
