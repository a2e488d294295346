/*
 * Maps each API error code to an HTTP status and defines an exception that carries one of those
 * codes. A handler can throw HttpApiException and turn its ErrorCode into both the response status
 * and the error field.
 */
using System;

namespace Zenmevel.Core.ExternalApi;

public static class HttpApiErrorCodeExtensions
{
    /// <summary>把错误码映射为 HTTP 状态码。</summary>
    public static int ToHttpStatusCode(this HttpApiErrorCode code)
    {
        switch (code)
        {
            case HttpApiErrorCode.REQUEST_VALIDATION_FAILED:
                return 400;

            case HttpApiErrorCode.FORBIDDEN:
                return 403;

            case HttpApiErrorCode.RESOURCE_NOT_FOUND:
                return 404;

            case HttpApiErrorCode.METHOD_NOT_ALLOWED:
                return 405;

            case HttpApiErrorCode.UNSUPPORTED_MEDIA_TYPE:
                return 415;

            case HttpApiErrorCode.REQUEST_TIMEOUT:
                return 408;

            case HttpApiErrorCode.REQUEST_TOO_LARGE:
                return 413;

            case HttpApiErrorCode.TOO_MANY_REQUESTS:
                return 429;

            case HttpApiErrorCode.SEARCH_UNAVAILABLE:
                return 503;

            // INTERNAL_ERROR shares the default branch, so it and any value not listed, such as an
            // integer cast to the enum, give 500.
            case HttpApiErrorCode.INTERNAL_ERROR:
            default:
                return 500;
        }
    }
}

/// <summary>携带错误码的接口异常。</summary>
public class HttpApiException : Exception
{
    public HttpApiException(HttpApiErrorCode errorCode, string message)
        : base(message)
    {
        ErrorCode = errorCode;
    }

    public HttpApiErrorCode ErrorCode { get; }
}
