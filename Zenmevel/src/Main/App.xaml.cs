/*
 * The program's start: builds the Autofac container from the program's modules, starts the
 * services in order, and on exit saves the settings and disposes the container.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using NLog;
using Zenmevel.Core;
using Zenmevel.Core.Commands;
using Zenmevel.Core.HookedWindows.Implementations;
using Zenmevel.Core.Hotkey;
using Zenmevel.Core.Launcher;
using Zenmevel.Core.Modules;
using Zenmevel.Core.ExternalApi;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.Hook;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.Settings;
using Zenmevel.Core.Settings.Zenmevel5;
using Zenmevel.Views.Themes;
using Zenmevel.Views.Utils;

namespace Zenmevel.Main
{
    public partial class App : Application
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private IContainer _container;
        private IDisposable _logging;

        internal static IContainer BuildContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<CoreServicesModule>();
            builder.RegisterModule<CommandModule>();
            builder.RegisterModule<OptionsPagesModule>();
            builder.RegisterModule<HookedWindowsModule>();
            builder.RegisterModule<MainModule>();
            return builder.Build();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _logging = LoggingSetup.Configure(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenmevel", "Logs", "Zenmevel.log"),
                Environment.GetEnvironmentVariable("SENTRY_DSN"));
            _container = BuildContainer();
            _container.Resolve<SettingsFileManager>().Load();
            _container.Resolve<Zenmevel5Settings>().Import();
            // The helper program and its service are a host that is not part of this source: without them the start goes on.
            TryStart(() => _container.Resolve<ZenmevelServiceClient>().Connect(), "helper service");
            // Indexes the drives (volume handles through the service client) and the custom folders of FileSearchSettings; the HTTP API follows its settings.
            _ = _container.Resolve<FileSearchEngine>().StartAsync();
            _ = _container.Resolve<ExternalHttpApiService>().ApplySettingsAsync();
            TryStart(() => _container.Resolve<HookClient>().Initialize(), "hook client");
            _ = _container.Resolve<PluginLoader>().LoadPluginsAsync();
            // The window sessions follow the foreground window from the first event on.
            _container.Resolve<HookedWindowManager>();
            _container.Resolve<TotalCommanderBridge>();
            _container.Resolve<ForegroundWindowMonitor>().Start();
            // Their constructors register the global hotkeys and the launcher's hooks.
            _container.Resolve<HotkeyManager>();
            _container.Resolve<LauncherPresenter>();
            var general = _container.Resolve<ZenmevelSettings>();
            ApplyColorPreset(general.ThemeColorPreset);
            general.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(ZenmevelSettings.ThemeColorPreset))
                    ApplyColorPreset(general.ThemeColorPreset);
            };
        }

        private static void TryStart(Action start, string part)
        {
            try
            {
                start();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "The {0} did not start; going on without it", part);
            }
        }

        /// <summary>Regenerates the theme palette (merged through Controls.xaml) for the chosen colour preset.</summary>
        private void ApplyColorPreset(ThemeColorPreset preset)
        {
            ThemePaletteResourceDictionary.CurrentColorPreset = preset;
            foreach (var palette in Resources.MergedDictionaries.SelectMany(d => d.MergedDictionaries).OfType<ThemePaletteResourceDictionary>())
                palette.ColorPreset = preset;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _container?.Resolve<SettingsFileManager>().Save();
            if (_container != null)
            {
                // Off the UI thread, so their continuations need no dispatcher while it waits.
                var httpApi = _container.Resolve<ExternalHttpApiService>();
                var engine = _container.Resolve<FileSearchEngine>();
                Task.Run(async () => { await httpApi.DisableServerAsync(); await engine.Shutdown(); }).Wait();
            }
            _container?.Dispose();
            _logging?.Dispose();
            base.OnExit(e);
        }
    }
}
