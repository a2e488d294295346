using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenmevel.Core.Settings
{
    /// <summary>
    /// A list that starts from default items and is saved as its difference from them: the keys
    /// of removed defaults, the changed fields of kept defaults, added items in full, and the
    /// order when it is not the one the defaults give.
    /// </summary>
    public class DefaultItemsList<T, K> : IDiffable
    {
        private const string RemovedKey = "Removed";
        private const string ItemsKey = "Items";
        private const string OrderKey = "Order";

        private readonly Func<List<T>> defaultsFactory;
        private readonly Func<T, K> keyOf;
        private readonly bool ignoreOrder;
        private readonly JsonSerializer serializer;

        public DefaultItemsList(Func<List<T>> defaultsFactory, Expression<Func<T, K>> key, Type[] knownTypes, bool ignoreOrder)
        {
            this.defaultsFactory = defaultsFactory;
            this.keyOf = key.Compile();
            this.ignoreOrder = ignoreOrder;
            var converters = knownTypes == null
                ? new List<JsonConverter>()
                : new List<JsonConverter> { new TypeTaggedJsonConverter<T>(knownTypes) };
            serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = converters });
            Items = defaultsFactory();
        }

        public List<T> Items { get; }

        public void LoadDiff(JObject diff)
        {
            var loaded = defaultsFactory();
            if (diff[RemovedKey] is JArray removed)
            {
                var removedKeys = new HashSet<string>(removed.Select(t => t.ToString()));
                loaded.RemoveAll(item => removedKeys.Contains(KeyString(item)));
            }

            if (diff[ItemsKey] is JObject items)
            {
                foreach (var pair in items)
                {
                    if (!(pair.Value is JObject itemJson))
                        continue;
                    var existing = loaded.FirstOrDefault(item => KeyString(item) == pair.Key);
                    if (existing != null)
                        JsonDiff.PopulateObject(itemJson, existing, serializer);
                    else
                        loaded.Add(itemJson.ToObject<T>(serializer));
                }
            }

            if (diff[OrderKey] is JArray order)
            {
                var keys = order.Select(t => t.ToString()).ToList();
                loaded = loaded.OrderBy(item =>
                {
                    var index = keys.IndexOf(KeyString(item));
                    return index < 0 ? int.MaxValue : index;
                }).ToList();
            }

            Items.Clear();
            Items.AddRange(loaded);
        }

        public JToken SaveDiff()
        {
            var defaults = defaultsFactory();
            var defaultKeys = defaults.Select(KeyString).ToList();
            var keys = Items.Select(KeyString).ToList();
            var result = new JObject();

            var removed = defaultKeys.Where(k => !keys.Contains(k)).ToList();
            if (removed.Count > 0)
                result[RemovedKey] = new JArray(removed);

            var items = new JObject();
            foreach (var item in Items)
            {
                var key = KeyString(item);
                var baseline = defaults.FirstOrDefault(d => KeyString(d) == key);
                var json = baseline == null
                    ? JObject.FromObject(item, serializer)
                    : JsonDiff.DiffObjectsWithSerializers(baseline, serializer, item, serializer);
                if (json.Count > 0)
                    items[key] = json;
            }

            if (items.Count > 0)
                result[ItemsKey] = items;

            var naturalOrder = defaultKeys.Where(keys.Contains).Concat(keys.Where(k => !defaultKeys.Contains(k)));
            if (!ignoreOrder && !keys.SequenceEqual(naturalOrder))
                result[OrderKey] = new JArray(keys);

            return result;
        }

        private string KeyString(T item) => Convert.ToString(keyOf(item), System.Globalization.CultureInfo.InvariantCulture);
    }
}
