using System.Collections.Generic;
using System.Linq;
using Zenmevel.Core.Settings;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>The colour preset of the "General" section (<see cref="ZenmevelSettings.ThemeColorPreset"/>).</summary>
    public class AppearanceOptionsViewModel : TopLevelOptionsPageViewModel
    {
        private readonly ZenmevelSettings _settings;

        public AppearanceOptionsViewModel(ZenmevelSettings settings)
            : base(Loc.Get(LocKey.OptionsAppearance), new PackIcon(PackIconKind.OptionsPaint))
        {
            _settings = settings;
            ColorPresets = ThemeColorPresetOptionViewModel.CreateDefaults();
            SelectedColorPreset = ColorPresets.FirstOrDefault(p => p.Preset == settings.ThemeColorPreset) ?? ColorPresets.FirstOrDefault();
        }

        public IReadOnlyList<ThemeColorPresetOptionViewModel> ColorPresets { get; }

        public ThemeColorPresetOptionViewModel SelectedColorPreset { get; set; }

        public override void Apply(bool closeOptionsWindow)
        {
            if (SelectedColorPreset != null)
                _settings.ThemeColorPreset = SelectedColorPreset.Preset;
        }
    }
}
