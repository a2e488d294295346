using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using NLog;
using Zenmevel.Core.Search;
using Zenmevel.Core.Services;

namespace Zenmevel.Core.Extension;

/// <summary>
/// Runs the search extensions of the extensions folder. Each extension is a folder with a
/// package.json ({"name", "main", "showPreview"}); for every request node runs its main script,
/// which reads one JSON request from stdin and writes its answer to stdout:
/// {"action":"search","query":q} answers [{"id","title","subtitle"}], {"action":"run","id":id} runs that item.
/// </summary>
internal class ExtensionHost
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    private readonly string folder;
    private readonly string nodePath;
    private List<ISearchExtension> extensions;

    public ExtensionHost() : this(Path.Combine(PathService.DataFolder, "Extensions"), "node")
    {
    }

    internal ExtensionHost(string folder, string nodePath)
    {
        this.folder = folder;
        this.nodePath = nodePath;
    }

    /// <summary>The extensions found in the folder, read once.</summary>
    public IReadOnlyList<ISearchExtension> Extensions => extensions ??= Load();

    private List<ISearchExtension> Load()
    {
        var found = new List<ISearchExtension>();
        if (!Directory.Exists(folder))
            return found;
        foreach (var dir in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
        {
            var manifest = Path.Combine(dir, "package.json");
            if (!File.Exists(manifest))
                continue;
            try
            {
                var json = JObject.Parse(File.ReadAllText(manifest));
                found.Add(new NodeExtension(this, (string)json["name"] ?? Path.GetFileName(dir),
                    Path.Combine(dir, (string)json["main"] ?? "index.js"), (bool?)json["showPreview"] ?? false));
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Extension {0} not loaded", dir);
            }
        }

        return found;
    }

    internal async Task<List<ISearchItem>> SearchAsync(NodeExtension extension, string query, CancellationToken cancellationToken)
    {
        var answer = await RunAsync(extension, new JObject { ["action"] = "search", ["query"] = query }, cancellationToken);
        return (answer as JArray ?? new JArray()).OfType<JObject>()
            .Select(row => (ISearchItem)new NodeExtensionSearchItem(extension, (string)row["id"], (string)row["title"], (string)row["subtitle"]))
            .ToList();
    }

    /// <summary>Runs a chosen item in its extension.</summary>
    public Task ExecuteAsync(NodeExtensionSearchItem item)
    {
        return RunAsync(item.Extension, new JObject { ["action"] = "run", ["id"] = item.Id }, CancellationToken.None);
    }

    private async Task<JToken> RunAsync(NodeExtension extension, JObject request, CancellationToken cancellationToken)
    {
        var startInfo = new ProcessStartInfo(nodePath, "\"" + extension.MainScript + "\"")
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            WorkingDirectory = Path.GetDirectoryName(extension.MainScript)
        };
        using (var process = Process.Start(startInfo))
        using (cancellationToken.Register(() => { try { process.Kill(); } catch (InvalidOperationException) { } }))
        {
            await process.StandardInput.WriteAsync(request.ToString(Newtonsoft.Json.Formatting.None));
            process.StandardInput.Close();
            var output = await process.StandardOutput.ReadToEndAsync();
            cancellationToken.ThrowIfCancellationRequested();
            return string.IsNullOrWhiteSpace(output) ? null : JToken.Parse(output);
        }
    }
}

/// <summary>An extension of the extensions folder, run by node.</summary>
internal class NodeExtension : ISearchExtension
{
    private readonly ExtensionHost host;

    public NodeExtension(ExtensionHost host, string name, string mainScript, bool showPreview)
    {
        this.host = host;
        Name = name;
        MainScript = mainScript;
        ShowPreview = showPreview;
    }

    public string Name { get; }

    public string MainScript { get; }

    public bool ShowPreview { get; }

    public ISearchProvider CreateSearchProvider() => new NodeExtensionSearchProvider(host, this);
}

internal class NodeExtensionSearchProvider : ISearchProvider
{
    private readonly ExtensionHost host;
    private readonly NodeExtension extension;

    public NodeExtensionSearchProvider(ExtensionHost host, NodeExtension extension)
    {
        this.host = host;
        this.extension = extension;
    }

    public Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken cancellationToken, ISearchSession session)
    {
        return host.SearchAsync(extension, query.Query, cancellationToken);
    }
}

/// <summary>A row an extension answered; running it asks the extension again.</summary>
internal class NodeExtensionSearchItem : SearchItemBase
{
    public NodeExtensionSearchItem(NodeExtension extension, string id, string title, string subtitle)
    {
        Extension = extension;
        Id = id;
        Title = title;
        Subtitle = subtitle;
    }

    public NodeExtension Extension { get; }

    public string Id { get; }

    public string Title { get; }

    public string Subtitle { get; }
}
