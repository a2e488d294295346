/*
 * Fills a WPF resource dictionary from ThemePaletteGenerator output, and rebuilds it whenever
 * Theme or ColorPreset is set. The instance preset starts from the static CurrentColorPreset when
 * the object is built, so that static value must be set before the dictionary is created to take
 * effect.
 */
using System.Windows;
using Zenmevel.Views.Utils;

namespace Zenmevel.Views.Themes
{
    public class ThemePaletteResourceDictionary : ResourceDictionary
    {
        private static ThemeColorPreset _currentColorPreset;
        private Theme _theme = Theme.Light;

        private ThemeColorPreset _colorPreset = CurrentColorPreset;

        public ThemePaletteResourceDictionary()
        {
            Regenerate();
        }

        public static ThemeColorPreset CurrentColorPreset
        {
            get => _currentColorPreset;
            set => _currentColorPreset = value;
        }

        public Theme Theme
        {
            get => _theme;
            set
            {
                _theme = value;
                Regenerate();
            }
        }

        public ThemeColorPreset ColorPreset
        {
            get => _colorPreset;
            set
            {
                _colorPreset = value;
                Regenerate();
            }
        }

        private void Regenerate()
        {
            // Clearing first drops keys from the previous palette and keeps Add from throwing on
            // keys that are already present.
            Clear();

            foreach (var colorEntry in ThemePaletteGenerator.Generate(_theme, _colorPreset))
                Add(colorEntry.Key, colorEntry.Value);
        }
    }
}
