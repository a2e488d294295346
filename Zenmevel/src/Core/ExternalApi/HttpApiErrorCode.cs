/*
 * Error categories the HTTP API can report, covering validation, missing resources, method, media
 * type, availability, timeout, size, rate, permission and internal failures.
 */
namespace Zenmevel.Core.ExternalApi
{
    public enum HttpApiErrorCode
    {
        REQUEST_VALIDATION_FAILED,
        RESOURCE_NOT_FOUND,
        METHOD_NOT_ALLOWED,
        UNSUPPORTED_MEDIA_TYPE,
        SEARCH_UNAVAILABLE,
        REQUEST_TIMEOUT,
        REQUEST_TOO_LARGE,
        TOO_MANY_REQUESTS,
        FORBIDDEN,
        INTERNAL_ERROR
    }
}
