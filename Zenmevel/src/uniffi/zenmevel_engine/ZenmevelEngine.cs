/*
 * Wraps a native engine object reached through FFI and exposes its operations as managed methods.
 * Each public method borrows the handle through InvokeWithHandle or InvokeWithHandleResult. These
 * raise a shared call counter, obtain a pointer from CloneEngine, lower the arguments with
 * converters and run the native call through RustCallHelper, mostly with EngineErrorConverter.
 * They then lift any returned value into a managed type. The counter starts at 1 for the object's
 * own reference, and whichever of Release or the last in-flight call brings it to zero frees the
 * native engine. IntPtrConverter moves engine objects across the boundary as 8-byte pointers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RustBuffer = uniffi.zenmevel_engine.RustBuffer;


namespace uniffi.zenmevel_engine {
    /// <summary>
    /// Owns one native engine pointer and frees it when the object's reference and every in-flight
    /// call are gone.
    /// </summary>
    internal class ZenmevelEngine : ObjectBase, IDisposable {
        /// <summary>
        /// The pointer given to the native clone and free calls; only this field is ever freed,
        /// never a per-call clone.
        /// </summary>
        protected IntPtr handle;
        /// <summary>
        /// Becomes 1 on the first Release, so later calls from Dispose or the finalizer do not
        /// decrement the counter a second time.
        /// </summary>
        private int wasDestroyed;
        /// <summary>
        /// One count for the object itself plus one per running call. With one call running it is
        /// 2; Release makes it 1, and the end of the call makes it 0, which frees the handle.
        /// </summary>
        private long callCounter = 1L;

        /// <summary>
        /// Adopts an existing pointer without any native call; IntPtrConverter.Lift builds engines
        /// this way.
        /// </summary>
        public ZenmevelEngine(IntPtr pointer) {
            handle = pointer;
        }

        /// <summary>
        /// Creates a new native engine from three lowered strings; a failure status is handled
        /// inside CallRust through EngineErrorConverter before the pointer reaches the other
        /// constructor.
        /// </summary>
        public ZenmevelEngine(string userId, string logPath, string dataDir)
            : this(RustCallHelper.CallRust<IntPtr, EngineError>(EngineErrorConverter.Instance,
                (ref RustCallStatus status) => ZenmevelEngineNative.NewEngine(StringConverter.Instance.Lower(userId), StringConverter.Instance.Lower(logPath), StringConverter.Instance.Lower(dataDir), ref status))) {
        }

        /// <summary>
        /// Runs only if Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~ZenmevelEngine() {
            Release();
        }

        /// <summary>
        /// Called only when the call counter has reached zero, from Release or
        /// DecrementCallCounter.
        /// </summary>
        protected void FreeHandle() {
            RustCallHelper.CallRustVoidDefault(DestroyHandle);
        }

        /// <summary>
        /// Hands each call the pointer returned by CloneEngine for the stored handle, rather than
        /// the field itself.
        /// </summary>
        protected IntPtr GetHandle() {
            return RustCallHelper.CallRustDefault<IntPtr>(CloneHandle);
        }

        public void Release() {
            // Both conditions must hold. The exchange lets only the first Release proceed, and the
            // decrement frees now only if no call is in flight; otherwise the last finishing call
            // frees.
            if (Interlocked.CompareExchange(ref wasDestroyed, 1, 0) == 0 && Interlocked.Decrement(ref callCounter) == 0L) {
                FreeHandle();
            }
        }

        public void Dispose() {
            Release();
            // Release has already dropped the object's own count, so the finalizer would have
            // nothing left to do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Uses a compare-and-swap loop, so a count freed by another thread is never revived. Zero
        /// means the handle is freed or about to be, and the method throws. Long.MaxValue would
        /// overflow, so it also throws. If another thread changed the count between read and swap,
        /// the loop retries.
        /// </summary>
        private void IncrementCallCounter() {
            long count;
            do {
                count = Interlocked.Read(ref callCounter);
                if (count == 0L) {
                    // The message comes from a string resource formatted with the runtime type
                    // name.
                    throw new ObjectDisposedException(string.Format(StringResources.GetString(21374), GetType().Name));
                }
                if (count == long.MaxValue) {
                    throw new OverflowException(string.Format(StringResources.GetString(21334), GetType().Name));
                }
            } while (Interlocked.CompareExchange(ref callCounter, count + 1L, count) != count);
        }

        /// <summary>
        /// Pairs with IncrementCallCounter; if Release ran during the call, this decrement reaches
        /// zero and frees the handle.
        /// </summary>
        private void DecrementCallCounter() {
            if (Interlocked.Decrement(ref callCounter) == 0L) {
                FreeHandle();
            }
        }

        /// <summary>
        /// The decrement sits in finally so a throwing action still gives back its count; otherwise
        /// the handle would never be freed.
        /// </summary>
        internal void InvokeWithHandle(Action<IntPtr> action) {
            IncrementCallCounter();
            try {
                action(GetHandle());
            } finally {
                DecrementCallCounter();
            }
        }

        /// <summary>
        /// Same bracketing as InvokeWithHandle, returning the delegate's result after the count is
        /// restored.
        /// </summary>
        internal T InvokeWithHandleResult<T>(Func<IntPtr, T> func) {
            IncrementCallCounter();
            try {
                return func(GetHandle());
            } finally {
                DecrementCallCounter();
            }
        }

        /// <summary>
        /// Follows the pattern of most methods below. It lowers each argument, passes the borrowed
        /// pointer to the native function, lets EngineErrorConverter handle a failure status, and
        /// lifts the returned RustBuffer.
        /// </summary>
        public SourceSnapshot AddFolderSource(string path) {
            return InvokeWithHandleResult(pointer => SourceSnapshotConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.AddFolderSource(pointer, StringConverter.Instance.Lower(path), ref status))));
        }

        public SourceSnapshot AddFolderSourceWithOptions(CustomFolderSpec state) {
            return InvokeWithHandleResult(pointer => SourceSnapshotConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.AddFolderSourceWithOptions(pointer, CustomFolderSpecConverter.Instance.Lower(state), ref status))));
        }

        public SourceSnapshot AddNtfsSource(string volume) {
            return InvokeWithHandleResult(pointer => SourceSnapshotConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.AddNtfsSource(pointer, StringConverter.Instance.Lower(volume), ref status))));
        }

        public SourceSnapshot AddNtfsSourceWithOptions(AddNtfsVolumePayload options) {
            return InvokeWithHandleResult(pointer => SourceSnapshotConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.AddNtfsSourceWithOptions(pointer, AddNtfsVolumePayloadConverter.Instance.Lower(options), ref status))));
        }

        public SourceSnapshot AddPersistedSource(PersistedSource options) {
            return InvokeWithHandleResult(pointer => SourceSnapshotConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.AddPersistedSource(pointer, PersistedSourceConverter.Instance.Lower(options), ref status))));
        }

        /// <summary>
        /// Unlike most methods here, it uses CallRustVoidDefault with no EngineErrorConverter.
        /// </summary>
        public void CancelRequest(string requestId) {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoidDefault(
                (ref RustCallStatus status) => ZenmevelEngineNative.CancelRequest(pointer, StringConverter.Instance.Lower(requestId), ref status)));
        }

        public void DumpSourcesRaw(string path) {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoid<EngineError>(EngineErrorConverter.Instance,
                (ref RustCallStatus status) => ZenmevelEngineNative.DumpSourcesRaw(pointer, StringConverter.Instance.Lower(path), ref status)));
        }

        public FacetSummary GetFacetSummary(string query, FacetSummaryRequest options) {
            return InvokeWithHandleResult(pointer => FacetSummaryConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.GetFacetSummary(pointer, StringConverter.Instance.Lower(query), FacetSummaryRequestConverter.Instance.Lower(options), ref status))));
        }

        /// <summary>
        /// Only this method lowers its id with NullableStringConverter; the other string parameters
        /// go through StringConverter.
        /// </summary>
        public string GetIndexerDiagnostics(string sourceId) {
            return InvokeWithHandleResult(pointer => StringConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.GetIndexerDiagnostics(pointer, NullableStringConverter.Instance.Lower(sourceId), ref status))));
        }

        public SearchResultsPage GetSearchResults(string requestId, PageRequest range) {
            return InvokeWithHandleResult(pointer => SearchResultsPageConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.GetSearchResults(pointer, StringConverter.Instance.Lower(requestId), PageRequestConverter.Instance.Lower(range), ref status))));
        }

        public List<SourceInfo> GetSourceDebugInfos() {
            return InvokeWithHandleResult(pointer => ListConverters.SourceInfos.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.GetSourceDebugInfos(pointer, ref status))));
        }

        public List<SourceSnapshot> GetSourceInfos() {
            return InvokeWithHandleResult(pointer => ListConverters.SourceSnapshots.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.GetSourceInfos(pointer, ref status))));
        }

        public ItemRecord GetTree(string path, SingleInt depth) {
            return InvokeWithHandleResult(pointer => ItemRecordConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.GetTree(pointer, StringConverter.Instance.Lower(path), SingleIntConverter.Instance.Lower(depth), ref status))));
        }

        public void OpenSession(string sessionId) {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoid<EngineError>(EngineErrorConverter.Instance,
                (ref RustCallStatus status) => ZenmevelEngineNative.OpenSession(pointer, StringConverter.Instance.Lower(sessionId), ref status)));
        }

        /// <summary>
        /// The native side returns the flag as an sbyte, which BooleanConverter lifts to bool.
        /// </summary>
        public bool PollSource(string sourceId) {
            return InvokeWithHandleResult(pointer => BooleanConverter.Instance.Lift(
                RustCallHelper.CallRust<sbyte, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.PollSource(pointer, StringConverter.Instance.Lower(sourceId), ref status))));
        }

        public SourceSnapshot RebuildFolderSource(string path) {
            return InvokeWithHandleResult(pointer => SourceSnapshotConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.RebuildFolderSource(pointer, StringConverter.Instance.Lower(path), ref status))));
        }

        public SourceSnapshot RebuildNtfsSource(string volume) {
            return InvokeWithHandleResult(pointer => SourceSnapshotConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.RebuildNtfsSource(pointer, StringConverter.Instance.Lower(volume), ref status))));
        }

        public void ReleaseSession(string sessionId) {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoid<EngineError>(EngineErrorConverter.Instance,
                (ref RustCallStatus status) => ZenmevelEngineNative.ReleaseSession(pointer, StringConverter.Instance.Lower(sessionId), ref status)));
        }

        public bool RemoveSource(string sourceId) {
            return InvokeWithHandleResult(pointer => BooleanConverter.Instance.Lift(
                RustCallHelper.CallRust<sbyte, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.RemoveSource(pointer, StringConverter.Instance.Lower(sourceId), ref status))));
        }

        public void SaveSources() {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoid<EngineError>(EngineErrorConverter.Instance,
                (ref RustCallStatus status) => ZenmevelEngineNative.SaveSources(pointer, ref status)));
        }

        public SearchSummary Search(string sessionId, SearchQuery query) {
            return InvokeWithHandleResult(pointer => SearchSummaryConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.Search(pointer, StringConverter.Instance.Lower(sessionId), SearchQueryConverter.Instance.Lower(query), ref status))));
        }

        /// <summary>
        /// The depth is nullable and lowered with NullableUInt32Converter, while nodeId is lowered
        /// as a 64-bit value.
        /// </summary>
        public PageRecord SetTreeScope(string path, ulong nodeId, uint? depth) {
            return InvokeWithHandleResult(pointer => PageConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.SetTreeScope(pointer, StringConverter.Instance.Lower(path), UInt64Converter.Instance.Lower(nodeId), NullableUInt32Converter.Instance.Lower(depth), ref status))));
        }

        /// <summary>
        /// Sends only the native Shutdown call through the default void helper; the counter and
        /// flag stay as they were, so Dispose or Release is still what frees the handle.
        /// </summary>
        public void Shutdown() {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoidDefault(
                (ref RustCallStatus status) => ZenmevelEngineNative.Shutdown(pointer, ref status)));
        }

        public SourceSnapshot UpdateFolderSourceOptions(CustomFolderSpec state) {
            return InvokeWithHandleResult(pointer => SourceSnapshotConverter.Instance.Lift(
                RustCallHelper.CallRust<RustBuffer, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.UpdateFolderSourceOptions(pointer, CustomFolderSpecConverter.Instance.Lower(state), ref status))));
        }

        /// <summary>
        /// Both the weights and the path list are lowered before the native call; the list goes
        /// through ListConverters.Strings.
        /// </summary>
        public void UpdatePriorityRules(ScoringWeights rules, List<string> paths) {
            InvokeWithHandle(pointer => RustCallHelper.CallRustVoid<EngineError>(EngineErrorConverter.Instance,
                (ref RustCallStatus status) => ZenmevelEngineNative.UpdatePriorityRules(pointer, ScoringWeightsConverter.Instance.Lower(rules), ListConverters.Strings.Lower(paths), ref status)));
        }

        /// <summary>
        /// The ids are lowered as a string list and the timeout as a 64-bit millisecond count; the
        /// bool comes back as an sbyte.
        /// </summary>
        public bool WaitForSourceIds(List<string> sourceIds, ulong timeoutMs) {
            return InvokeWithHandleResult(pointer => BooleanConverter.Instance.Lift(
                RustCallHelper.CallRust<sbyte, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.WaitForSourceIds(pointer, ListConverters.Strings.Lower(sourceIds), UInt64Converter.Instance.Lower(timeoutMs), ref status))));
        }

        public bool WaitForSources(ulong timeoutMs) {
            return InvokeWithHandleResult(pointer => BooleanConverter.Instance.Lift(
                RustCallHelper.CallRust<sbyte, EngineError>(EngineErrorConverter.Instance,
                    (ref RustCallStatus status) => ZenmevelEngineNative.WaitForSources(pointer, UInt64Converter.Instance.Lower(timeoutMs), ref status))));
        }

        /// <summary>
        /// Passes the stored field itself to FreeEngine; reached only through FreeHandle.
        /// </summary>
        private void DestroyHandle(ref RustCallStatus status) {
            ZenmevelEngineNative.FreeEngine(handle, ref status);
        }

        /// <summary>
        /// Produces the pointer GetHandle gives to each call.
        /// </summary>
        private IntPtr CloneHandle(ref RustCallStatus status) {
            return ZenmevelEngineNative.CloneEngine(handle, ref status);
        }
    }

    /// <summary>
    /// Lets a ZenmevelEngine be passed to and returned from native calls as a pointer.
    /// </summary>
    internal class IntPtrConverter : FfiConverter<ZenmevelEngine, IntPtr> {
        /// <summary>
        /// A shared instance, exposed as a public static field.
        /// </summary>
        public static IntPtrConverter Default = new IntPtrConverter();

        /// <summary>
        /// Returns the cloned pointer from GetHandle; by the time it returns, the call count has
        /// already been given back.
        /// </summary>
        public override IntPtr Lower(ZenmevelEngine value) {
            return value.InvokeWithHandleResult<IntPtr>(pointer => pointer);
        }

        /// <summary>
        /// Wraps the pointer in a new engine whose counter starts at 1, so the new object owns that
        /// pointer.
        /// </summary>
        public override ZenmevelEngine Lift(IntPtr value) {
            return new ZenmevelEngine(value);
        }

        /// <summary>
        /// Reads a 64-bit value from the buffer and treats it as the pointer to lift.
        /// </summary>
        public override ZenmevelEngine Read(FfiBuffer buffer) {
            return Lift(new IntPtr(buffer.ReadLong()));
        }

        /// <summary>
        /// Eight bytes, matching the long that Write and Read use for the pointer.
        /// </summary>
        public override int SizeOf(ZenmevelEngine value) {
            return 8;
        }

        /// <summary>
        /// Writes the lowered pointer as a 64-bit long, the reverse of Read.
        /// </summary>
        public override void Write(ZenmevelEngine value, FfiBuffer buffer) {
            buffer.WriteLong(Lower(value).ToInt64());
        }
    }
}
