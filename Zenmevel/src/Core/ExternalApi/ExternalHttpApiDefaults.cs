namespace Zenmevel.Core.ExternalApi;

public static class ExternalHttpApiDefaults
{
    /// <summary>环路地址</summary>
    public const string LoopbackHost = "127.0.0.1";

    /// <summary>
    /// HTTP 接口路径。当前仅支持搜索
    /// <c>POST /api/v1/search</c>。
    /// </summary>
    public const string SearchPath = "/api/v1/search";

    public const int DefaultPort = 38431;

    public const int MinPort = 1024;

    public const int MaxPort = 65535;

    /// <summary>拼出搜索接口的环路 URL。</summary>
    public static string GetSearchEndpoint(int port) =>
        $"http://{LoopbackHost}:{port}{SearchPath}";
}
