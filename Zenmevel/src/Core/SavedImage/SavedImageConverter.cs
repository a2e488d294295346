/*
 * Reads JSON into an ISavedImage by first choosing a concrete class from the object's keys and
 * then filling that instance's properties. Writing is switched off, so the serializer writes these
 * objects with its default handling.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenmevel.Core.SavedImage
{
	public class SavedImageConverter : JsonConverter
	{
		public override bool CanWrite => false;

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// A JSON null becomes a null image, and no instance is created.
			if (reader.TokenType == JsonToken.Null)
				return null;
			JObject json = JObject.Load(reader);
			ISavedImage image = InitializeImage(json);
			// Populate copies the matching JSON properties onto the instance chosen above.
			serializer.Populate(json.CreateReader(), image);
			return image;
		}

		public override bool CanConvert(Type objectType)
		{
			return typeof(ISavedImage).IsAssignableFrom(objectType);
		}

		private ISavedImage InitializeImage(JObject json)
		{
			// If the resource-named key is present, the result is a PathSavedImage. Any other
			// object, including an empty one, becomes a DataSavedImage.
			if(json.ContainsKey(StringResources.GetString(6193)))
				return new PathSavedImage();
			return new DataSavedImage();
		}
	}
}
