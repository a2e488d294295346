/*
 * Json.NET writes any IDiffable as the JObject its SaveDiff returns, and reads by handing the
 * incoming object to LoadDiff on the instance already in place.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenmevel.Core.Settings
{
    public class DiffableJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(IDiffable).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            // No new instance is created, so reading relies on existingValue holding the target
            // IDiffable.
            var original = (IDiffable)existingValue;
            original.LoadDiff(jObject);

            return original;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var input = value as IDiffable;

            // A value that is not an IDiffable writes nothing.
            if (input != null)
            {
                var output = input.SaveDiff();
                output.WriteTo(writer);
            }
        }
    }
}
