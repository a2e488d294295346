using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Zenmevel.Core.Settings
{
    internal class JsonDiff
    {
        //Diffable JObjects
        public static JObject ComputeDiff(JObject OldObject, JObject NewObject)
        {
            // Clone Input, as we're modifying it.
            var NewDiff = (JObject)NewObject.DeepClone();

            // Loop through root fields in input.
            foreach (var Field in NewObject)
            {
                // Find the field by the same name in the existing object.
                var OldField = OldObject[Field.Key];

                //If both tokens are the same, remove diff token.
                if (JToken.DeepEquals(OldField, Field.Value))
                {
                    NewDiff.Remove(Field.Key);
                    continue;
                }

                // Type-Checks
                var OldIsObject = OldField?.Type == JTokenType.Object;
                var NewIsObject = Field.Value.Type == JTokenType.Object;

                // If both fields are objects, recurse inner.
                if (OldIsObject && NewIsObject)
                {
                    var JsonDiff = ComputeDiff((JObject)OldField, (JObject)Field.Value);
                    NewDiff[Field.Key] = JsonDiff;
                }
                // If only one of the fields is an object, save the new value to diff.
                else if (OldIsObject || NewIsObject)
                {
                    NewDiff[Field.Key] = Field.Value;
                }
            }

            return NewDiff;
        }

        //Diffable Objects
        public static JObject DiffObjects(object OldObject, object NewObject)
        {
            var serializer = JsonSerializer.CreateDefault();
            return DiffObjectsWithSerializers(OldObject, serializer, NewObject, serializer);
        }

        public static JObject DiffObjectsWithSerializers(
          object OldObject,
          JsonSerializer oldObjectSerializer,
          object NewObject,
          JsonSerializer newObjectSerializer)
        {
            var Old = JObject.FromObject(OldObject, oldObjectSerializer);
            var New = JObject.FromObject(NewObject, newObjectSerializer);

            return ComputeDiff(Old, New);
        }

        //Load Diff
        public static void PopulateObject(
          JObject diff,
          object target,
          JsonSerializer serializer = null)
        {
            using (var reader = new JTokenReader(diff))
            {
                if (serializer == null)
                    serializer = JsonSerializer.CreateDefault();
                serializer.Populate(reader, target);
            }
        }
    }
}
