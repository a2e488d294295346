using System.Collections.Generic;
using System.Linq;
using Zenmevel.Core.Search;
using Zenmevel.Core.Settings;

namespace Zenmevel.Core.Extension;

/// <summary>
/// Per-extension choices, keyed by the extension's name: an enabled extension with a keyword opens
/// its own launcher mode ("keyword "); one without a keyword searches in the launcher's default mode.
/// </summary>
internal class ExtensionSettings : SettingSection<ExtensionSettings>
{
    private readonly ExtensionHost host;

    public ExtensionSettings() : base("Extensions")
    {
    }

    public ExtensionSettings(ExtensionHost host) : base("Extensions")
    {
        this.host = host;
    }

    public class ExtensionSetting
    {
        public bool Enable { get; set; } = true;

        public string Keyword { get; set; }
    }

    public Dictionary<string, ExtensionSetting> Extensions { get; set; } = new Dictionary<string, ExtensionSetting>();

    /// <summary>Every extension of the host with its setting (a default one until the user changes it).</summary>
    public IEnumerable<(ISearchExtension, ExtensionSetting)> GetAllExtensions()
    {
        foreach (var extension in host?.Extensions ?? new List<ISearchExtension>())
        {
            if (!Extensions.TryGetValue(extension.Name, out var setting))
                Extensions[extension.Name] = setting = new ExtensionSetting();
            yield return (extension, setting);
        }
    }

    /// <summary>The providers of the enabled extensions that have no keyword mode of their own.</summary>
    public IEnumerable<ISearchProvider> GetCustomSearchProviders()
    {
        return GetAllExtensions()
            .Where(pair => pair.Item2.Enable && string.IsNullOrEmpty(pair.Item2.Keyword))
            .Select(pair => pair.Item1.CreateSearchProvider())
            .ToList();
    }
}
