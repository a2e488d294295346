/*
 * Holds an image stored as a string in Data, serializable and exposed through the ISavedImage
 * members.
 */
using Zenmevel.Common;
using Zenmevel.Views.Icons;
using Newtonsoft.Json;

namespace Zenmevel.Core.SavedImage
{
	[global::System.Serializable]
	public class DataSavedImage : ISavedImage
	{
		public string Data { get; set; }

		public string TypeName => StringResources.GetString(8171);

		public IIcon Load()
		{
			return null;
		}
	}
}
