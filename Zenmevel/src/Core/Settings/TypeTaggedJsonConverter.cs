/*
 * Serializes objects assignable to T with a short "$type" tag taken from each registered type's
 * ExtraJsonInfoAttribute, and reads them back by looking that tag up. Writing goes through a
 * separate serializer that emits full .NET type names. ReplaceTypeInfo then walks the resulting
 * tree, swapping those names for the registered tags and pruning properties whose values match a
 * default instance from DefaultValueFactory. Reading requires the tag, creates the mapped type
 * with its parameterless constructor and populates it, so pruned properties keep the new
 * instance's values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Reflection;
using System.IO;

namespace Zenmevel.Core.Settings
{
    /// <summary>
    /// Used for serializing polymorphic types with Json.NET.
    /// </summary>
    class TypeTaggedJsonConverter<T> : JsonConverter
    {
        private const string TypeKey = "$type";
        private const string CustomTypeKey = "$customType";
        private readonly Dictionary<string, Type> typesByName;
        private readonly Dictionary<Type, string> namesByType;

        public TypeTaggedJsonConverter(params Type[] targetTypes)
        {
            var typeToKeyValues = targetTypes.Select(type =>
            {
                // The lookup includes inherited attributes; a type without one, or with a null
                // TypeName, stops construction with ArgumentException.
                var customTypeName = ((ExtraJsonInfoAttribute)type.GetCustomAttributes(typeof(ExtraJsonInfoAttribute), true).FirstOrDefault())?.TypeName;

                if (customTypeName == null)
                {
                    throw new ArgumentException($"'{type}' must have 'SettingScopeAttribute' or 'ExtraJsonInfoAttribute'");
                }

                return new Tuple<string, Type>(customTypeName, type);
            }).ToList();

            // ToDictionary throws on a duplicate key, so each tag and each type can be registered
            // only once.
            this.typesByName = typeToKeyValues.ToDictionary(pair => pair.Item1, pair => pair.Item2);
            this.namesByType = typeToKeyValues.ToDictionary(pair => pair.Item2, pair => pair.Item1);
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            SerializeWithoutDefaults((T)value).WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jsonValue = JObject.Load(reader);
            object target = null;
            // A missing "$type" throws ArgumentException, and an unregistered tag makes the
            // dictionary lookup throw KeyNotFoundException.
            string targetTypeName = jsonValue[TypeKey]?.ToString();
            if (targetTypeName == null)
            {
                throw new ArgumentException();
            }

            target = Activator.CreateInstance(this.typesByName[targetTypeName]);
            serializer.Populate(jsonValue.CreateReader(), target);
            return target;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// Serialize to JObject and remove type information in it if the type is default.
        /// </summary>
        private JObject SerializeWithoutDefaults(T obj)
        {
            // TypeNameHandling.Objects tags every object in the tree, nested ones included, with
            // an assembly-qualified name that ReplaceTypeInfo passes to Type.GetType.
            var serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full
            });
            JObject jobj = JObject.FromObject(obj, serializer);
            ReplaceTypeInfo(jobj);
            return jobj;
        }

        private void ReplaceTypeInfo(JObject jsonObj)
        {
            var typeName = jsonObj[TypeKey];
            if (typeName != null)
            {
                var type = Type.GetType(typeName.ToString());
                jsonObj.Remove(TypeKey);
                // Objects of other types, and names that don't resolve, lose their $type without
                // getting a tag. A type assignable to T that wasn't passed to the constructor
                // makes the namesByType lookup throw.
                if (type != null && typeof(T).IsAssignableFrom(type))
                {
                    var typeKeyword = this.namesByType[type];
                    jsonObj[TypeKey] = typeKeyword;

                    // The default object is serialized without type names. A nested object that
                    // still carries its $type here therefore won't deep-equal its default, and is
                    // pruned property by property instead of removed whole.
                    JObject defaultObj = JObject.FromObject(DefaultValueFactory.CreateWithDefaults(type));
                    RemoveDefaultValues(jsonObj, defaultObj);
                }
                jsonObj.Remove(CustomTypeKey);
            }

            // Recursion runs after pruning, so it only visits what survived; the new tag is a
            // string and isn't descended into.
            foreach (var keyValuePair in jsonObj)
            {
                var item = keyValuePair.Value;
                if (item.Type == JTokenType.Object)
                {
                    ReplaceTypeInfo((JObject)item);
                }
                else if (item.Type == JTokenType.Array)
                {
                    foreach (var subItem in (JArray)item)
                    {
                        if (subItem.Type == JTokenType.Object)
                        {
                            ReplaceTypeInfo((JObject)subItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 删除所有属性值都与默认值相同的属性
        /// </summary>
        private static void RemoveDefaultValues(JObject obj, JObject defaultObj)
        {
            // Example: default {A:1,B:{C:2,D:3}} against {A:1,B:{C:2,D:4}} removes A, then
            // recurses into B and removes C, leaving {B:{D:4}}. Arrays are removed only when equal
            // as a whole, and keys absent from obj are left alone.
            foreach (var pair in defaultObj)
            {
                var jToken = obj[pair.Key];

                if (JToken.DeepEquals(jToken, pair.Value))
                {
                    obj.Remove(pair.Key);
                }
                else if (pair.Value.Type == JTokenType.Object)
                {
                    if (jToken is JObject jObj)
                    {
                        RemoveDefaultValues(jObj, (JObject)pair.Value);
                    }
                }
            }
        }
    }
}
