/*
 * Builds the preset choices for the options window, each with a localized name and six frozen
 * brushes that preview the preset in the light and dark themes. CreateDefaults makes one entry per
 * preset. The constructor asks ThemePaletteGenerator for each theme's full resource set, takes an
 * accent and a background color from it, and makes a soft tint by blending the accent into the
 * background. Entries don't change once built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Zenmevel.Localization;
using Zenmevel.Views.Themes;
using Zenmevel.Views.Utils;

#nullable enable

namespace Zenmevel.Core.OptionsWindow
{
    public class ThemeColorPresetOptionViewModel
    {
        private readonly ThemeColorPreset _preset;
        private readonly string _name;
        private readonly Brush _accentBrush;
        private readonly Brush _softBrush;
        private readonly Brush _surfaceBrush;
        private readonly Brush _darkAccentBrush;
        private readonly Brush _darkSoftBrush;
        private readonly Brush _darkSurfaceBrush;

        /// <summary>
        /// The light soft tint blends in 16% accent and the dark one 22%, so dark previews get a
        /// stronger tint over their darker background.
        /// </summary>
        private ThemeColorPresetOptionViewModel(ThemeColorPreset preset, string name)
        {
            var light = GetSwatchColors(Theme.Light, preset);
            var dark = GetSwatchColors(Theme.Dark, preset);

            _preset = preset;
            _name = name;
            _accentBrush = FreezeBrush(light.AccentColor);
            _softBrush = FreezeBrush(MixColors(light.Background, light.AccentColor, 0.16));
            _surfaceBrush = FreezeBrush(light.Background);
            _darkAccentBrush = FreezeBrush(dark.AccentColor);
            _darkSoftBrush = FreezeBrush(MixColors(dark.Background, dark.AccentColor, 0.22));
            _darkSurfaceBrush = FreezeBrush(dark.Background);
        }

        public ThemeColorPreset Preset
        {
            get { return _preset; }
        }

        public string Name
        {
            get { return _name; }
        }

        public Brush AccentBrush
        {
            get { return _accentBrush; }
        }

        public Brush SoftBrush
        {
            get { return _softBrush; }
        }

        public Brush SurfaceBrush
        {
            get { return _surfaceBrush; }
        }

        public Brush DarkAccentBrush
        {
            get { return _darkAccentBrush; }
        }

        public Brush DarkSoftBrush
        {
            get { return _darkSoftBrush; }
        }

        public Brush DarkSurfaceBrush
        {
            get { return _darkSurfaceBrush; }
        }

        /// <summary>
        /// The array order is the order the presets are listed in. Names come from Loc.Get when
        /// this runs, so a later language change doesn't reach entries already created.
        /// </summary>
        public static IReadOnlyList<ThemeColorPresetOptionViewModel> CreateDefaults()
        {
            return new ThemeColorPresetOptionViewModel[]
            {
                CreateDefault(ThemeColorPreset.Blue, LocKey.ThemeColorPreset_Blue), CreateDefault(ThemeColorPreset.IndigoMallow, LocKey.ThemeColorPreset_IndigoMallow), CreateDefault(ThemeColorPreset.Porcelain, LocKey.ThemeColorPreset_Porcelain), CreateDefault(ThemeColorPreset.WheatHoney, LocKey.ThemeColorPreset_WheatHoney), CreateDefault(ThemeColorPreset.FireLava, LocKey.ThemeColorPreset_FireLava), CreateDefault(ThemeColorPreset.NeutralSage, LocKey.ThemeColorPreset_NeutralSage),
            };
        }

        private static ThemeColorPresetOptionViewModel CreateDefault(ThemeColorPreset preset, LocKey displayNameKey)
        {
            return new ThemeColorPresetOptionViewModel(preset, Loc.Get(displayNameKey));
        }

        private static PresetPalette GetSwatchColors(Theme theme, ThemeColorPreset preset)
        {
            // ToDictionary throws if the generator yields a duplicate key, and each indexer below
            // throws KeyNotFoundException if its key is missing. The first lookup becomes the
            // accent and the second the background.
            var resources = ThemePaletteGenerator.Generate(theme, preset).ToDictionary(r => r.Key, r => r.Value);
            return new PresetPalette(resources[StringResources.GetString(9002)], resources[StringResources.GetString(9082)]);
        }

        /// <summary>
        /// Alpha isn't blended, because Color.FromRgb always returns a fully opaque color.
        /// </summary>
        private static Color MixColors(Color from, Color to, double amount)
        {
            return Color.FromRgb(
                MixChannel(from.R, to.R, amount),
                MixChannel(from.G, to.G, amount),
                MixChannel(from.B, to.B, amount));
        }

        /// <summary>
        /// Linear interpolation per channel: from 255 to 0 with amount 0.16 gives 255 − 40.8 =
        /// 214.2, which rounds to 214. An amount between 0 and 1 keeps the result within byte
        /// range. Math.Round rounds exact halves to even by default.
        /// </summary>
        private static byte MixChannel(byte from, byte to, double amount)
        {
            return (byte)System.Math.Round(from + (to - from) * amount);
        }

        /// <summary>
        /// A frozen brush can't be changed, so it can be shared by many bindings and read from
        /// other threads with no change tracking.
        /// </summary>
        private static Brush FreezeBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// A private pair that holds only the two colors the swatches need.
        /// </summary>
        private struct PresetPalette
        {
            private readonly Color _accent;
            private readonly Color _background;

            public PresetPalette(Color accent, Color background)
            {
                _accent = accent;
                _background = background;
            }

            public readonly Color AccentColor
            {
                get { return _accent; }
            }

            public readonly Color Background
            {
                get { return _background; }
            }
        }
    }
}
