using System;
using System.Collections.Generic;
using System.Threading;
using RustBuffer = uniffi.zenmevel_engine.RustBuffer;


namespace uniffi.zenmevel_engine {
    internal class ZenmevelEngine : ObjectBase, IDisposable {
        protected IntPtr handle;
        private int wasDestroyed;
        private long callCounter = 1L;

        public ZenmevelEngine(IntPtr pointer) {
            handle = pointer;
        }

        ~ZenmevelEngine() {
            Release();
        }

        protected void FreeHandle() {
            RustCallHelper.CallRustVoidDefault(DestroyHandle);
        }

        protected IntPtr GetHandle() {
            return RustCallHelper.CallRustDefault<IntPtr>(CloneHandle);
        }

        public void Release() {
            if (Interlocked.CompareExchange(ref wasDestroyed, 1, 0) == 0 && Interlocked.Decrement(ref callCounter) == 0L) {
                FreeHandle();
            }
        }

        public void Dispose() {
            Release();
            GC.SuppressFinalize(this);
        }

        private void IncrementCallCounter() {
            long count;
            do {
                count = Interlocked.Read(ref callCounter);
                if (count == 0L) {
                    throw new ObjectDisposedException(string.Format(StringResources.GetString(21374), GetType().Name));
                }
                if (count == long.MaxValue) {
                    throw new OverflowException(string.Format(StringResources.GetString(21334), GetType().Name));
                }
            } while (Interlocked.CompareExchange(ref callCounter, count + 1L, count) != count);
        }

        private void DecrementCallCounter() {
            if (Interlocked.Decrement(ref callCounter) == 0L) {
                FreeHandle();
            }
        }

        internal void InvokeWithHandle(Action<IntPtr> action) {
            IncrementCallCounter();
            try {
                action(GetHandle());
            } finally {
                DecrementCallCounter();
            }
        }

        internal T InvokeWithHandleResult<T>(Func<IntPtr, T> func) {
            IncrementCallCounter();
            try {
                return func(GetHandle());
            } finally {
                DecrementCallCounter();
            }
        }

