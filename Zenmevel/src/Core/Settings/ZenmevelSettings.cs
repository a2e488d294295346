using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Zenmevel.Core.ViewModels;
using Zenmevel.Views.Utils;

namespace Zenmevel.Core.Settings
{
    public enum PressShowZenmevelHotkeyAgainBehavior
    {
        Close,
        SwitchToFileSearch
    }

    /// <summary>
    /// The general settings section. Hotkeys are (modifiers &lt;&lt; 8) | virtual key, 0 for none;
    /// PropertyChanged.Fody raises PropertyChanged for each property.
    /// </summary>
    public class ZenmevelSettings : SettingSection<ZenmevelSettings>
    {
        public ZenmevelSettings() : base("General")
        {
        }

        public AdvancedSettings Advanced { get; set; } = new AdvancedSettings();

        public string OpenFolderPath { get; set; }

        public string OpenFolderParam { get; set; }

        public uint ShowZenmevelHotkey { get; set; } = 0x120; // Alt+Space

        public uint ShowFileSearchWindowHotkey { get; set; }

        public uint ShowPopupMenuHotkey { get; set; }

        public uint QuickSwitchHotkey { get; set; }

        public uint OpenActionsHotkey { get; set; }

        public uint NextItemHotkey { get; set; }

        public uint PreviousItemHotkey { get; set; }

        public PressShowZenmevelHotkeyAgainBehavior PressShowZenmevelHotkeyAgainBehavior { get; set; }

        public bool DisableHotkeyForFullScreenApps { get; set; } = true;

        public bool HideWhenLosingFocus { get; set; } = true;

        [JsonConverter(typeof(ThemeColorPresetJsonConverter))]
        public ThemeColorPreset ThemeColorPreset { get; set; }

        public bool EnableAnalytics { get; set; } = true;

        public bool HttpApiEnabled { get; set; }

        public int HttpApiPort { get; set; } = 28080;

        public bool Zenmevel5SettingsImported { get; set; }

        public string Zenmevel5LicenseName { get; set; }

        public string Zenmevel5LicenseEmail { get; set; }

        public string Zenmevel5LicenseKey { get; set; }

        public bool GetyHandoffEnabled { get; set; } = true;

        public int GetyHandoffDismissCount { get; set; }

        public DateTime? GetyFirstSeenDate { get; set; }

        public DateTime? GetyHandoffSilencedUntil { get; set; }

        public List<DateTime> GetyHandoffRecentShownTimes { get; set; } = new List<DateTime>();

        public string GetyHandoffVariant { get; set; }

        public bool GetyInlineResultsEnabled { get; set; } = true;

        public bool GetyInlineNoticeShown { get; set; }

        /// <summary>Copies the search bar's own hotkeys into a new bar's settings.</summary>
        public void InjectTo(SearchBarViewModelSettings settings)
        {
            settings.OpenActionsHotkey = OpenActionsHotkey;
            settings.NextItemHotkey = NextItemHotkey;
            settings.PreviousItemHotkey = PreviousItemHotkey;
        }
    }
}
