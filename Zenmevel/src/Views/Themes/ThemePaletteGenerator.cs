/*
 * Turns a theme mode and a color preset into a lazily produced sequence of resource-key and Color
 * pairs. Generate first gets base colors, a fixed highlight and a contrast value from ThemeScheme.
 * It turns that value into an intensity between 0 and 1 that drives every interpolation. The
 * remaining colors come from mixing, lightening or re-alpha-ing those base colors. Mixing and
 * lightening run in OKLab: OklabColor converts 8-bit sRGB through the linear-light helpers and
 * back, so blends follow perceived lightness instead of raw byte values. All helpers are pure
 * statics over shared constants.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Zenmevel.Views.Utils;

namespace Zenmevel.Views.Themes
{
    /// <summary>
    /// Generates theme palette resources from the selected theme state and color preset.
    /// </summary>
    public static class ThemePaletteGenerator
    {
        /// <summary>
        /// Base alpha bytes for the accent tints, chosen by mode and then multiplied by the alpha
        /// scale in Generate; with dark intensity 0.6 the scale is 1.2, so 49 becomes 59 and 66
        /// becomes 79.
        /// </summary>
        private const byte DarkTintOpacity = 49;
        private const byte LightTintOpacity = 18;
        private const byte DarkStrongTintOpacity = 66;
        private const byte LightStrongTintOpacity = 38;
        private const byte DarkEdgeTintOpacity = 66;
        private const byte LightEdgeTintOpacity = 27;
        /// <summary>
        /// Bounds of the alpha scale: intensity 0 keeps 75% of a tint's base alpha and intensity 1
        /// gives 150%, with results clipped to 255 by ToByte.
        /// </summary>
        private const double MinimumPaletteIntensity = 0.75;
        private const double MaximumPaletteIntensity = 1.50;
        private const byte MaximumOpacity = 255;
        private const byte OverlayButtonPressedOpacity = 230;
        /// <summary>
        /// Start and end of the accent alpha interpolation; Generate uses this pair in both modes,
        /// so light intensity 0.3 gives 166 and dark intensity 0.6 gives 146.
        /// </summary>
        private const byte DarkPaletteAccentOpacity = 186;
        private const byte LightPaletteAccentMinimumOpacity = 120;
        private const byte AccentSubtleOpacity = 85;
        /// <summary>
        /// OKLab lightness offsets passed to GetIntensityShiftedColor; positive values lighten,
        /// negative ones darken, and Generate picks one per mode.
        /// </summary>
        private const double CapsulePrimaryColorMixDelta = 0.055;
        private const double CapsuleSecondaryColorMixDelta = 0.045;
        private const double SectionHeaderGradientMixDelta = -0.075;
        private const double CapsuleSecondaryGradientMixDelta = -0.09;
        /// <summary>
        /// Mix-amount ranges for the scroll and track colors; the first value applies at intensity
        /// 0, the second at intensity 1.
        /// </summary>
        private const double DarkScrollMixMinimum = 0.12;
        private const double DarkScrollMixMaximum = 0.24;
        private const double LightScrollMixMinimum = 0.1;
        private const double LightScrollMixMaximum = 0.2;
        private const double DarkTrackMixMinimum = 0.22;
        private const double DarkTrackMixMaximum = 0.34;
        private const double LightTrackMixMinimum = 0.14;
        private const double LightTrackMixMaximum = 0.24;
        /// <summary>
        /// Constants of the sRGB transfer curve: the thresholds split the linear segment near black
        /// from the power segment, and the encoding offset and multiplier are also used for
        /// decoding in ToOkLabSourceComponent.
        /// </summary>
        private const double SrgbDecodeThreshold = 0.04045;
        private const double SrgbDecodeDivisor = 12.92;
        private const double LinearRgbThreshold = 0.0031308;
        private const double LinearRgbDivisor = 12.92;
        private const double LinearRgbExponent = 1 / 2.4;
        private const double LinearRgbEncodingMultiplier = 1.055;
        private const double LinearRgbEncodingOffset = 0.055;
        /// <summary>
        /// Cube root applied to the LMS responses in OklabColor.FromColor.
        /// </summary>
        private const double OklabToLmsExponent = 1.0 / 3.0;
        /// <summary>
        /// Opaque endpoints used as mix targets and as the light-mode window base.
        /// </summary>
        private static readonly Color s_BlackColor = Color.FromRgb(0, 0, 0);
        private static readonly Color s_WhiteColor = Color.FromRgb(255, 255, 255);

        /// <summary>
        /// Creates theme resources for the selected theme state and preset.
        /// </summary>
        /// <param name="theme">Theme state for derived palette roles.</param>
        /// <param name="colorPreset">Color preset for the selected color set.</param>
        /// <returns>Theme resource keys and colors.</returns>
        public static IEnumerable<KeyValuePair<string, Color>> Generate(Theme theme, ThemeColorPreset colorPreset)
        {
            // Generate is an iterator, so nothing here runs until enumeration starts, and each new
            // enumeration rebuilds the scheme and recomputes every color.
            ThemeScheme palette = ThemeScheme.Create(theme, colorPreset);
            // ContrastBoost is 30 in light mode and 60 in dark mode, so the intensity used below
            // is 0.3 or 0.6; values outside 0 to 100 would clip to 0 or 1.
            double linearRgbIntensity = GetIntensityAmount(palette.ContrastBoost);
            // Light mode anchors the window on pure white and uses the preset background only as a
            // tint, while dark mode builds on the preset background; dark surface is lifted by
            // 0.04 + 0.03*0.6 = 0.058 in OKLab lightness.
            Color windowBase = palette.IsDark ? palette.Background : s_WhiteColor;
            Color windowSurface = palette.IsDark ? GetIntensityShiftedColor(palette.Background, GetIntensityAmount(0.04, 0.07, linearRgbIntensity)) : s_WhiteColor;
            // In light mode the raised color sits 0.7 - 0.3*0.3 = 0.61 of the way toward white, so
            // higher intensity keeps more of the background.
            Color windowRaised = palette.IsDark ? GetIntensityShiftedColor(palette.Background, GetIntensityAmount(0.02, 0.045, linearRgbIntensity)) :
                MixOkColors(palette.Background, s_WhiteColor, GetIntensityAmount(0.7, 0.4, linearRgbIntensity));
            Color windowOutline = palette.IsDark ? MixOkColors(windowSurface, palette.Accent, 0.055) : MixOkColors(palette.Background, palette.Accent, 0.035);
            // Dark scrollbars move the background toward white by 0.12 + 0.12*0.6 = 0.192; light
            // ones move it toward the accent by 0.1 + 0.1*0.3 = 0.13.
            Color windowScroll = MixOkColors(
                palette.Background,
                palette.IsDark ? s_WhiteColor : palette.Accent,
                palette.IsDark ? GetIntensityAmount(DarkScrollMixMinimum, DarkScrollMixMaximum, linearRgbIntensity) : GetIntensityAmount(LightScrollMixMinimum, LightScrollMixMaximum, linearRgbIntensity));
            // Track amounts traced: dark 0.22 + 0.12*0.6 = 0.292, light 0.14 + 0.1*0.3 = 0.17,
            // both toward the accent.
            Color windowTrack = MixOkColors(
                palette.Background,
                palette.Accent,
                palette.IsDark ? GetIntensityAmount(DarkTrackMixMinimum, DarkTrackMixMaximum, linearRgbIntensity) : GetIntensityAmount(LightTrackMixMinimum, LightTrackMixMaximum, linearRgbIntensity));
            // Operand order flips by mode: dark moves the background 35% toward Primary, while
            // light moves Primary 90% toward the background, which leaves a color close to the
            // background.
            Color windowShadow = palette.IsDark ? MixOkColors(palette.Background, palette.Primary, 0.35) : MixOkColors(palette.Primary, palette.Background, 0.9);
            Color queryChip = MixOkColors(palette.Primary, palette.IsDark ? palette.Background : s_WhiteColor, palette.IsDark ? 0.08 : 0.27);
            // LerpByte rounds and clips the interpolated alpha, e.g. 186 + (120 - 186)*0.6 = 146.4
            // gives 146.
            byte accentOpacity = LerpByte(DarkPaletteAccentOpacity, LightPaletteAccentMinimumOpacity, linearRgbIntensity);
            // Hover alpha falls as intensity rises: dark 120 - 64*0.6 = 81.6 rounds to 82, light
            // 112 - 64*0.3 = 92.8 rounds to 93.
            Color defaultButtonHover = ToColor(
                palette.IsDark ? LerpByte(120, 56, linearRgbIntensity) : LerpByte(112, 48, linearRgbIntensity),
                palette.Primary);
            // The three highlight levels mix the surface toward Primary by growing amounts, 0.252,
            // 0.352 and 0.452 in dark mode and 0.17, 0.276 and 0.382 in light mode.
            Color highlight = MixOkColors(windowSurface, palette.Primary, palette.IsDark ? GetIntensityAmount(0.18, 0.30, linearRgbIntensity) : GetIntensityAmount(0.14, 0.24, linearRgbIntensity));
            Color secondaryHighlight = MixOkColors(windowSurface, palette.Primary, palette.IsDark ? GetIntensityAmount(0.28, 0.40, linearRgbIntensity) : GetIntensityAmount(0.24, 0.36, linearRgbIntensity));
            Color tertiaryHighlight = MixOkColors(windowSurface, palette.Primary, palette.IsDark ? GetIntensityAmount(0.38, 0.50, linearRgbIntensity) : GetIntensityAmount(0.34, 0.48, linearRgbIntensity));
            // Alpha is 70 + 22*0.6 = 83.2, which rounds to 83, in dark mode and 40 + 14*0.3 =
            // 44.2, which rounds to 44, in light mode; it is applied over an accent and Primary
            // blend.
            Color highlightMessage = ToColor(
                palette.IsDark ? LerpByte(70, 92, linearRgbIntensity) : LerpByte(40, 54, linearRgbIntensity),
                MixOkColors(palette.Accent, palette.Primary, palette.IsDark ? 0.3 : 0.24));
            // One scale serves all three tint alphas: 0.75 + 0.75*0.6 = 1.2 in dark mode and 0.975
            // in light mode, so light tints stay near their base values (18*0.975 = 17.55 gives
            // 18).
            double alphaScale = GetAlphaScale(linearRgbIntensity);
            byte tintOpacity = ScaleAlpha(palette.IsDark ? DarkTintOpacity : LightTintOpacity, alphaScale);
            byte strongTintOpacity = ScaleAlpha(palette.IsDark ? DarkStrongTintOpacity : LightStrongTintOpacity, alphaScale);
            byte edgeTintOpacity = ScaleAlpha(palette.IsDark ? DarkEdgeTintOpacity : LightEdgeTintOpacity, alphaScale);

            // Pairs are handed out in the order below; each key string comes from StringResources,
            // and each value either reuses a local above or is derived inline from the scheme.
            yield return KeyValue(StringResources.GetString(82970), palette.Accent);
            // Accent lightened by 0.055 in dark mode and 0.045 in light mode, with the lightness
            // clipped to 0 to 1.
            yield return KeyValue(StringResources.GetString(82727), GetIntensityShiftedColor(palette.Accent, palette.IsDark ? CapsulePrimaryColorMixDelta : CapsuleSecondaryColorMixDelta));
            // Negative deltas darken the accent, by 0.075 in dark mode and 0.09 in light mode.
            yield return KeyValue(StringResources.GetString(85820), GetIntensityShiftedColor(palette.Accent, palette.IsDark ? SectionHeaderGradientMixDelta : CapsuleSecondaryGradientMixDelta));
            yield return KeyValue(StringResources.GetString(85785), ToColor(strongTintOpacity, palette.Accent));
            yield return KeyValue(StringResources.GetString(130094), ToColor(tintOpacity, palette.Accent));
            yield return KeyValue(StringResources.GetString(130051), MixOkColors(palette.Accent, s_WhiteColor, 0.82));
            yield return KeyValue(StringResources.GetString(130152), palette.IsDark ? MixOkColors(palette.Background, palette.Accent, 0.18) : palette.Background);
            // Dark mode keeps Primary fully opaque; light mode lowers its alpha to 230.
            yield return KeyValue(StringResources.GetString(130120), ToColor(palette.IsDark ? MaximumOpacity : OverlayButtonPressedOpacity, palette.Primary));
            yield return KeyValue(StringResources.GetString(130487), ToColor(accentOpacity, palette.Primary));
            yield return KeyValue(StringResources.GetString(130455), ToColor(AccentSubtleOpacity, palette.Primary));
            yield return KeyValue(StringResources.GetString(130530), palette.Background);
            yield return KeyValue(StringResources.GetString(130354), windowSurface);
            yield return KeyValue(StringResources.GetString(130331), windowRaised);
            yield return KeyValue(StringResources.GetString(130309), windowOutline);
            yield return KeyValue(StringResources.GetString(130387), windowScroll);
            yield return KeyValue(StringResources.GetString(130375), windowTrack);
            yield return KeyValue(StringResources.GetString(130732), palette.IsDark ? MixOkColors(palette.Accent, s_WhiteColor, 0.85) : windowSurface);
            // White with alpha 0, so fully transparent.
            yield return KeyValue(StringResources.GetString(130806), ToColor(0, s_WhiteColor));
            yield return KeyValue(StringResources.GetString(130781), palette.Highlight);
            // A weaker and a stronger highlight wash over the window base: 18% and 28% in dark
            // mode, 7% and 13% in light mode.
            yield return KeyValue(StringResources.GetString(130753), MixOkColors(windowBase, palette.Highlight, palette.IsDark ? 0.18 : 0.07));
            yield return KeyValue(StringResources.GetString(130597), MixOkColors(windowBase, palette.Highlight, palette.IsDark ? 0.28 : 0.13));
            yield return KeyValue(StringResources.GetString(130656), ToColor(MaximumOpacity, queryChip));
            // Dark mode gives a slightly lightened surface at alpha 204; light mode gives an
            // opaque gray 34% of the way from black to white in OKLab.
            yield return KeyValue(StringResources.GetString(130992), palette.IsDark ? ToColor(204, GetIntensityShiftedColor(windowSurface, 0.045)) : MixOkColors(s_BlackColor, s_WhiteColor, 0.34));
            yield return KeyValue(StringResources.GetString(129229), ToColor(MaximumOpacity, windowShadow));
            yield return KeyValue(StringResources.GetString(129778), defaultButtonHover);
            // Fixed alphas, 229 in dark mode and 221 in light mode, over the background or over
            // white.
            yield return KeyValue(StringResources.GetString(129979), ToColor(palette.IsDark ? (byte)229 : (byte)221, palette.IsDark ? palette.Background : s_WhiteColor));
            yield return KeyValue(StringResources.GetString(99622), highlight);
            yield return KeyValue(StringResources.GetString(99674), secondaryHighlight);
            yield return KeyValue(StringResources.GetString(99881), tertiaryHighlight);
            yield return KeyValue(StringResources.GetString(99855), highlightMessage);
            yield return KeyValue(StringResources.GetString(99943), ToColor(edgeTintOpacity, palette.Accent));
            // Alpha 153 over either a background darkened 12% toward black (dark mode) or white
            // (light mode).
            yield return KeyValue(StringResources.GetString(100275), ToColor(153, palette.IsDark ? MixOkColors(palette.Background, s_BlackColor, 0.12) : s_WhiteColor));
            // Background mixed toward Primary, 58% in dark mode and 40% in light mode.
            yield return KeyValue(StringResources.GetString(100226), MixOkColors(palette.Background, palette.Primary, palette.IsDark ? 0.58 : 0.4));
        }

        private static KeyValuePair<string, Color> KeyValue(string key, Color color)
        {
            return new KeyValuePair<string, Color>(key, color);
        }

        /// <summary>
        /// Opaque color from three bytes; used only for the preset tables and the two fixed
        /// highlight colors.
        /// </summary>
        private static Color ToColor(byte r, byte g, byte b)
        {
            return Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// Replaces only the alpha and keeps the RGB bytes unchanged, so no OKLab round trip or
        /// rounding happens here.
        /// </summary>
        private static Color ToColor(byte a, Color color)
        {
            return Color.FromArgb(a, color.R, color.G, color.B);
        }

        /// <summary>
        /// Multiplies a base alpha by the scale, then rounds and clips to 0 to 255, e.g. 66*1.2 =
        /// 79.2 gives 79.
        /// </summary>
        private static byte ScaleAlpha(byte alpha, double scale)
        {
            return ToByte(alpha * scale);
        }

        /// <summary>
        /// Maps intensity 0 to 1 onto a multiplier from 0.75 to 1.5; the intensity passed in from
        /// Generate has already been clipped.
        /// </summary>
        private static double GetAlphaScale(double intensity)
        {
            return GetIntensityAmount(MinimumPaletteIntensity, MaximumPaletteIntensity, intensity);
        }

        /// <summary>
        /// Turns a 0 to 100 contrast value into a 0 to 1 intensity, clipping input outside that
        /// range, e.g. 60 gives 0.6 and 150 gives 1.
        /// </summary>
        private static double GetIntensityAmount(double value)
        {
            return GetScale(value / 100.0);
        }

        /// <summary>
        /// Plain linear interpolation with no clipping: amount 0 returns the first value and amount
        /// 1 the second.
        /// </summary>
        private static double GetIntensityAmount(double defaultScale, double maximumScale, double intensity)
        {
            return Lerp(defaultScale, maximumScale, intensity);
        }

        /// <summary>
        /// Interpolates between two bytes and rounds the result back into 0 to 255.
        /// </summary>
        private static byte LerpByte(byte start, byte end, double amount)
        {
            return ToByte(GetIntensityAmount(start, end, amount));
        }

        /// <summary>
        /// OklabColor is a struct, so changing Lightness on this local copy affects nothing else;
        /// lightness is clipped to 0 to 1 and the input alpha is kept.
        /// </summary>
        private static Color GetIntensityShiftedColor(Color color, double amount)
        {
            OklabColor color20 = OklabColor.FromColor(color);
            color20.Lightness = GetScale(color20.Lightness + amount);
            return color20.ToColor(color.A);
        }

        /// <summary>
        /// Interpolates L, a and b separately in OKLab, so amount 0 yields the source and amount 1
        /// the target, up to byte rounding; the amount itself is not clipped.
        /// </summary>
        private static Color MixOkColors(Color source, Color target, double amount)
        {
            OklabColor color20 = OklabColor.FromColor(source);
            OklabColor color21 = OklabColor.FromColor(target);
            var mixed = new OklabColor(
                Lerp(color20.Lightness, color21.Lightness, amount),
                Lerp(color20.ChromaA, color21.ChromaA, amount),
                Lerp(color20.ChromaB, color21.ChromaB, amount)
            );

            // Alpha is interpolated on the raw byte values and is not clipped before the cast, so
            // it stays within 0 to 255 only while the amount stays within 0 to 1.
            return mixed.ToColor((byte)Math.Round(Lerp(source.A, target.A, amount)));
        }

        private static double Lerp(double start, double end, double amount)
        {
            return start + ((end - start) * amount);
        }

        /// <summary>
        /// Clips to 0 to 1; NaN passes through unchanged because both comparisons are false for it.
        /// </summary>
        private static double GetScale(double value)
        {
            if (value < 0) return 0;
            if (value > 1) return 1;
            return value;
        }

        private static byte ToByte(double value)
        {
            // Math.Round rounds halves to even by default, so 58.5 gives 58 and 59.5 gives 60; the
            // integer is then clipped to 0 to 255.
            int rounded = (int)Math.Round(value);
            if (rounded < 0) return 0;
            if (rounded > MaximumOpacity) return MaximumOpacity;
            return (byte)rounded;
        }

        /// <summary>
        /// Converts an 8-bit sRGB component to linear light.
        /// </summary>
        /// <param name="component">The 8-bit sRGB component to convert.</param>
        /// <returns>The linear-light value in the range 0 to 1.</returns>
        private static double ToOkLabSourceComponent(byte component)
        {
            // Example: byte 10 gives 0.039, below the threshold, so the result is 0.039 / 12.92,
            // about 0.003; byte 255 gives exactly 1 on the power branch.
            double value = component / 255.0;
            if (value <= SrgbDecodeThreshold)
            {
                return value / SrgbDecodeDivisor;
            }

            return Math.Pow((value + LinearRgbEncodingOffset) / LinearRgbEncodingMultiplier, 2.4);
        }

        /// <summary>
        /// Converts a linear-light component to an 8-bit sRGB value.
        /// </summary>
        /// <param name="value">The linear-light value after OKLab reconstruction.</param>
        /// <returns>An 8-bit sRGB component.</returns>
        private static byte ToSrgbByte(double value)
        {
            // Clipping first pins out-of-gamut channels from mixing or lightening to the nearest
            // displayable value and keeps negative values away from Math.Pow.
            double scaled = GetScale(value);
            double encoded = scaled <= LinearRgbThreshold
                ? scaled * LinearRgbDivisor
                : LinearRgbEncodingMultiplier * Math.Pow(scaled, LinearRgbExponent) - LinearRgbEncodingOffset;
            return ToByte(encoded * 255.0);
        }

        /// <summary>
        /// Holds one mode's base colors: Accent, Primary and Background take the color set's first,
        /// second and third triples, while Highlight and ContrastBoost are fixed per mode, not per
        /// preset.
        /// </summary>
        private sealed class ThemeScheme
        {
            private ThemeScheme(bool isDark, Color accent, Color background, Color primary, Color highlight, double contrastBoost)
            {
                IsDark = isDark;
                Accent = accent;
                Background = background;
                Primary = primary;
                Highlight = highlight;
                ContrastBoost = contrastBoost;
            }

            public bool IsDark { get; }

            public Color Accent { get; }

            public Color Background { get; }

            public Color Primary { get; }

            public Color Highlight { get; }

            public double ContrastBoost { get; }

            public static ThemeScheme Create(Theme theme, ThemeColorPreset colorPreset)
            {
                ColorSet colorSet = GetColorSet(theme, colorPreset);
                // Any theme value other than Theme.Dark yields the light scheme.
                if (theme != Theme.Dark)
                {
                    return new ThemeScheme(false, colorSet.Foreground, colorSet.Background, colorSet.Surface, ToColor(220, 38, 38), 30d);
                }

                return new ThemeScheme(true, colorSet.Foreground, colorSet.Background, colorSet.Surface, ToColor(255, 138, 138), 60d);
            }

            private static ColorSet GetColorSet(Theme theme, ThemeColorPreset colorPreset)
            {
                bool isDarkTheme = theme == Theme.Dark;
                // Each preset has separate light and dark triples, and preset values not listed
                // fall through to the Blue tables.
                switch (colorPreset)
                {
                    case ThemeColorPreset.IndigoMallow:
                        if (!isDarkTheme)
                        {
                            return CreateColorSet(88, 56, 190, 32, 30, 36, 247, 245, 250);
                        }

                        return CreateColorSet(156, 138, 212, 234, 234, 236, 29, 27, 37);
                    case ThemeColorPreset.NeutralSage:
                        if (!isDarkTheme)
                        {
                            return CreateColorSet(103, 137, 125, 31, 35, 34, 249, 250, 250);
                        }

                        return CreateColorSet(166, 185, 179, 234, 235, 235, 29, 34, 33);
                    case ThemeColorPreset.WheatHoney:
                        if (!isDarkTheme)
                        {
                            return CreateColorSet(208, 154, 52, 36, 33, 30, 250, 248, 243);
                        }

                        return CreateColorSet(224, 192, 122, 236, 235, 234, 37, 32, 26);
                    case ThemeColorPreset.Porcelain:
                        if (!isDarkTheme)
                        {
                            return CreateColorSet(47, 143, 165, 30, 35, 36, 247, 251, 252);
                        }

                        return CreateColorSet(136, 199, 213, 234, 235, 236, 26, 35, 37);
                    case ThemeColorPreset.FireLava:
                        if (!isDarkTheme)
                        {
                            return CreateColorSet(184, 53, 46, 36, 31, 30, 252, 248, 247);
                        }

                        return CreateColorSet(209, 138, 128, 236, 234, 234, 36, 26, 26);
                    case ThemeColorPreset.Blue:
                    default:
                        if (!isDarkTheme)
                        {
                            return CreateColorSet(32, 112, 255, 36, 30, 31, 245, 248, 252);
                        }

                        return CreateColorSet(121, 163, 255, 236, 234, 234, 22, 28, 36);
                }
            }

            /// <summary>
            /// Takes three RGB triples in the same order as the ColorSet constructor; each
            /// resulting color is opaque.
            /// </summary>
            private static ColorSet CreateColorSet(byte foregroundR, byte foregroundG, byte foregroundB, byte surfaceR, byte surfaceG, byte surfaceB, byte backgroundR, byte backgroundG, byte backgroundB)
            {
                return new ColorSet(
                    ToColor(foregroundR, foregroundG, foregroundB),
                    ToColor(surfaceR, surfaceG, surfaceB),
                    ToColor(backgroundR, backgroundG, backgroundB));
            }
        }

        private struct ColorSet
        {
            public ColorSet(Color foreground, Color surface, Color background)
            {
                Foreground = foreground;
                Surface = surface;
                Background = background;
            }

            public Color Foreground { get; }

            public Color Surface { get; }

            public Color Background { get; }
        }

        /// <summary>
        /// OKLab coordinates: Lightness runs from 0 for black to about 1 for white, and ChromaA and
        /// ChromaB are signed axes; the fields are public and mutable.
        /// </summary>
        private struct OklabColor
        {
            public double Lightness;
            public double ChromaA;
            public double ChromaB;

            public OklabColor(double lightness, double chromaA, double chromaB)
            {
                Lightness = lightness;
                ChromaA = chromaA;
                ChromaB = chromaB;
            }

            /// <summary>
            /// Conversion path: 8-bit sRGB to linear light, then the first matrix to LMS, then a
            /// cube root, then the second matrix to L, a and b.
            /// </summary>
            public static OklabColor FromColor(Color color)
            {
                double red = ToOkLabSourceComponent(color.R);
                double green = ToOkLabSourceComponent(color.G);
                double blue = ToOkLabSourceComponent(color.B);

                // Convert linear-light RGB to OKLab using the OKLab specification matrices.
                double r = 0.4122214708d * red + 0.5363325363d * green + 0.0514459929d * blue;
                double g = 0.2119034982d * red + 0.6806995451d * green + 0.1073969566d * blue;
                double b = 0.0883024619d * red + 0.2817188376d * green + 0.6299787005d * blue;
                // Every coefficient in the matrix above is positive and the linear inputs lie in 0
                // to 1, so r, g and b are never negative and this fractional power stays defined.
                double lRoot = Math.Pow(r, OklabToLmsExponent);
                double mRoot = Math.Pow(g, OklabToLmsExponent);
                double sRoot = Math.Pow(b, OklabToLmsExponent);

                double l = 0.2104542553d * lRoot + 0.793617785d * mRoot - 0.0040720468d * sRoot;
                double a = 1.9779984951d * lRoot - 2.428592205d * mRoot + 0.4505937099d * sRoot;
                double bv = 0.0259040371d * lRoot + 0.7827717662d * mRoot - 0.808675766d * sRoot;

                return new OklabColor(l, a, bv);
            }

            /// <summary>
            /// Inverse path: L, a and b to cube-rooted LMS, cubing (which keeps the sign), the
            /// inverse matrix to linear RGB, then sRGB encoding of each channel.
            /// </summary>
            public Color ToColor(byte alpha)
            {
                double l = Lightness + 0.3963377774d * ChromaA + 0.2158037573d * ChromaB;
                double m = Lightness - 0.1055613458d * ChromaA - 0.0638541728d * ChromaB;
                double s = Lightness - 0.0894841775d * ChromaA - 1.291485548d * ChromaB;

                double lCube = l * l * l;
                double mCube = m * m * m;
                double sCube = s * s * s;

                // Linear RGB can fall outside 0 to 1 for colors beyond the sRGB gamut; ToSrgbByte
                // clips each channel.
                double red = 4.0767416621d * lCube - 3.3077115913d * mCube + 0.2309699292d * sCube;
                double green = -1.2684380046d * lCube + 2.6097574011d * mCube - 0.3413193965d * sCube;
                double blue = -0.0041960863d * lCube - 0.7034186147d * mCube + 1.707614701d * sCube;

                return Color.FromArgb(alpha, ToSrgbByte(red), ToSrgbByte(green), ToSrgbByte(blue));
            }
        }
    }
}
