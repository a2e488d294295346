/*
 * Models the plugin manifest JSON file, which Newtonsoft.Json fills through settable properties.
 * ContainsManifest detects a plugin directory by checking for the file. ReadFrom deserializes the
 * file and then resolves the icon path against the plugin directory.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;

#pragma warning disable CS0649

namespace Zenmevel.FileAppPlugin.Host {
    [Serializable]
    public class Manifest {
        private const string ManifestFileName = "ZenmevelPluginManifest.json";

        public int ManifestVersion { get; set; }

        public string Id { get; set; }

        public string PluginVersion { get; set; }

        public string DisplayName { get; set; }

        public string[] Authors { get; set; }

        /// <summary>
        /// "A" and "B" give "A, B". Authors must be set, because string.Join throws on a null
        /// array.
        /// </summary>
        [JsonIgnore]
        public string FormattedAuthors => string.Join(", ", Authors);

        public string Description { get; set; }

        public string Homepage { get; set; }
        public string Icon { get; set; }

        /// <summary>
        /// Not read from JSON; only ReadFrom sets it.
        /// </summary>
        [JsonIgnore]
        public string IconAbsolutePath { get; private set; }

        public string Api { get; set; }

        public int ApiVersion { get; set; }

        public string Entry { get; set; }

        public static bool ContainsManifest(string directory) {
            return File.Exists(Path.Combine(directory, ManifestFileName));
        }
        
        public static Manifest ReadFrom(string pluginDirectory) {
            // Read failures surface as IOException. JSON of null yields a null manifest, which is
            // returned unchanged.
            var manifest = JsonConvert.DeserializeObject<Manifest>(File.ReadAllText(Path.Combine(pluginDirectory, ManifestFileName)));
            if (manifest == null) {
                return null;
            }

            // A null or rooted Icon is kept as is. A relative one such as "icon.png" is joined to
            // the full path of the plugin directory.
            manifest.IconAbsolutePath = manifest.Icon == null || Path.IsPathRooted(manifest.Icon)
                ? manifest.Icon
                : Path.Combine(Path.GetFullPath(pluginDirectory), manifest.Icon);

            return manifest;
        }
    }
}
