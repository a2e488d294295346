using Zenmevel.Core.Settings;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>The "General" section (<see cref="ZenmevelSettings"/>): folder opener, window behaviour, analytics, HTTP API.</summary>
    public class GeneralOptionsViewModel : TopLevelOptionsPageViewModel
    {
        private readonly ZenmevelSettings _settings;

        internal GeneralOptionsViewModel(ZenmevelSettings settings)
            : base(Loc.Get(LocKey.OptionsGeneral), new PackIcon(PackIconKind.OptionsSettings))
        {
            _settings = settings;
            OpenFolderPath = settings.OpenFolderPath;
            OpenFolderParam = settings.OpenFolderParam;
            HideWhenLosingFocus = settings.HideWhenLosingFocus;
            PressShowZenmevelHotkeyAgainBehavior = settings.PressShowZenmevelHotkeyAgainBehavior;
            EnableAnalytics = settings.EnableAnalytics;
            HttpApiEnabled = settings.HttpApiEnabled;
            HttpApiPort = settings.HttpApiPort;
            LaunchAppExtraFolders = settings.Advanced?.LaunchAppExtraFolders;
        }

        public string OpenFolderPath { get; set; }

        public string OpenFolderParam { get; set; }

        public bool HideWhenLosingFocus { get; set; }

        public PressShowZenmevelHotkeyAgainBehavior PressShowZenmevelHotkeyAgainBehavior { get; set; }

        public bool EnableAnalytics { get; set; }

        public bool HttpApiEnabled { get; set; }

        public int HttpApiPort { get; set; }

        public string LaunchAppExtraFolders { get; set; }

        public override void Apply(bool closeOptionsWindow)
        {
            _settings.OpenFolderPath = OpenFolderPath;
            _settings.OpenFolderParam = OpenFolderParam;
            _settings.HideWhenLosingFocus = HideWhenLosingFocus;
            _settings.PressShowZenmevelHotkeyAgainBehavior = PressShowZenmevelHotkeyAgainBehavior;
            _settings.EnableAnalytics = EnableAnalytics;
            _settings.HttpApiEnabled = HttpApiEnabled;
            _settings.HttpApiPort = HttpApiPort;
            if (_settings.Advanced == null) _settings.Advanced = new AdvancedSettings();
            _settings.Advanced.LaunchAppExtraFolders = LaunchAppExtraFolders;
        }
    }
}
