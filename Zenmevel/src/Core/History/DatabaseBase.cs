using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using NLog;

namespace Zenmevel.Core.History
{
    /// <summary>
    /// A list of items kept in one JSON file of the form {"data":[...]}.
    /// A missing or unreadable file starts an empty list.
    /// </summary>
    abstract class DatabaseBase<T>
    {
        static readonly ILogger Log = LogManager.GetCurrentClassLogger();

        protected DatabaseBase(string path)
        {
            Path = path;
            Data = Load(path);
        }

        public string Path { get; }

        public List<T> Data { get; }

        public void Flush()
        {
            try
            {
                var folder = System.IO.Path.GetDirectoryName(Path);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);

                var tempPath = Path + ".tmp";
                File.WriteAllText(tempPath, JsonConvert.SerializeObject(new Container { Data = Data }));
                if (File.Exists(Path))
                    File.Delete(Path);
                File.Move(tempPath, Path);
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to save {0}", Path);
            }
        }

        static List<T> Load(string path)
        {
            try
            {
                if (File.Exists(path))
                    return JsonConvert.DeserializeObject<Container>(File.ReadAllText(path))?.Data ?? new List<T>();
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to load {0}", path);
            }

            return new List<T>();
        }

        sealed class Container
        {
            [JsonProperty("data")]
            public List<T> Data { get; set; }
        }
    }
}
