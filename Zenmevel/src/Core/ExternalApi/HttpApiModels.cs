/*
 * Defines the JSON shapes of the search API with Newtonsoft attributes: a generic envelope, the
 * request body and one page of results. JsonProperty maps each property to a snake_case key.
 * Success clears error and message, and Fail clears data. Both stamp the current UTC time in Unix
 * milliseconds unless a timestamp is passed in.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Zenmevel.Core.ExternalApi;

/// <summary>
/// 外部接口的统一响应格式，
/// 与 <c>{ ok, data, error, message, ts }</c> 对齐（ts 为 Unix 毫秒时间戳）。
/// </summary>
public class HttpApiResponse<T>
{
    [JsonProperty("ok")]
    public bool Ok { get; set; }

    /// <summary>调用成功时的数据。</summary>
    [JsonProperty("data")]
    public T? Data { get; set; }

    /// <summary>调用失败时的错误码字符串（如 REQUEST_VALIDATION_FAILED）。</summary>
    [JsonProperty("error")]
    [JsonConverter(typeof(StringEnumConverter))]
    public HttpApiErrorCode? Error { get; set; }

    /// <summary>可选的失败原因</summary>
    [JsonProperty("message")]
    public string? Message { get; set; }

    [JsonProperty("ts")]
    public long Timestamp { get; set; }

    /// <summary>包装一个成功响应。</summary>
    public static HttpApiResponse<T> Success(T data, long? timestamp = null)
    {
        return new HttpApiResponse<T>
        {
            Ok        = true,
            Data      = data,
            Error     = null,
            Message   = null,
            Timestamp = timestamp ?? GetUtcNowMilliseconds()
        };
    }

    /// <summary>包装一个失败响应。</summary>
    public static HttpApiResponse<T> Fail(HttpApiErrorCode error, string message, long? timestamp = null)
    {
        return new HttpApiResponse<T>
        {
            Ok        = false,
            Data      = default,
            Error     = error,
            Message   = message,
            Timestamp = timestamp ?? GetUtcNowMilliseconds()
        };
    }

    /// <summary>
    /// Taken from UtcNow, so ts does not depend on the machine's time zone.
    /// </summary>
    private static long GetUtcNowMilliseconds() =>
        System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
}

/// <summary>
/// <c>POST /api/v1/search</c> 的请求主体。
/// </summary>
public class HttpSearchRequest
{
    public const int DefaultLimit = 10;

    /// <summary>
    /// Only the bounds live here; nothing in these models applies them to Limit.
    /// </summary>
    public const int MaxLimit = 100;

    [JsonProperty("query")]
    public string? Query { get; set; }

    /// <summary>未指定时用 <see cref="DefaultLimit"/></summary>
    [JsonProperty("limit")]
    public int? Limit { get; set; }

    /// <summary>从 0 开始的分页偏移量，默认 0</summary>
    [JsonProperty("offset")]
    public int? Offset { get; set; }

    /// <summary>限定搜索目录；需为绝对路径。</summary>
    [JsonProperty("search_in")]
    public List<string>? SearchIn { get; set; }

    /// <summary>
    /// Kept as raw strings. The documentation allows file and folder, but no check is made in this
    /// class.
    /// </summary>
    [JsonProperty("types")]
    public List<string>? Types { get; set; }

    [JsonProperty("extensions")]
    public List<string>? Extensions { get; set; }
}

/// <summary>
/// 搜索接口的响应数据
/// </summary>
public class HttpSearchResponseData
{
    [JsonProperty("query")]
    public string? Query { get; set; }

    [JsonProperty("total")]
    public int Total { get; set; }

    [JsonProperty("offset")]
    public int Offset { get; set; }

    [JsonProperty("limit")]
    public int Limit { get; set; }

    /// <summary>本页返回的结果数</summary>
    [JsonProperty("count")]
    public int Count { get; set; }

    /// <summary>
    /// Starts as an empty list, so a page with no hits serialises as [] rather than null.
    /// </summary>
    [JsonProperty("results")]
    public List<HttpSearchResultItem> Results { get; set; } = new();
}
