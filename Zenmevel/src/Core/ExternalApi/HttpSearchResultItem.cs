using System;
using Newtonsoft.Json;

namespace Zenmevel.Core.ExternalApi;

/// <summary>搜索接口返回的一条结果。</summary>
public class HttpSearchResultItem
{
    [JsonProperty("path")]
    public string? Path { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    /// <summary>file 或 folder</summary>
    [JsonProperty("type")]
    public string? Type { get; set; }

    /// <summary>文件夹或未知大小时为 null</summary>
    [JsonProperty("size_bytes")]
    public long? SizeBytes { get; set; }

    [JsonProperty("modified_at")]
    public DateTimeOffset? ModifiedAt { get; set; }

    [JsonProperty("score")]
    public long Score { get; set; }
}
