/*
 * Mirrors the native buffer and moves values across it. RustBuffer allocation and freeing go
 * through the engine under the default error handler. FfiConverter lowers a value by allocating
 * SizeOf bytes, writing into them and recording the bytes written. It lifts a value by reading the
 * buffer, requiring every byte to be consumed, and freeing the buffer. FfiConverterRustBuffer maps
 * Lift and Lower onto these two paths.
 */
namespace uniffi.zenmevel_engine;

using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout keeps Capacity, Length and DataPointer in this order for the native side.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct RustBuffer
{
    public ulong Capacity;
    public ulong Length;
    public nint DataPointer;

    public static RustBuffer AllocWithSize(int size)
    {
        return RustCallHelper.CallRustDefault<RustBuffer>((ref RustCallStatus status) =>
        {
            var buffer = ZenmevelEngineNative.RustBufferAlloc(Convert.ToUInt64(size), ref status);
            // This is thrown inside the callback, so it leaves CallRust before the status is
            // checked.
            if (buffer.DataPointer == IntPtr.Zero)
            {
                throw new NullBufferException(string.Format(StringResources.GetString(22445), size));
            }
            return buffer;
        });
    }

    public static void Free(RustBuffer buf)
    {
        RustCallHelper.CallRustVoidDefault((ref RustCallStatus status) =>
            ZenmevelEngineNative.RustBufferFree(buf, ref status));
    }

    public static unsafe FfiBuffer FromPointer(IntPtr data, long size)
    {
        return new FfiBuffer(new UnmanagedMemoryStream((byte*)data.ToPointer(), size));
    }

    public unsafe FfiBuffer AsStream()
    {
        // Reading is limited to Length bytes, while AsWriteStream spans the whole Capacity and
        // only allows writing.
        return new FfiBuffer(new UnmanagedMemoryStream((byte*)((IntPtr)DataPointer).ToPointer(), Convert.ToInt64(Length)));
    }

    public unsafe FfiBuffer AsWriteStream()
    {
        return new FfiBuffer(new UnmanagedMemoryStream((byte*)((IntPtr)DataPointer).ToPointer(), Convert.ToInt64(Capacity), Convert.ToInt64(Capacity), FileAccess.Write));
    }
}

abstract class FfiConverter<CsType, FfiType>
{
    public abstract CsType Lift(FfiType value);

    public abstract FfiType Lower(CsType value);

    public abstract CsType Read(FfiBuffer stream);

    public abstract int SizeOf(CsType value);

    public abstract void Write(CsType value, FfiBuffer stream);

    public RustBuffer LowerToBuffer(CsType value)
    {
        // SizeOf must cover every byte Write produces, because the write stream cannot grow beyond
        // Capacity.
        var rbuf = RustBuffer.AllocWithSize(SizeOf(value));

        try
        {
            var stream = rbuf.AsWriteStream();
            Write(value, stream);
            // Length is the number of bytes actually written: a value sized 16 that writes 12
            // bytes gives Length 12.
            rbuf.Length = Convert.ToUInt64(stream.Position);
            return rbuf;
        }
        catch (Exception)
        {
            // On failure the buffer is freed before the rethrow, so the caller never receives it.
            RustBuffer.Free(rbuf);
            throw;
        }
    }

    protected CsType LiftFromBuffer(RustBuffer rbuf)
    {
        var stream = rbuf.AsStream();
        try
        {
            var item = Read(stream);
            // Leftover bytes are an error; either way the finally block frees the buffer, so
            // lifting always consumes it.
            if (stream.HasRemaining())
            {
                throw new InternalUniffiException(StringResources.GetString(22516));
            }
            return item;
        }
        finally
        {
            RustBuffer.Free(rbuf);
        }
    }
}

abstract class FfiConverterRustBuffer<CsType> : FfiConverter<CsType, RustBuffer>
{
    public override CsType Lift(RustBuffer rbuf)
    {
        return LiftFromBuffer(rbuf);
    }

    public override RustBuffer Lower(CsType value)
    {
        return LowerToBuffer(value);
    }
}
