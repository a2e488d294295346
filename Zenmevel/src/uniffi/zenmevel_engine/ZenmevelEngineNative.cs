/*
 * Declares the native entry points of the zenmevel_engine library and checks, before any of them
 * is used, that the loaded library matches these declarations. Every call into an engine passes an
 * IntPtr handle, which comes from NewEngine or CloneEngine, and a RustCallStatus by reference that
 * the caller checks afterwards. Inputs and most results travel as RustBuffer values; the
 * rustbuffer entry points allocate, grow and free them. The rust_future entry points drive
 * asynchronous results through poll, complete, cancel and free. The static constructor checks the
 * contract version and one checksum per entry point, so a mismatched library throws on first use.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace uniffi.zenmevel_engine {
/// <summary>
/// Holds only extern declarations, two private check methods and interop types. Touching any member
/// first runs the static constructor, so the version and checksum checks always come before the
/// first native call made through this class. Every import names the same library and uses Cdecl,
/// so the native functions must be exported with that calling convention. A different convention
/// would corrupt the stack, and a wrong EntryPoint string fails with EntryPointNotFoundException
/// only when that method is first called.
/// </summary>
internal static class ZenmevelEngineNative {
    /// <summary>
    /// Takes an existing engine handle and returns a second IntPtr for it. The status is passed by
    /// ref so the native side can report an error or panic. The caller has to inspect it after the
    /// call, because the returned pointer alone does not show whether the call failed.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_clone_zenmevelengine")]
    public static extern IntPtr CloneEngine(
    IntPtr @ptr,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Takes the handle and returns nothing, so the status is the only way to learn that the
    /// release failed. Each handle obtained from NewEngine or CloneEngine is a separate value that
    /// a caller must hand to this entry point once and not use again afterwards.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_free_zenmevelengine")]
    public static extern void FreeEngine(
    IntPtr @ptr,
    ref RustCallStatus _uniffi_out_err
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_constructor_zenmevelengine_new")]
    public static extern IntPtr NewEngine(
    RustBuffer @sourceKey,
    RustBuffer @fileSourcesJson,
    RustBuffer @includeJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// This and the other method entry points that return a RustBuffer give the caller a buffer
    /// allocated on the native side. That buffer has to be read and then handed back through
    /// RustBufferFree, or its memory stays allocated.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_add_folder_source")]
    public static extern RustBuffer AddFolderSource(
    IntPtr @ptr,
    RustBuffer @pathJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Same shape as AddFolderSource: one handle, one RustBuffer input and a RustBuffer result. It
    /// binds a separate native symbol, which has its own checksum below.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_add_folder_source_with_options")]
    public static extern RustBuffer AddFolderSourceWithOptions(
    IntPtr @ptr,
    RustBuffer @optionsJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// One handle, one RustBuffer input, RustBuffer result. The native symbol is the ntfs
    /// counterpart of AddFolderSource.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_add_ntfs_source")]
    public static extern RustBuffer AddNtfsSource(
    IntPtr @ptr,
    RustBuffer @driveJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The options variant of AddNtfsSource, with the same parameter shape and its own checksum.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_add_ntfs_source_with_options")]
    public static extern RustBuffer AddNtfsSourceWithOptions(
    IntPtr @ptr,
    RustBuffer @optionsJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Takes one RustBuffer input and returns a RustBuffer that the caller owns and must free.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_add_persisted_source")]
    public static extern RustBuffer AddPersistedSource(
    IntPtr @ptr,
    RustBuffer @persistedJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Returns void, so success or failure shows only in the status argument. The request id goes
    /// in as a RustBuffer, like the other string-like inputs here.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_cancel_request")]
    public static extern void CancelRequest(
    IntPtr @ptr,
    RustBuffer @requestId,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Takes a RustBuffer input but returns nothing. Whatever it produces stays on the native side,
    /// and only the status tells the caller whether it worked.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_dump_sources_raw")]
    public static extern void DumpSourcesRaw(
    IntPtr @ptr,
    RustBuffer @fileSourcesJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// One of several entry points that take a session id as their first buffer after the handle.
    /// Those calls depend on a session that the caller has set up through OpenSession.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_get_facet_summary")]
    public static extern RustBuffer GetFacetSummary(
    IntPtr @ptr,
    RustBuffer @sessionId,
    RustBuffer @optionsJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Takes only the session id and returns a RustBuffer that the caller must free after reading.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_get_indexer_diagnostics")]
    public static extern RustBuffer GetIndexerDiagnostics(
    IntPtr @ptr,
    RustBuffer @sessionId,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Session id plus an options buffer in, RustBuffer out. It has the same ownership rule for the
    /// result as the other buffer-returning entry points.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_get_search_results")]
    public static extern RustBuffer GetSearchResults(
    IntPtr @ptr,
    RustBuffer @sessionId,
    RustBuffer @optionsJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Takes no input besides the handle and the status. The RustBuffer result still has to be
    /// freed by the caller.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_get_source_debug_infos")]
    public static extern RustBuffer GetSourceDebugInfos(
    IntPtr @ptr,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Same shape as GetSourceDebugInfos but binds a different native symbol.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_get_source_infos")]
    public static extern RustBuffer GetSourceInfos(
    IntPtr @ptr,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Takes a session id and a node buffer and returns a RustBuffer result.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_get_tree")]
    public static extern RustBuffer GetTree(
    IntPtr @ptr,
    RustBuffer @sessionId,
    RustBuffer @nodeJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Returns void. It takes a control buffer instead of a session id, and ReleaseSession takes
    /// the same kind of buffer.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_open_session")]
    public static extern void OpenSession(
    IntPtr @ptr,
    RustBuffer @controlJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Returns one signed byte instead of a buffer, so there is nothing to free. The caller reads
    /// the value only after checking the status.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_poll_source")]
    public static extern sbyte PollSource(
    IntPtr @ptr,
    RustBuffer @connectionKeyJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Takes a path buffer and returns a RustBuffer. It has the same parameter shape as
    /// AddFolderSource but binds a different symbol.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_rebuild_folder_source")]
    public static extern RustBuffer RebuildFolderSource(
    IntPtr @ptr,
    RustBuffer @pathJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The ntfs counterpart of RebuildFolderSource, taking a drive buffer.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_rebuild_ntfs_source")]
    public static extern RustBuffer RebuildNtfsSource(
    IntPtr @ptr,
    RustBuffer @driveJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Returns void and takes the same kind of control buffer as OpenSession. A caller that opens
    /// sessions pairs each one with this call.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_release_session")]
    public static extern void ReleaseSession(
    IntPtr @ptr,
    RustBuffer @controlJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Returns a signed byte instead of a buffer, like PollSource, and takes the same kind of
    /// connection key buffer.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_remove_source")]
    public static extern sbyte RemoveSource(
    IntPtr @ptr,
    RustBuffer @connectionKeyJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Takes only the handle and reports only through the status.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_save_sources")]
    public static extern void SaveSources(
    IntPtr @ptr,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Takes a session id and a request buffer and returns a RustBuffer. The caller must free that
    /// buffer after decoding it.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_search")]
    public static extern RustBuffer Search(
    IntPtr @ptr,
    RustBuffer @sessionId,
    RustBuffer @requestJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The only method here that takes a plain ulong version between two buffers. The argument
    /// order has to match the native signature exactly, because Cdecl passes arguments by position.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_set_tree_scope")]
    public static extern RustBuffer SetTreeScope(
    IntPtr @ptr,
    RustBuffer @sessionId,
    ulong @version,
    RustBuffer @scopeJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Takes only the handle and the status. It does not free the handle; FreeEngine is a separate
    /// entry point.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_shutdown")]
    public static extern void Shutdown(
    IntPtr @ptr,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// One update buffer in, RustBuffer out, with the usual rule that the caller frees the result.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_update_folder_source_options")]
    public static extern RustBuffer UpdateFolderSourceOptions(
    IntPtr @ptr,
    RustBuffer @updateJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Takes two separate RustBuffer inputs in a fixed order and returns void.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_update_priority_rules")]
    public static extern void UpdatePriorityRules(
    IntPtr @ptr,
    RustBuffer @driveQueryPrioritiesJson,
    RustBuffer @sourcePriorityJson,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Takes an options buffer and a ulong timeout, returns a signed byte, and has no result buffer
    /// to free. The timeout is declared ulong, so a negative value cannot be passed without an
    /// explicit cast.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_wait_for_source_ids")]
    public static extern sbyte WaitForSourceIds(
    IntPtr @ptr,
    RustBuffer @optionsJson,
    ulong @timeoutMs,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Like WaitForSourceIds but with no options buffer, only the ulong timeout.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_method_zenmevelengine_wait_for_sources")]
    public static extern sbyte WaitForSources(
    IntPtr @ptr,
    ulong @timeoutMs,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// A free function: it takes no engine handle, so it can be called before any engine exists. It
    /// still runs the static constructor checks first, like every member of this class.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_fn_func_get_version")]
    public static extern uint GetVersion(
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Asks the native side for a new buffer of the given size in bytes. Buffers made here belong
    /// to the caller until they are passed on or freed with RustBufferFree.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rustbuffer_alloc")]
    public static extern RustBuffer RustBufferAlloc(
    ulong @size,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Builds a native-owned RustBuffer from a ForeignBytes view of memory on the caller's side.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rustbuffer_from_bytes")]
    public static extern RustBuffer RustBufferFromBytes(
    ForeignBytes bytes,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Releases a RustBuffer through the same library that allocated it. Freeing native memory
    /// through a managed allocator, or freeing the same buffer twice, would corrupt the heap.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rustbuffer_free")]
    public static extern void RustBufferFree(
    RustBuffer buf,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// Returns a RustBuffer and takes the old one by value. A caller has to keep using the returned
    /// buffer rather than the one it passed in.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rustbuffer_reserve")]
    public static extern RustBuffer RustBufferReserve(
    RustBuffer buf,
    ulong @additional,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// For each result type the library exposes four rust_future entry points: poll, cancel, free
    /// and complete. Poll takes the future handle plus an unmanaged function pointer and an opaque
    /// data pointer that the native side may later hand back through that callback.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_poll_u8")]
    public static extern void RustFuturePollU8(
    IntPtr @handle,
    IntPtr @callback,
    IntPtr @callbackData
    );
    /// <summary>
    /// Cancel takes only the future handle and returns nothing, so it gives no result or status for
    /// the future.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_cancel_u8")]
    public static extern void RustFutureCancelU8(
    IntPtr @handle
    );
    /// <summary>
    /// Free takes only the future handle and releases the native future. A handle must not be
    /// polled, cancelled or completed after it has been freed.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_free_u8")]
    public static extern void RustFutureFreeU8(
    IntPtr @handle
    );
    /// <summary>
    /// Complete reads the final u8 value of the future, and reports errors through the status that
    /// the caller passes by ref.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_complete_u8")]
    public static extern byte RustFutureCompleteU8(
    IntPtr @handle,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The i8 family of the same four entry points. Only the result type of complete differs:
    /// sbyte.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_poll_i8")]
    public static extern void RustFuturePollI8(
    IntPtr @handle,
    IntPtr @callback,
    IntPtr @callbackData
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_cancel_i8")]
    public static extern void RustFutureCancelI8(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_free_i8")]
    public static extern void RustFutureFreeI8(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_complete_i8")]
    public static extern sbyte RustFutureCompleteI8(
    IntPtr @handle,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The u16 family; its complete returns ushort.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_poll_u16")]
    public static extern void RustFuturePollU16(
    IntPtr @handle,
    IntPtr @callback,
    IntPtr @callbackData
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_cancel_u16")]
    public static extern void RustFutureCancelU16(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_free_u16")]
    public static extern void RustFutureFreeU16(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_complete_u16")]
    public static extern ushort RustFutureCompleteU16(
    IntPtr @handle,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The i16 family; its complete returns short.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_poll_i16")]
    public static extern void RustFuturePollI16(
    IntPtr @handle,
    IntPtr @callback,
    IntPtr @callbackData
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_cancel_i16")]
    public static extern void RustFutureCancelI16(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_free_i16")]
    public static extern void RustFutureFreeI16(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_complete_i16")]
    public static extern short RustFutureCompleteI16(
    IntPtr @handle,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The u32 family; its complete returns uint.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_poll_u32")]
    public static extern void RustFuturePollU32(
    IntPtr @handle,
    IntPtr @callback,
    IntPtr @callbackData
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_cancel_u32")]
    public static extern void RustFutureCancelU32(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_free_u32")]
    public static extern void RustFutureFreeU32(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_complete_u32")]
    public static extern uint RustFutureCompleteU32(
    IntPtr @handle,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The i32 family; its complete returns int.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_poll_i32")]
    public static extern void RustFuturePollI32(
    IntPtr @handle,
    IntPtr @callback,
    IntPtr @callbackData
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_cancel_i32")]
    public static extern void RustFutureCancelI32(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_free_i32")]
    public static extern void RustFutureFreeI32(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_complete_i32")]
    public static extern int RustFutureCompleteI32(
    IntPtr @handle,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The u64 family; its complete returns ulong.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_poll_u64")]
    public static extern void RustFuturePollU64(
    IntPtr @handle,
    IntPtr @callback,
    IntPtr @callbackData
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_cancel_u64")]
    public static extern void RustFutureCancelU64(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_free_u64")]
    public static extern void RustFutureFreeU64(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_complete_u64")]
    public static extern ulong RustFutureCompleteU64(
    IntPtr @handle,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The i64 family; its complete returns long.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_poll_i64")]
    public static extern void RustFuturePollI64(
    IntPtr @handle,
    IntPtr @callback,
    IntPtr @callbackData
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_cancel_i64")]
    public static extern void RustFutureCancelI64(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_free_i64")]
    public static extern void RustFutureFreeI64(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_complete_i64")]
    public static extern long RustFutureCompleteI64(
    IntPtr @handle,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The f32 family; its complete returns float.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_poll_f32")]
    public static extern void RustFuturePollF32(
    IntPtr @handle,
    IntPtr @callback,
    IntPtr @callbackData
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_cancel_f32")]
    public static extern void RustFutureCancelF32(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_free_f32")]
    public static extern void RustFutureFreeF32(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_complete_f32")]
    public static extern float RustFutureCompleteF32(
    IntPtr @handle,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The f64 family; its complete returns double.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_poll_f64")]
    public static extern void RustFuturePollF64(
    IntPtr @handle,
    IntPtr @callback,
    IntPtr @callbackData
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_cancel_f64")]
    public static extern void RustFutureCancelF64(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_free_f64")]
    public static extern void RustFutureFreeF64(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_complete_f64")]
    public static extern double RustFutureCompleteF64(
    IntPtr @handle,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The pointer family; its complete returns a raw IntPtr, whose meaning depends on the future's
    /// result.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_poll_pointer")]
    public static extern void RustFuturePollPointer(
    IntPtr @handle,
    IntPtr @callback,
    IntPtr @callbackData
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_cancel_pointer")]
    public static extern void RustFutureCancelPointer(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_free_pointer")]
    public static extern void RustFutureFreePointer(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_complete_pointer")]
    public static extern IntPtr RustFutureCompletePointer(
    IntPtr @handle,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The rust_buffer family. The buffer returned by its complete has the same caller-frees rule
    /// as the buffers returned by the synchronous calls.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_poll_rust_buffer")]
    public static extern void RustFuturePollRustBuffer(
    IntPtr @handle,
    IntPtr @callback,
    IntPtr @callbackData
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_cancel_rust_buffer")]
    public static extern void RustFutureCancelRustBuffer(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_free_rust_buffer")]
    public static extern void RustFutureFreeRustBuffer(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_complete_rust_buffer")]
    public static extern RustBuffer RustFutureCompleteRustBuffer(
    IntPtr @handle,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The void family. Its complete returns nothing, so the status is the only output.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_poll_void")]
    public static extern void RustFuturePollVoid(
    IntPtr @handle,
    IntPtr @callback,
    IntPtr @callbackData
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_cancel_void")]
    public static extern void RustFutureCancelVoid(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_free_void")]
    public static extern void RustFutureFreeVoid(
    IntPtr @handle
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_rust_future_complete_void")]
    public static extern void RustFutureCompleteVoid(
    IntPtr @handle,
    ref RustCallStatus _uniffi_out_err
    );
    /// <summary>
    /// The checksum entry points take no arguments and no status, and each returns a ushort.
    /// CheckApiChecksums compares each one with a constant, so the checksum for a symbol changes
    /// when that symbol's native signature changes.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_func_get_version")]
    public static extern ushort ChecksumFuncGetVersion(
    );
    /// <summary>
    /// Paired with the AddFolderSource import. Each method entry point above has a matching
    /// checksum entry point like this one.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_add_folder_source")]
    public static extern ushort ChecksumMethodAddFolderSource(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_add_folder_source_with_options")]
    public static extern ushort ChecksumMethodAddFolderSourceWithOptions(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_add_ntfs_source")]
    public static extern ushort ChecksumMethodAddNtfsSource(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_add_ntfs_source_with_options")]
    public static extern ushort ChecksumMethodAddNtfsSourceWithOptions(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_add_persisted_source")]
    public static extern ushort ChecksumMethodAddPersistedSource(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_cancel_request")]
    public static extern ushort ChecksumMethodCancelRequest(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_dump_sources_raw")]
    public static extern ushort ChecksumMethodDumpSourcesRaw(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_get_facet_summary")]
    public static extern ushort ChecksumMethodGetFacetSummary(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_get_indexer_diagnostics")]
    public static extern ushort ChecksumMethodGetIndexerDiagnostics(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_get_search_results")]
    public static extern ushort ChecksumMethodGetSearchResults(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_get_source_debug_infos")]
    public static extern ushort ChecksumMethodGetSourceDebugInfos(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_get_source_infos")]
    public static extern ushort ChecksumMethodGetSourceInfos(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_get_tree")]
    public static extern ushort ChecksumMethodGetTree(
    );
    /// <summary>
    /// The checksum for OpenSession. Its expected value is checked in the same pass as all the
    /// others.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_open_session")]
    public static extern ushort ChecksumMethodOpenSession(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_poll_source")]
    public static extern ushort ChecksumMethodPollSource(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_rebuild_folder_source")]
    public static extern ushort ChecksumMethodRebuildFolderSource(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_rebuild_ntfs_source")]
    public static extern ushort ChecksumMethodRebuildNtfsSource(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_release_session")]
    public static extern ushort ChecksumMethodReleaseSession(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_remove_source")]
    public static extern ushort ChecksumMethodRemoveSource(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_save_sources")]
    public static extern ushort ChecksumMethodSaveSources(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_search")]
    public static extern ushort ChecksumMethodSearch(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_set_tree_scope")]
    public static extern ushort ChecksumMethodSetTreeScope(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_shutdown")]
    public static extern ushort ChecksumMethodShutdown(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_update_folder_source_options")]
    public static extern ushort ChecksumMethodUpdateFolderSourceOptions(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_update_priority_rules")]
    public static extern ushort ChecksumMethodUpdatePriorityRules(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_wait_for_source_ids")]
    public static extern ushort ChecksumMethodWaitForSourceIds(
    );
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_method_zenmevelengine_wait_for_sources")]
    public static extern ushort ChecksumMethodWaitForSources(
    );
    /// <summary>
    /// The checksum for the constructor. CheckApiChecksums tests it last.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="uniffi_zenmevel_engine_checksum_constructor_zenmevelengine_new")]
    public static extern ushort ChecksumConstructorNew(
    );
    /// <summary>
    /// Returns the contract number of the loaded library. CheckContractVersion reads it before any
    /// checksum.
    /// </summary>
    [DllImport("zenmevel_engine", CallingConvention = CallingConvention.Cdecl, EntryPoint="ffi_zenmevel_engine_uniffi_contract_version")]
    public static extern uint ContractVersion(
    );

    /// <summary>
    /// Runs once per process, before the first access to any member of the class. If either check
    /// throws, or the library cannot be loaded, the runtime wraps the error in
    /// TypeInitializationException, and every later use of the class throws again. For example, a
    /// missing library raises DllNotFoundException inside ContractVersion, and the class stays
    /// unusable for the rest of the run. The version check comes first so that a library with the
    /// wrong contract is rejected before its checksum symbols are even looked up.
    /// </summary>
    static ZenmevelEngineNative() {
        CheckContractVersion();
        CheckApiChecksums();
    }

    /// <summary>
    /// Compares the library's reported contract number with the single value this file accepts. Any
    /// other number, higher or lower, throws.
    /// </summary>
    static void CheckContractVersion() {
        var scaffoldingContractVersion = ContractVersion();
        // An exact equality test, so a library reporting 25 or 27 is rejected just like one
        // reporting any other number.
        if (26 != scaffoldingContractVersion) {
            // The message comes from StringResources by key and is formatted with the number the
            // library actually reported, so the exception shows the value that came back.
            throw new UniffiLiftException(String.Format(StringResources.GetString(20976), scaffoldingContractVersion));
        }
    }

    /// <summary>
    /// Calls each checksum entry point in the order written and throws on the first mismatch, so
    /// later checks never run once one fails. For example, if the value for AddFolderSource
    /// differs, the exception names that value and the remaining entry points are not checked. A
    /// symbol missing from the library fails here with EntryPointNotFoundException before any
    /// comparison.
    /// </summary>
    static void CheckApiChecksums() {
        {
            // The first check covers the free function GetVersion, which is the one entry point
            // that takes no engine handle.
            var checksum = ChecksumFuncGetVersion();
            // The expected value is a constant written in this file. A library whose GetVersion
            // symbol reports anything else is rejected.
            if (checksum != 16942) {
                // Each mismatch throws UniffiLowerException. The message is picked by a resource
                // key that differs per check, and is formatted with the value the library
                // reported.
                throw new UniffiLowerException(String.Format(StringResources.GetString(20750), checksum));
            }
        }
        {
            var checksum = ChecksumMethodAddFolderSource();
            if (checksum != 31450) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(21236), checksum));
            }
        }
        {
            var checksum = ChecksumMethodAddFolderSourceWithOptions();
            if (checksum != 1134) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(21436), checksum));
            }
        }
        {
            var checksum = ChecksumMethodAddNtfsSource();
            if (checksum != 43237) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(27777), checksum));
            }
        }
        {
            var checksum = ChecksumMethodAddNtfsSourceWithOptions();
            if (checksum != 39257) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(27718), checksum));
            }
        }
        {
            var checksum = ChecksumMethodAddPersistedSource();
            if (checksum != 47588) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(28393), checksum));
            }
        }
        {
            var checksum = ChecksumMethodCancelRequest();
            if (checksum != 64718) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(28603), checksum));
            }
        }
        {
            var checksum = ChecksumMethodDumpSourcesRaw();
            if (checksum != 7778) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(28435), checksum));
            }
        }
        {
            var checksum = ChecksumMethodGetFacetSummary();
            if (checksum != 58967) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(26858), checksum));
            }
        }
        {
            var checksum = ChecksumMethodGetIndexerDiagnostics();
            if (checksum != 32292) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(26695), checksum));
            }
        }
        {
            var checksum = ChecksumMethodGetSearchResults();
            if (checksum != 36313) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(27302), checksum));
            }
        }
        {
            var checksum = ChecksumMethodGetSourceDebugInfos();
            if (checksum != 18928) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(27209), checksum));
            }
        }
        {
            var checksum = ChecksumMethodGetSourceInfos();
            if (checksum != 56267) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(27417), checksum));
            }
        }
        {
            var checksum = ChecksumMethodGetTree();
            if (checksum != 58954) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(29943), checksum));
            }
        }
        {
            // This check guards the session entry point that the session-based calls depend on.
            var checksum = ChecksumMethodOpenSession();
            if (checksum != 9091) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(29781), checksum));
            }
        }
        {
            var checksum = ChecksumMethodPollSource();
            if (checksum != 25014) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(29992), checksum));
            }
        }
        {
            var checksum = ChecksumMethodRebuildFolderSource();
            if (checksum != 17197) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(30339), checksum));
            }
        }
        {
            var checksum = ChecksumMethodRebuildNtfsSource();
            if (checksum != 53801) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(30300), checksum));
            }
        }
        {
            var checksum = ChecksumMethodReleaseSession();
            if (checksum != 61818) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(1438), checksum));
            }
        }
        {
            var checksum = ChecksumMethodRemoveSource();
            if (checksum != 45899) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(4299), checksum));
            }
        }
        {
            var checksum = ChecksumMethodSaveSources();
            if (checksum != 56533) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(4487), checksum));
            }
        }
        {
            var checksum = ChecksumMethodSearch();
            if (checksum != 26376) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(4441), checksum));
            }
        }
        {
            var checksum = ChecksumMethodSetTreeScope();
            if (checksum != 57928) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(4665), checksum));
            }
        }
        {
            // Shutdown has its own checksum, separate from FreeEngine. FreeEngine and CloneEngine
            // have no checksum entry point here.
            var checksum = ChecksumMethodShutdown();
            if (checksum != 37022) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(5009), checksum));
            }
        }
        {
            var checksum = ChecksumMethodUpdateFolderSourceOptions();
            if (checksum != 6876) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(4983), checksum));
            }
        }
        {
            var checksum = ChecksumMethodUpdatePriorityRules();
            if (checksum != 27078) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(7226), checksum));
            }
        }
        {
            var checksum = ChecksumMethodWaitForSourceIds();
            if (checksum != 50631) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(7563), checksum));
            }
        }
        {
            var checksum = ChecksumMethodWaitForSources();
            if (checksum != 19090) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(7526), checksum));
            }
        }
        {
            // The constructor's checksum is checked last. A mismatch here still makes the whole
            // class unusable, even though every method checksum has already passed.
            var checksum = ChecksumConstructorNew();
            if (checksum != 14429) {
                throw new UniffiLowerException(String.Format(StringResources.GetString(8686), checksum));
            }
        }
    }

    /// <summary>
    /// A delegate type that native code can call through a function pointer. It receives the ulong
    /// callback data and a signed poll result. Any instance handed to native code must stay
    /// referenced on the managed side for as long as native code may call it, or the garbage
    /// collector can reclaim it and the call lands on freed memory.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureContinuationI8(
    ulong @callbackData,
    sbyte @pollResult
    );
    /// <summary>
    /// Receives only a ulong handle. The keep-alive rule for delegates given to native code applies
    /// here too.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureFreeCallback(
    ulong @handle
    );
    /// <summary>
    /// Has the same signature as FutureFreeCallback. The two are distinct types, so one cannot be
    /// passed where the other is expected.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCancelCallback(
    ulong @handle
    );
    /// <summary>
    /// Uses sequential layout, so the fields are laid out in the order written. That order has to
    /// match the native struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFuture {
        /// <summary>
        /// A ulong rather than an IntPtr, so it is 64 bits wide even in a 32-bit process.
        /// </summary>
        public ulong @Handle;
        /// <summary>
        /// An unmanaged function pointer stored as an IntPtr. Its width follows the process
        /// bitness, unlike Handle.
        /// </summary>
        public IntPtr @Free;
    }

    /// <summary>
    /// Each ForeignFutureResult struct puts the return value first and the call status second.
    /// Swapping them, or changing the value's type, would make native code read the wrong bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFutureResultU8 {
        /// <summary>
        /// A single byte. The runtime pads after it before CallStatus according to that field's
        /// alignment, and the native struct has to agree.
        /// </summary>
        public byte @returnValue;
        public RustCallStatus @CallStatus;
    }

    /// <summary>
    /// Native code calls this with the caller's ulong data and a U8 result passed by value. The
    /// keep-alive rule for delegates applies.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCompleteU8Callback(
    ulong @callbackData,
    ForeignFutureResultU8 @result
    );
    /// <summary>
    /// The same layout as the U8 result, with an sbyte value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFutureResultI8 {
        public sbyte @returnValue;
        public RustCallStatus @CallStatus;
    }

    /// <summary>
    /// Delivers an I8 result together with the caller's ulong data.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCompleteI8Callback(
    ulong @callbackData,
    ForeignFutureResultI8 @result
    );
    /// <summary>
    /// A ushort value followed by the status.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFutureResultU16 {
        public ushort @returnValue;
        public RustCallStatus @CallStatus;
    }

    /// <summary>
    /// The completion callback for U16 results.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCompleteU16Callback(
    ulong @callbackData,
    ForeignFutureResultU16 @result
    );
    /// <summary>
    /// A short value followed by the status.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFutureResultI16 {
        public short @returnValue;
        public RustCallStatus @CallStatus;
    }

    /// <summary>
    /// The completion callback for I16 results.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCompleteI16Callback(
    ulong @callbackData,
    ForeignFutureResultI16 @result
    );
    /// <summary>
    /// A uint value followed by the status.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFutureResultU32 {
        public uint @returnValue;
        public RustCallStatus @CallStatus;
    }

    /// <summary>
    /// The completion callback for U32 results.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCompleteU32Callback(
    ulong @callbackData,
    ForeignFutureResultU32 @result
    );
    /// <summary>
    /// An int value followed by the status.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFutureResultI32 {
        public int @returnValue;
        public RustCallStatus @CallStatus;
    }

    /// <summary>
    /// The completion callback for I32 results.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCompleteI32Callback(
    ulong @callbackData,
    ForeignFutureResultI32 @result
    );
    /// <summary>
    /// A ulong value followed by the status.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFutureResultU64 {
        public ulong @returnValue;
        public RustCallStatus @CallStatus;
    }

    /// <summary>
    /// The completion callback for U64 results.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCompleteU64Callback(
    ulong @callbackData,
    ForeignFutureResultU64 @result
    );
    /// <summary>
    /// A long value followed by the status.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFutureResultI64 {
        public long @returnValue;
        public RustCallStatus @CallStatus;
    }

    /// <summary>
    /// The completion callback for I64 results.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCompleteI64Callback(
    ulong @callbackData,
    ForeignFutureResultI64 @result
    );
    /// <summary>
    /// A float value followed by the status.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFutureResultF32 {
        public float @returnValue;
        public RustCallStatus @CallStatus;
    }

    /// <summary>
    /// The completion callback for F32 results.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCompleteF32Callback(
    ulong @callbackData,
    ForeignFutureResultF32 @result
    );
    /// <summary>
    /// A double value followed by the status.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFutureResultF64 {
        public double @returnValue;
        public RustCallStatus @CallStatus;
    }

    /// <summary>
    /// The completion callback for F64 results.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCompleteF64Callback(
    ulong @callbackData,
    ForeignFutureResultF64 @result
    );
    /// <summary>
    /// An IntPtr value, whose size depends on process bitness, followed by the status.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFutureResultPointer {
        public IntPtr @returnValue;
        public RustCallStatus @CallStatus;
    }

    /// <summary>
    /// The completion callback for pointer results.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCompletePointerCallback(
    ulong @callbackData,
    ForeignFutureResultPointer @result
    );
    /// <summary>
    /// A whole RustBuffer embedded by value, followed by the status. A receiver that gets a
    /// RustBuffer this way has to free it like any other returned buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFutureResultRustBuffer {
        public RustBuffer @returnValue;
        public RustCallStatus @CallStatus;
    }

    /// <summary>
    /// The completion callback for RustBuffer results. Its data parameter is a ulong, like the
    /// other completion callbacks.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCompleteRustBufferCallback(
    ulong @callbackData,
    ForeignFutureResultRustBuffer @result
    );
    /// <summary>
    /// Has no return value field, so CallStatus sits at offset zero.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ForeignFutureResultVoid
    {
        /// <summary>
        /// The only field, so the status alone tells whether a void future succeeded.
        /// </summary>
        public RustCallStatus @CallStatus;
    }

    /// <summary>
    /// The completion callback for void results. Like the other delegates here, it must stay
    /// referenced while native code may call it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FutureCompleteVoidCallback(
    ulong @callbackData,
    ForeignFutureResultVoid @result
    );
}
}
