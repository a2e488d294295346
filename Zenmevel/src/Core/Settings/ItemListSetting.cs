/*
 * Wraps a DefaultItemsList as a saveable settings section, storing only its diff under a single
 * JSON key and restoring that diff from a matching JObject.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Zenmevel.Core.Settings
{
	internal class ItemListSetting<T> : ISaveSetting
	{
		private const string sectionKey = "Items";

		public event EventHandler Changed;

		public ItemListSetting(string sectionName, DefaultItemsList<T, Guid> items)
		{
			SettingSectionName = sectionName;
			Items = items;
		}

		public string SettingSectionName { get; }

		public DefaultItemsList<T, Guid> Items { get; }

		public virtual void LoadSetting(JToken token)
		{
			// Input that is not an object, or that has no object under the key, is ignored and
			// Items stays unchanged.
			if (!(token is JObject obj) || !(obj[StringResources.GetString(1890)] is JObject itemsDiff))
			{
				return;
			}
			Items.LoadDiff(itemsDiff);
		}

		public virtual JToken SaveSetting()
		{
			JObject obj = new JObject();
			// Uses the same resource key that LoadSetting reads, so a saved section loads back.
			obj[StringResources.GetString(1890)] = Items.SaveDiff();
			return obj;
		}
	}
}
