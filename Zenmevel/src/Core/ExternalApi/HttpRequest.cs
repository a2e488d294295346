using System;
using System.Collections.Generic;

namespace Zenmevel.Core.ExternalApi;

/// <summary>
/// 由 <see cref="RequestDispatcher"/> 读出的一个请求：方法、路径（不含查询串）、请求头与按 Content-Length 读取的主体。
/// </summary>
internal class HttpRequest
{
    public HttpRequest(string method, string path, IDictionary<string, string> headers, byte[] body)
    {
        Method  = method;
        Path    = path;
        Headers = new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase);
        Body    = body;
    }

    /// <summary>请求方法</summary>
    public string Method { get; }

    public string Path { get; }

    public IReadOnlyDictionary<string, string> Headers { get; }

    public byte[] Body { get; }

    /// <summary>
    /// 是否拒绝：带 Origin 头的请求来自浏览器页面（跨源），接口不支持 CORS。
    /// </summary>
    public bool IsCrossOrigin() => Headers.ContainsKey("Origin");

    /// <summary>Content-Type 是否为 application/json（允许带 charset 等参数）。</summary>
    public bool IsJsonContent()
    {
        if (!Headers.TryGetValue("Content-Type", out string? contentType))
            return false;

        string mediaType = contentType.Split(';')[0].Trim();
        return string.Equals(mediaType, "application/json", StringComparison.OrdinalIgnoreCase);
    }
}

/// <summary>处理结果：HTTP 状态码与 JSON 主体，由 <see cref="ResponseWriter"/> 写回。</summary>
internal sealed record HttpApiResult(int StatusCode, string Body);
