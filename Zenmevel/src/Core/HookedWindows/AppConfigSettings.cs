using System;
using System.Collections.Generic;
using Zenmevel.Core.HookedWindows.Implementations;
using Zenmevel.Core.Settings;
using Newtonsoft.Json.Linq;

namespace Zenmevel.Core.HookedWindows;

internal class AppConfigSettings : Zenmevel.Core.Settings.ISaveSetting
{
    private const string TypeConfigsKeyName = "TypeConfigs";
    private const string PathConfigsKeyName = "PathConfigs";
    private SettingsDictionary<string, AppConfig> pathConfigs;
    private SettingsDictionary<string, AppConfig> typeConfigs;
    private readonly string settingSectionName = StringResources.GetString(50794);

    public AppConfigSettings()
    {
        PathConfigs = new SettingsDictionary<string, AppConfig>(() => new Dictionary<string, AppConfig>(), true, null);
        TypeConfigs = new SettingsDictionary<string, AppConfig>(() =>
            new Dictionary<string, AppConfig>
            {
                [SearchBoxHookFactory.DefaultClassName] = new AppConfig
                {
                    EnableInstantTypeSearch = false
                }
            }, true, null);
    }

    public SettingsDictionary<string, AppConfig> PathConfigs
    {
        get => pathConfigs;
        set => pathConfigs = value;
    }

    public SettingsDictionary<string, AppConfig> TypeConfigs
    {
        get => typeConfigs;
        set => typeConfigs = value;
    }

    public event EventHandler Changed;

    public string SettingSectionName
    {
        get => settingSectionName;
    }

    public AppConfig GetConfig(string processName, string processPath)
    {
        if (processPath != null &&
            PathConfigs.Data.TryGetValue(processPath.ToLowerInvariant(), out var value))
            return value.Copy();
        if (TypeConfigs.Data.TryGetValue(processName, out var typeConfig))
            return typeConfig.Copy();
        return new AppConfig();
    }

    public void LoadSetting(JToken settings)
    {
        if (settings is JObject jObject)
        {
            if (jObject[StringResources.GetString(50791)] is JObject typeJson) TypeConfigs.PopulateFromJson(typeJson);
            if (jObject[StringResources.GetString(50764)] is JObject pathJson) PathConfigs.PopulateFromJson(pathJson);
        }
    }

    public JToken SaveSetting()
    {
        return (JToken)new JObject
        {
            [StringResources.GetString(50791)] =
                TypeConfigs.ToJson(),
            [StringResources.GetString(50764)] =
                PathConfigs.ToJson()
        };
    }
}
