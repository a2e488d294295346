/*
 * Loads a plugin from a directory: reads its manifest, loads the entry assembly and finds exported
 * types for the plugin, window and tab interfaces. It then records which top-level namespace
 * interfaces each type implements and creates the plugin instance. These are handed to a host made
 * by the caller's factory. Initialize stores them, builds a logger named after the manifest id and
 * then calls the plugin's own Initialize with the host. On failure the host is disposed, which
 * disposes the plugin if it is disposable. Subclasses supply the window-message operations.
 */
using Microsoft.Extensions.Logging;
using NLog;
using NLog.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Zenmevel.FileAppPlugin.Host {
    public abstract class FileAppPluginHostBase : IFileAppPluginHost, IDisposable {
        /// <summary>
        /// Used only while loading, before any per-plugin Logger exists.
        /// </summary>
        private static readonly NLog.ILogger LoadLogger = LogManager.GetCurrentClassLogger();

        public Manifest Manifest { get; private set; }

        public FileAppPluginFeatures Features { get; private set; }

        public IFileAppPlugin Plugin { get; private set; }

        public Microsoft.Extensions.Logging.ILogger Logger { get; private set; }

        public static bool IsPluginDirectory(string directory) {
            return Manifest.ContainsManifest(directory);
        }

        /// <summary>
        /// Returns null on an IOException while reading the manifest, an Api other than
        /// "NetFramework", a missing implementing type, or a false result from plugin
        /// initialization. Exceptions thrown during initialization propagate after the host is
        /// disposed.
        /// </summary>
        public static async Task<T> LoadPluginFrom<T>(string directory, Func<T> hostFactory) where T : FileAppPluginHostBase {
            Manifest manifest;
            try {
                manifest = Manifest.ReadFrom(directory);
            }
            catch (IOException e) {
                LoadLogger.Error(e, "Failed to read the manifest file");
                return default(T);
            }

            // The null-conditional sends a manifest that deserialized to null to the invalid-API
            // error below.
            if (manifest?.Api == "NetFramework") {
                // Entry is resolved relative to the plugin directory.
                var assembly = Assembly.LoadFrom(Path.Combine(directory, manifest.Entry));
                Type pluginType = null;
                Type windowType = null;
                Type tabType = null;
                // Each type counts only for the first interface it matches, checked in the order
                // plugin, window, tab. If several types match the same interface, the last one
                // enumerated is kept.
                foreach (var type in assembly.GetExportedTypes()) {
                    if (typeof(IFileAppPlugin).IsAssignableFrom(type) && !type.Equals(typeof(IFileAppPlugin))) {
                        pluginType = type;
                        continue;
                    }

                    if (typeof(IFileWindow).IsAssignableFrom(type) && !type.Equals(typeof(IFileWindow))) {
                        windowType = type;
                        continue;
                    }

                    if (typeof(IFileTab).IsAssignableFrom(type) && !type.Equals(typeof(IFileTab))) {
                        tabType = type;
                        continue;
                    }
                }

                if (pluginType == null || windowType == null || tabType == null) {
                    LoadLogger.Error("Failed to find a class implementing IFileAppPlugin, IFileWindow or IFileTab");
                    return default(T);
                }

                // Keys are the simple interface names that FileAppPluginFeatures looks up.
                var pluginInterfaces = new Dictionary<string, string[]> {
                    { nameof(IFileAppPlugin), GetPluginInterfaces(pluginType) },
                    { nameof(IFileWindow), GetPluginInterfaces(windowType) },
                    { nameof(IFileTab), GetPluginInterfaces(tabType) }
                };
                var features = new FileAppPluginFeatures(pluginInterfaces);
                
                LoadLogger.Trace("Begin initializing plugin");
                var host = hostFactory();
                var plugin = (IFileAppPlugin) assembly.CreateInstance(pluginType.FullName);

                try {
                    // On a false result the plugin is disposed through the host before null is
                    // returned.
                    if (!await host.Initialize(manifest, features, plugin)) {
                        host.Dispose();
                        return default(T);
                    }
                }
                catch {
                    host.Dispose();
                    throw;
                }

                return host;
            }

            LoadLogger.Error("Plugin does not provide a valid API. Manifest may contain an error.");
            return default(T);
        }

        /// <summary>
        /// Keeps only interfaces declared directly in the Zenmevel.FileAppPlugin namespace. The
        /// prefix is 23 characters long, so the last dot must be at index 22.
        /// "Zenmevel.FileAppPlugin.IOpenFolder" passes as "IOpenFolder", while an interface in a
        /// sub-namespace such as Host has a later last dot and is dropped.
        /// </summary>
        private static string[] GetPluginInterfaces(Type type) {
            return type.GetInterfaces()
                .Where(i => i.FullName.StartsWith("Zenmevel.FileAppPlugin.") &&
                            (i.FullName.LastIndexOf('.') == "Zenmevel.FileAppPlugin.".Length - 1))
                .Select(i => i.Name)
                .ToArray();
        }

        /// <summary>
        /// Properties are set before the plugin's Initialize runs, so the plugin can read Manifest,
        /// Features and Logger from the host it receives. The logger category is
        /// "Zenmevel.FileAppPlugin." followed by the manifest Id.
        /// </summary>
        public async Task<bool> Initialize(Manifest manifest, FileAppPluginFeatures features, IFileAppPlugin plugin) {
            Manifest = manifest;
            Features = features;
            Plugin = plugin;
            Logger = new NLogLoggerFactory()
                .CreateLogger($@"Zenmevel.FileAppPlugin.{manifest.Id}");

            return await Plugin.Initialize(this);
        }

        /// <summary>
        /// Disposes only the plugin, and only when it implements IDisposable.
        /// </summary>
        public void Dispose() {
            if (Plugin is IDisposable disposable) {
                disposable.Dispose();
            }
        }

        public abstract nint SendCopyData(nint hWnd, nint sourceWindow, nint dwData, byte[] data, uint dataSize, uint timeout = 0);
        public abstract nint SendMessage(nint hWnd, uint msg, nint wParam, nint lParam);
        public abstract nint SendMessage(nint hWnd, uint msg, nint wParam, byte[] lParam);
        public abstract bool PostMessage(nint hWnd, uint msg, nint wParam, nint lParam);
    }
}
