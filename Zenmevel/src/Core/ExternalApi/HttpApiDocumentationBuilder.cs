/*
 * Builds the Markdown help text for the local search API from one fixed template. It replaces the
 * template's placeholders with the loopback host, the given port and the search path taken from
 * ExternalHttpApiDefaults. Only the address parts vary, so the same port always yields the same
 * text. No state is kept between calls.
 */
namespace Zenmevel.Core.ExternalApi;

/// <summary>生成本地 HTTP 接口的 Markdown 说明文档。</summary>
public static class HttpApiDocumentationBuilder
{
    /// <summary>
    /// Uses CRLF line endings throughout, and the placeholders in double braces are filled by
    /// Build. {{ENDPOINT}} appears three times: in the endpoint block, the cURL example and the
    /// PowerShell example. Each C# escape of four backslashes becomes two in the Markdown, which is
    /// the JSON escape for one backslash, so the sample path parses as D:\Work. The limit default
    /// of 10 and maximum of 100 and the listed error codes are plain text here. They must be kept
    /// in step with HttpSearchRequest and HttpApiErrorCode by hand.
    /// </summary>
    private const string Template =
        "# Zenmevel Local HTTP API\r\n" +
        "\r\n" +
        "Zenmevel exposes an optional local HTTP API for searching files from scripts, automation tools, and local LLM agents.\r\n" +
        "\r\n" +
        "## Base URL\r\n" +
        "\r\n" +
        "```text\r\n" +
        "{{BASE_URL}}\r\n" +
        "```\r\n" +
        "\r\n" +
        "## Search\r\n" +
        "\r\n" +
        "```http\r\n" +
        "POST {{SEARCH_PATH}} HTTP/1.1\r\n" +
        "Host: {{HOST}}:{{PORT}}\r\n" +
        "Content-Type: application/json\r\n" +
        "```\r\n" +
        "\r\n" +
        "Endpoint:\r\n" +
        "\r\n" +
        "```text\r\n" +
        "{{ENDPOINT}}\r\n" +
        "```\r\n" +
        "\r\n" +
        "### Request Body\r\n" +
        "\r\n" +
        "```json\r\n" +
        "{\r\n" +
        "  \"query\": \"invoice\",\r\n" +
        "  \"limit\": 10,\r\n" +
        "  \"offset\": 0,\r\n" +
        "  \"search_in\": [\"D:\\\\Work\"],\r\n" +
        "  \"types\": [\"file\"],\r\n" +
        "  \"extensions\": [\"pdf\", \"docx\"]\r\n" +
        "}\r\n" +
        "```\r\n" +
        "\r\n" +
        "Fields:\r\n" +
        "\r\n" +
        "- `query` (string, required): Search text.\r\n" +
        "- `limit` (number, optional): Number of results to return. Default is `10`, maximum is `100`.\r\n" +
        "- `offset` (number, optional): Zero-based result offset. Default is `0`.\r\n" +
        "- `search_in` (string array, optional): Absolute directories to search within.\r\n" +
        "- `types` (string array, optional): Allowed values are `file` and `folder`.\r\n" +
        "- `extensions` (string array, optional): File extensions such as `pdf` or `.pdf`.\r\n" +
        "\r\n" +
        "### Success Response\r\n" +
        "\r\n" +
        "```json\r\n" +
        "{\r\n" +
        "  \"ok\": true,\r\n" +
        "  \"data\": {\r\n" +
        "    \"query\": \"invoice\",\r\n" +
        "    \"total\": 42,\r\n" +
        "    \"offset\": 0,\r\n" +
        "    \"limit\": 10,\r\n" +
        "    \"count\": 1,\r\n" +
        "    \"results\": [\r\n" +
        "      {\r\n" +
        "        \"path\": \"D:\\\\Work\\\\invoice.pdf\",\r\n" +
        "        \"name\": \"invoice.pdf\",\r\n" +
        "        \"type\": \"file\",\r\n" +
        "        \"size_bytes\": 120034,\r\n" +
        "        \"modified_at\": \"2026-06-18T10:20:00+08:00\",\r\n" +
        "        \"score\": 9821\r\n" +
        "      }\r\n" +
        "    ]\r\n" +
        "  },\r\n" +
        "  \"error\": null,\r\n" +
        "  \"message\": null,\r\n" +
        "  \"ts\": 1780000000000\r\n" +
        "}\r\n" +
        "```\r\n" +
        "\r\n" +
        "### Error Response\r\n" +
        "\r\n" +
        "```json\r\n" +
        "{\r\n" +
        "  \"ok\": false,\r\n" +
        "  \"data\": null,\r\n" +
        "  \"error\": \"REQUEST_VALIDATION_FAILED\",\r\n" +
        "  \"message\": \"query is required.\",\r\n" +
        "  \"ts\": 1780000000000\r\n" +
        "}\r\n" +
        "```\r\n" +
        "\r\n" +
        "Common error codes:\r\n" +
        "\r\n" +
        "- `REQUEST_VALIDATION_FAILED`: The request body or parameters are invalid.\r\n" +
        "- `RESOURCE_NOT_FOUND`: The endpoint does not exist.\r\n" +
        "- `METHOD_NOT_ALLOWED`: The endpoint does not support this HTTP method.\r\n" +
        "- `UNSUPPORTED_MEDIA_TYPE`: The request must use `Content-Type: application/json`.\r\n" +
        "- `REQUEST_TOO_LARGE`: The request body is too large.\r\n" +
        "- `TOO_MANY_REQUESTS`: Too many concurrent API requests.\r\n" +
        "- `SEARCH_UNAVAILABLE`: Zenmevel search is not ready or the API is shutting down.\r\n" +
        "- `INTERNAL_ERROR`: An unexpected error occurred.\r\n" +
        "\r\n" +
        "## Examples\r\n" +
        "\r\n" +
        "cURL:\r\n" +
        "\r\n" +
        "```bash\r\n" +
        "curl -s -X POST \"{{ENDPOINT}}\" \\\r\n" +
        "  -H \"Content-Type: application/json\" \\\r\n" +
        "  -d '{\"query\":\"invoice\",\"limit\":10}'\r\n" +
        "```\r\n" +
        "\r\n" +
        "PowerShell:\r\n" +
        "\r\n" +
        "```powershell\r\n" +
        "$body = @{ query = \"invoice\"; limit = 10 } | ConvertTo-Json\r\n" +
        "Invoke-RestMethod -Method Post -Uri \"{{ENDPOINT}}\" -ContentType \"application/json\" -Body $body\r\n" +
        "```\r\n" +
        "\r\n" +
        "## Security and Limits\r\n" +
        "\r\n" +
        "- The API is disabled by default.\r\n" +
        "- The API only listens on `127.0.0.1`.\r\n" +
        "- Phase 1 is read-only and only supports search.\r\n" +
        "- Phase 1 does not support LAN access, API keys, CORS, chunked requests, or keep-alive connections.\r\n" +
        "- Use `Content-Length` and `Content-Type: application/json`.\r\n";

    /// <summary>按端口填充文档模板中的地址占位符。</summary>
    public static string Build(int port)
    {
        string baseUrl  = $"http://{ExternalHttpApiDefaults.LoopbackHost}:{port}";
        string endpoint = ExternalHttpApiDefaults.GetSearchEndpoint(port);

        // Each Replace returns a new string and substitutes every occurrence of its placeholder.
        // The order is free because no inserted value contains another placeholder. The port is
        // not checked against MinPort or MaxPort here, so any int is written as given.
        return Template
            .Replace("{{BASE_URL}}", baseUrl)
            .Replace("{{ENDPOINT}}", endpoint)
            .Replace("{{HOST}}", ExternalHttpApiDefaults.LoopbackHost)
            .Replace("{{PORT}}", port.ToString())
            .Replace("{{SEARCH_PATH}}", ExternalHttpApiDefaults.SearchPath);
    }
}