        public ScanReport GetRecordByPath(string path) {
            return InvokeWithHandleResult(pointer => ScanReportConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.AddFolderSource(pointer, Int64Converters.NumericConverter.Lower(path), ref status))));
        }

        public ScanReport GetRecordByQuery(EngineState state) {
            return InvokeWithHandleResult(pointer => ScanReportConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.AddFolderSourceWithOptions(pointer, EngineStateConverter.INSTANCE.Lower(state), ref status))));
        }

        public ScanReport AddNtfsSource(string volume) {
            return InvokeWithHandleResult(pointer => ScanReportConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.AddNtfsSource(pointer, Int64Converters.NumericConverter.Lower(volume), ref status))));
        }

        public ScanReport GetRecordByFilter(SixFieldRecord options) {
            return InvokeWithHandleResult(pointer => ScanReportConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.AddNtfsSourceWithOptions(pointer, SixFieldRecordConverter.Instance.Lower(options), ref status))));
        }

        public ScanReport GetRecordByOptions(TwoFieldRecord options) {
            return InvokeWithHandleResult(pointer => ScanReportConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.AddPersistedSource(pointer, TwoFieldRecordConverter.Instance.Lower(options), ref status))));
        }

        public void RemovePath(string requestId) {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoidDefault(
                (ref RustCallStatus status) => ZenmevelEngineNative.CancelRequest(pointer, Int64Converters.NumericConverter.Lower(requestId), ref status)));
        }

        public void RemoveName(string path) {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoid<EngineError>(EngineErrorConverter.Instance,
                (ref RustCallStatus status) => ZenmevelEngineNative.DumpSourcesRaw(pointer, Int64Converters.NumericConverter.Lower(path), ref status)));
        }

        public FileIndexEntry UpdateRecord(string query, FiveFieldRecord options) {
            return InvokeWithHandleResult(pointer => FileIndexEntryConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.GetFacetSummary(pointer, Int64Converters.NumericConverter.Lower(query), FiveFieldRecordConverter.Instance.Lower(options), ref status))));
        }

        public string GetDisplayText(string sourceId) {
            return InvokeWithHandleResult(pointer => Int64Converters.NumericConverter.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.GetIndexerDiagnostics(pointer, NullableStringConverter.Instance.Lower(sourceId), ref status))));
        }

        public ListingRecord GetSearchResults(string requestId, TripleInt range) {
            return InvokeWithHandleResult(pointer => ListingConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.GetSearchResults(pointer, Int64Converters.NumericConverter.Lower(requestId), TripleIntConverter.INSTANCE.Lower(range), ref status))));
        }

        public List<SearchState> ListPages() {
            return InvokeWithHandleResult(pointer => SearchStateListConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.GetSourceDebugInfos(pointer, ref status))));
        }

        public List<ScanReport> ListRecords() {
            return InvokeWithHandleResult(pointer => ScanReportListConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.GetSourceInfos(pointer, ref status))));
        }

        public ItemRecord SetPageTitle(string path, SingleInt depth) {
            return InvokeWithHandleResult(pointer => ItemRecordConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.GetTree(pointer, Int64Converters.NumericConverter.Lower(path), SingleIntConverter.INSTANCE.Lower(depth), ref status))));
        }

        public void DeletePage(string sessionId) {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoid<EngineError>(EngineErrorConverter.Instance,
                (ref RustCallStatus status) => ZenmevelEngineNative.OpenSession(pointer, Int64Converters.NumericConverter.Lower(sessionId), ref status)));
        }

        public bool PageExists(string sourceId) {
            return InvokeWithHandleResult(pointer => BoolCodec.BooleanConverter.Lift(
                RustCallHelper.CallRust<sbyte, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.PollSource(pointer, Int64Converters.NumericConverter.Lower(sourceId), ref status))));
        }

        public ScanReport GetPageByPath(string path) {
            return InvokeWithHandleResult(pointer => ScanReportConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.RebuildFolderSource(pointer, Int64Converters.NumericConverter.Lower(path), ref status))));
        }

        public ScanReport GetPageByName(string volume) {
            return InvokeWithHandleResult(pointer => ScanReportConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.RebuildNtfsSource(pointer, Int64Converters.NumericConverter.Lower(volume), ref status))));
        }

        public void RemoveEntry(string sessionId) {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoid<EngineError>(EngineErrorConverter.Instance,
                (ref RustCallStatus status) => ZenmevelEngineNative.ReleaseSession(pointer, Int64Converters.NumericConverter.Lower(sessionId), ref status)));
        }

        public bool HasEntry(string sourceId) {
            return InvokeWithHandleResult(pointer => BoolCodec.BooleanConverter.Lift(
                RustCallHelper.CallRust<sbyte, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.RemoveSource(pointer, Int64Converters.NumericConverter.Lower(sourceId), ref status))));
        }

        public void ClearAll() {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoid<EngineError>(EngineErrorConverter.Instance,
                (ref RustCallStatus status) => ZenmevelEngineNative.SaveSources(pointer, ref status)));
        }

        public FileEntry SetEntryValue(string sessionId, SearchQuery2 query) {
            return InvokeWithHandleResult(pointer => FileEntryConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.Search(pointer, Int64Converters.NumericConverter.Lower(sessionId), SearchQueryConverter.Instance.Lower(query), ref status))));
        }

        public PageRecord SetTreeScope(string path, ulong nodeId, uint? depth) {
            return InvokeWithHandleResult(pointer => PageConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.SetTreeScope(pointer, Int64Converters.NumericConverter.Lower(path), CoreConverters.PrimitiveConverter.Lower(nodeId), NullableUInt32Converter.Instance.Lower(depth), ref status))));
        }

        public void Shutdown() {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoidDefault(
                (ref RustCallStatus status) => ZenmevelEngineNative.Shutdown(pointer, ref status)));
        }

        public ScanReport GetPageByQuery(EngineState state) {
            return InvokeWithHandleResult(pointer => ScanReportConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.UpdateFolderSourceOptions(pointer, EngineStateConverter.INSTANCE.Lower(state), ref status))));
        }

        public void UpdatePriorityRules(FourFieldRecord2 rules, List<string> paths) {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoid<EngineError>(EngineErrorConverter.Instance,
                (ref RustCallStatus status) => ZenmevelEngineNative.UpdatePriorityRules(pointer, FourFieldRecordConverter2.Instance.Lower(rules), FlagConverters.Instance.Lower(paths), ref status)));
        }

        public bool HasAnyTag(List<string> sourceIds, ulong timeoutMs) {
            return InvokeWithHandleResult(pointer => BoolCodec.BooleanConverter.Lift(
                RustCallHelper.CallRust<sbyte, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.WaitForSourceIds(pointer, FlagConverters.Instance.Lower(sourceIds), CoreConverters.PrimitiveConverter.Lower(timeoutMs), ref status))));
        }

        public bool WaitForSources(ulong timeoutMs) {
            return InvokeWithHandleResult(pointer => BoolCodec.BooleanConverter.Lift(
                RustCallHelper.CallRust<sbyte, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.WaitForSources(pointer, CoreConverters.PrimitiveConverter.Lower(timeoutMs), ref status))));
        }

        private void DestroyHandle(ref RustCallStatus status) {
            ZenmevelEngineNative.FreeEngine(handle, ref status);
        }

        private IntPtr CloneHandle(ref RustCallStatus status) {
            return ZenmevelEngineNative.CloneEngine(handle, ref status);
        }
    }

    internal class IntPtrConverter : FfiConverter<ZenmevelEngine, IntPtr> {
        public static IntPtrConverter Default = new IntPtrConverter();

        public override IntPtr Lower(ZenmevelEngine value) {
            return value.InvokeWithHandleResult<IntPtr>(pointer => pointer);
        }

        public override ZenmevelEngine Lift(IntPtr value) {
            return new ZenmevelEngine(value);
        }

        public override ZenmevelEngine Read(FfiBuffer buffer) {
            return Lift(new IntPtr(buffer.ReadLong()));
        }

        public override int SizeOf(ZenmevelEngine value) {
            return 8;
        }

        public override void Write(ZenmevelEngine value, FfiBuffer buffer) {
            buffer.WriteLong(Lower(value).ToInt64());
        }
    }
}
