/*
 * Reads and writes ThemeColorPreset as its enum name, turning any unusable or undefined value into
 * Blue.
 */
using Newtonsoft.Json;
using System;
using Zenmevel.Views.Utils;

namespace Zenmevel.Core.Settings
{
    internal class ThemeColorPresetJsonConverter : JsonConverter<ThemeColorPreset>
    {
        public override ThemeColorPreset ReadJson(JsonReader reader, Type objectType, ThemeColorPreset existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.String)
            {
                // Name matching ignores case; a numeric string also parses, and a value outside
                // the defined members is then turned into Blue by EnsureDefined.
                if (Enum.TryParse(reader.Value as string, true, out ThemeColorPreset colorPreset))
                {
                    return EnsureDefined(colorPreset);
                }
            }
            else if (reader.TokenType == JsonToken.Integer)
            {
                return EnsureDefined((ThemeColorPreset)Convert.ToInt32(reader.Value));
            }

            // Null, boolean, float or unparsable tokens fall through to this default instead of
            // failing deserialization.
            return ThemeColorPreset.Blue;
        }

        public override void WriteJson(JsonWriter writer, ThemeColorPreset value, JsonSerializer serializer)
        {
            writer.WriteValue(EnsureDefined(value).ToString());
        }

        public static ThemeColorPreset EnsureDefined(ThemeColorPreset value)
        {
            if (!Enum.IsDefined(typeof(ThemeColorPreset), value))
            {
                return ThemeColorPreset.Blue;
            }

            return value;
        }
    }
}
