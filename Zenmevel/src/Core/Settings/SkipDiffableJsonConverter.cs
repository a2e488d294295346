using Newtonsoft.Json;
using System;

namespace Zenmevel.Core.Settings
{
    /// <summary>
    /// Will not serialize any IDiffable object when it is not the root json property
    /// </summary>
    public class SkipDiffableJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(IDiffable).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteNull();
        }
    }
}
