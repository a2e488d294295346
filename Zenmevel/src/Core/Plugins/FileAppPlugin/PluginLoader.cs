/*
 * Collects file-app plugin hosts. It creates one host for each hooked window description when
 * constructed, then adds hosts found in subfolders of a plugin directory when LoadPluginsAsync
 * runs. Disposing the loader disposes every collected host, both kinds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Zenmevel.Core.Hook;
using Zenmevel.Core.HookedWindows;
using Zenmevel.FileAppPlugin.Host;
using NLog;

namespace Zenmevel.Core.Plugins.FileAppPlugin
{
    /// <summary>
    /// 管理文件管理器的加载等。
    /// </summary>
    internal class PluginLoader : IDisposable
    {
        private static readonly ILogger logger = LogManager.GetCurrentClassLogger();

        public IEnumerable<HookFileAppPluginHost> Plugins => plugins;
        private List<HookFileAppPluginHost> plugins;
        private HookClient hooks;
        private readonly string path;

        /// <summary>
        /// By default the plugin directory sits under the application's base directory.
        /// </summary>
        public PluginLoader(HookClient hooks, IEnumerable<IHookedWindowInfo> providers)
            : this(hooks, providers, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringResources.GetString(8198)))
        {
        }

        internal PluginLoader(HookClient hooks, IEnumerable<IHookedWindowInfo> providers, string path)
        {
            this.hooks = hooks;
            this.path = path;

            // ToList enumerates the providers once and gives a mutable list that LoadPluginsAsync
            // appends to.
            plugins = providers.Select(CreateHost).ToList();
        }

        private HookFileAppPluginHost CreateHost(IHookedWindowInfo provider)
        {
            return new HookFileAppPluginHost(provider, hooks);
        }

        /// <summary>
        /// 加载插件。
        /// </summary>
        public async Task LoadPluginsAsync()
        {
            // A missing plugin directory is treated as normal: it is logged at debug level and no
            // plugins are added.
            if (!Directory.Exists(path))
            {
                logger.Debug(StringResources.GetString(8287) + path);
                return;
            }

            foreach (var folder in Directory.EnumerateDirectories(path))
            {
                try
                {
                    // The factory supplies a bare host for the folder's plugin to initialize. A
                    // null result means the folder produced nothing and is skipped.
                    var instance = await FileAppPluginHostBase.LoadPluginFrom(folder, CreateEmptyHost);
                    if (instance != null)
                    {
                        plugins.Add(instance);
                    }
                }
                catch (System.Exception e)
                {
                    // A failing folder is logged with its path and skipped, so the remaining
                    // folders still load.
                    logger.Error(e, StringResources.GetString(8587) + folder);
                }
            }
        }

        private HookFileAppPluginHost CreateEmptyHost()
        {
            return new HookFileAppPluginHost(hooks);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Hosts loaded from disk are in the same list, so they are disposed here too.
            foreach (var provider in Plugins)
            {
                provider.Dispose();
            }
        }
    }
}
