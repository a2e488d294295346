/*
 * Runs calls into the native engine and turns their status into results or exceptions. CallRust
 * passes a fresh status by reference to the callback, which fills it in. Code 0 returns the
 * result. Code 1 throws whatever the error handler lifts from error_buf. Code 2 is a panic, whose
 * message comes from the buffer when it has any bytes. Any other code throws an internal
 * exception. The void and default variants wrap these calls with a dummy int result, or with the
 * shared DefaultErrorHandler.
 */
namespace uniffi.zenmevel_engine;

using System;

/// <summary>
/// Starts as default, so Code is 0 until the native side sets it.
/// </summary>
internal struct RustCallStatus {
    public sbyte Code;
    public RustBuffer error_buf;

    public bool IsSuccess() {
        return Code == 0;
    }

    public bool IsError() {
        return Code == 1;
    }

    public bool IsPanic() {
        return Code == 2;
    }
}

internal class UniffiException : Exception {
    public UniffiException() {
    }

    public UniffiException(string message) : base(message) {
    }
}

internal class CallErrorException : UniffiException {
    public CallErrorException(string message) : base(message) {
    }
}

internal class UnexpectedErrorException : UniffiException {
    public UnexpectedErrorException(string message) : base(message) {
    }
}

internal class NullBufferException : UniffiException {
    public NullBufferException(string message) : base(message) {
    }
}

internal class InternalUniffiException : UniffiException {
    public InternalUniffiException(string message) : base(message) {
    }
}

internal class InternalUniffiSubException : InternalUniffiException {
    public InternalUniffiSubException(string message) : base(message) {
    }
}

internal class UniffiLiftException : UniffiException {
    public UniffiLiftException(string message) : base(message) {
    }
}

internal class UniffiLowerException : UniffiException {
    public UniffiLowerException(string message) : base(message) {
    }
}

/// <summary>
/// Frees the error buffer without reading it and returns a generic CallErrorException, for calls
/// that have no typed error.
/// </summary>
internal class DefaultErrorHandler : ErrorHandler<UniffiException> {
    public UniffiException Lift(RustBuffer buffer) {
        RustBuffer.Free(buffer);
        return new CallErrorException(StringResources.GetString(22279));
    }

    public static DefaultErrorHandler Instance = new DefaultErrorHandler();
}

internal class RustCallHelper {
    public delegate void VoidCallback(ref RustCallStatus status);

    public delegate T ResultCallback<out T>(ref RustCallStatus status);

    /// <summary>
    /// Example: Code 1 throws errorHandler.Lift(error_buf); Code 2 with Length 5 throws the lifted
    /// text; Code 2 with Length 0 throws the fixed resource message; Code 3 throws an
    /// InternalUniffiException built from the code.
    /// </summary>
    public static T CallRust<T, E>(ErrorHandler<E> errorHandler, ResultCallback<T> callback) where E : UniffiException {
        var status = default(RustCallStatus);
        var result = callback(ref status);
        if (status.IsSuccess()) {
            return result;
        }
        if (status.IsError()) {
            throw errorHandler.Lift(status.error_buf);
        }
        if (status.IsPanic()) {
            if (status.error_buf.Length > 0ul) {
                throw new UnexpectedErrorException(StringConverter.Instance.Lift(status.error_buf));
            }
            throw new UnexpectedErrorException(StringResources.GetString(20667));
        }
        throw new InternalUniffiException(string.Format(StringResources.GetString(20586), status.Code));
    }

    public static void CallRustVoid<E>(ErrorHandler<E> errorHandler, VoidCallback callback) where E : UniffiException {
        // The lambda returns 0 only so the void call can reuse CallRust; the result is thrown
        // away.
        CallRust<int, E>(errorHandler, (ref RustCallStatus status) => {
            callback(ref status);
            return 0;
        });
    }

    public static T CallRustDefault<T>(ResultCallback<T> callback) {
        return CallRust<T, UniffiException>(DefaultErrorHandler.Instance, callback);
    }

    public static void CallRustVoidDefault(VoidCallback callback) {
        CallRustDefault<int>((ref RustCallStatus status) => {
            callback(ref status);
            return 0;
        });
    }
}
