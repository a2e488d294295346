using System;
using Newtonsoft.Json.Linq;

namespace Zenmevel.Core.Settings
{
    /// <summary>
    /// One section of the settings file, loaded and saved by <see cref="SettingsFileManager"/>.
    /// </summary>
    public interface ISaveSetting
    {
        string SettingSectionName { get; }

        event EventHandler Changed;

        void LoadSetting(JToken token);

        JToken SaveSetting();
    }

    /// <summary>
    /// A value that is saved as its difference from its defaults.
    /// </summary>
    public interface IDiffable
    {
        void LoadDiff(JObject diff);

        JToken SaveDiff();
    }
}
