/*
 * Keeps a keyed settings collection that starts from a defaults factory and is stored as a
 * difference from those defaults. ToJson writes three kinds of entry: a removal marker for each
 * default key that is no longer present, a simple value only when it differs from its default, and
 * an object diff for each complex value. PopulateFromJson reads the same shape back. It deletes
 * marked keys, overwrites simple values, and patches complex values either onto the existing entry
 * or onto a freshly defaulted instance. The defaults factory is called again in every ToJson, so
 * it has to return equivalent data each time for the output to round-trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenmevel.Core.Settings
{
    internal class SettingsDictionary<TKey, TValue> where TKey : IEquatable<TKey>
    {
        private readonly Func<Dictionary<TKey, TValue>> _defaultsFactory;
        private readonly JsonSerializer _serializer;
        /// <summary>
        /// True for primitives, enums, string and decimal, and for the nullable forms of these.
        /// Such values are compared and stored whole rather than diffed.
        /// </summary>
        private readonly bool _isSimpleValue;
        /// <summary>
        /// When false, removal markers in incoming JSON are skipped and the key keeps its current
        /// value.
        /// </summary>
        private readonly bool _allowRemoval;
        private Dictionary<TKey, TValue> _data;

        public SettingsDictionary(Func<Dictionary<TKey, TValue>> defaultsFactory, bool allowRemoval = true,
            JsonConverter[] converters = null)
        {
            _defaultsFactory = defaultsFactory;
            _allowRemoval = allowRemoval;
            _isSimpleValue = IsSimpleType(typeof(TValue));
            _serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = converters });
            // Keys absent from later JSON keep the values that the defaults factory produced here.
            Data = _defaultsFactory();
        }

        public Dictionary<TKey, TValue> Data
        {
            get => _data;
            set => _data = value;
        }

        public void PopulateFromJson(JObject json)
        {
            foreach (var pair in json.ToObject<Dictionary<TKey, JToken>>())
            {
                // Any JSON object holding the marker property counts as a deletion. This is
                // checked before the value kind, so a complex value whose object contains that
                // property is also treated as a removal.
                if (pair.Value is JObject marker && marker.ContainsKey(StringResources.GetString(1985)))
                {
                    if (_allowRemoval)
                    {
                        Data.Remove(pair.Key);
                    }
                }
                else if (_isSimpleValue)
                {
                    Data[pair.Key] = pair.Value.ToObject<TValue>();
                }
                else
                {
                    // Complex values must arrive as JSON objects; any other token makes this cast
                    // throw.
                    var valueJson = (JObject)pair.Value;
                    if (Data.TryGetValue(pair.Key, out var existing))
                    {
                        JsonDiff.PopulateObject(valueJson, existing, _serializer);
                    }
                    else
                    {
                        // A key that has no local entry gets a new instance with its attribute
                        // defaults, and the JSON patch is applied on top of it.
                        var created = DefaultValueFactory.CreateWithDefaults<TValue>();
                        JsonDiff.PopulateObject(valueJson, created, _serializer);
                        Data[pair.Key] = created;
                    }
                }
            }
        }

        public JObject ToJson()
        {
            var result = new Dictionary<TKey, JToken>();
            var defaults = _defaultsFactory();

            // Example: defaults {a, b} and Data {a, c} produce a marker for b only. The new key c
            // is written by the loop below.
            foreach (var removedKey in defaults.Keys.Except(Data.Keys))
            {
                result[removedKey] = new JObject { [StringResources.GetString(1985)] = true };
            }

            foreach (var pair in Data)
            {
                if (_isSimpleValue)
                {
                    // Keys that are not among the defaults are always written; known keys are
                    // written only when their value differs.
                    if (!defaults.TryGetValue(pair.Key, out var defaultValue) ||
                        !EqualityComparer<TValue>.Default.Equals(defaultValue, pair.Value))
                    {
                        result[pair.Key] = JToken.FromObject(pair.Value, _serializer);
                    }
                }
                else
                {
                    // For a key with no default, the baseline is a default-constructed instance,
                    // which matches what PopulateFromJson creates for such keys.
                    if (!defaults.TryGetValue(pair.Key, out var baseline))
                    {
                        baseline = DefaultValueFactory.CreateWithDefaults<TValue>();
                    }

                    var diff = JsonDiff.DiffObjectsWithSerializers(baseline, _serializer, pair.Value, _serializer);
                    // Every complex entry is written, whatever the diff contains.
                    result[pair.Key] = diff;
                }
            }

            return JObject.FromObject(result);
        }

        private bool IsSimpleType(Type type)
        {
            // Nullable<T> is judged by its underlying T.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return IsSimpleType(type.GetGenericArguments()[0]);
            }

            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
        }
    }
}
