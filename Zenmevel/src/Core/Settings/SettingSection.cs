using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenmevel.Core.Settings
{
    /// <summary>
    /// A settings section saved as the JSON difference between its values and a fresh
    /// <typeparamref name="T"/>; <see cref="IDiffable"/> members save their own difference.
    /// </summary>
    public abstract class SettingSection<T> : ISaveSetting, INotifyPropertyChanged where T : SettingSection<T>, new()
    {
        private static readonly JsonSerializer DefaultsSerializer =
            JsonSerializer.Create(new JsonSerializerSettings { Converters = { new SkipDiffableJsonConverter() } });

        private static readonly JsonSerializer ValuesSerializer =
            JsonSerializer.Create(new JsonSerializerSettings { Converters = { new DiffableJsonConverter() } });

        protected SettingSection() : this(typeof(T).Name)
        {
        }

        protected SettingSection(string sectionName)
        {
            SettingSectionName = sectionName;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler Changed;

        [JsonIgnore]
        public string SettingSectionName { get; }

        public void LoadSetting(JToken token)
        {
            if (token is JObject obj)
                JsonDiff.PopulateObject(obj, this, ValuesSerializer);
        }

        public JToken SaveSetting()
        {
            return JsonDiff.DiffObjectsWithSerializers(DefaultValueFactory.CreateWithDefaults<T>(), DefaultsSerializer, this, ValuesSerializer);
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The name RecommendationSettings calls for <see cref="OnPropertyChanged"/>.</summary>
        protected void RaisePropertyChanged(PropertyChangedEventArgs e) => OnPropertyChanged(e);
    }
}
