using Zenmevel.Core.Settings;

namespace Zenmevel.Core.AutoUpdate
{
    /// <summary>
    /// The auto-update section that CoreServicesModule registers; it holds the values the
    /// updater reads once that part is written.
    /// </summary>
    public class AutoUpdateSettings : SettingSection<AutoUpdateSettings>
    {
        public AutoUpdateSettings() : base("AutoUpdate")
        {
        }
    }
}
