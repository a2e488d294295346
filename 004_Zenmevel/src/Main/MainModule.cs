/*
 * Registers the Main/ implementers of the window, menu, dialog and options factories that the
 * Core services ask for.
 */
using Autofac;
using Zenmevel.Common;
using Zenmevel.Core.Actions;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Menus;
using Zenmevel.Core.Settings.Zenmevel5;
using Zenmevel.Core;
using Zenmevel.Core.ExternalApi;
using Zenmevel.Core.Extension;
using Zenmevel.Core.Hook;
using Zenmevel.Core.Launcher;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.FileSearchWindow;
using Zenmevel.Core.Gety;
using Zenmevel.Core.Settings;
using Zenmevel.Core.WebSearch;
using Zenmevel.Core.Interfaces;
using Zenmevel.Core.OptionsWindow;
using Zenmevel.Core.Recommendations;
using Zenmevel.Core.Services;
using Zenmevel.Core.ViewModels;
using Zenmevel.Main.Options;

namespace Zenmevel.Main
{
    internal class MainModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // Settings sections and their file, as CoreServicesModule registers them; they move
            // there once that module compiles.
            builder.RegisterType<FileSearchSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<FileSearchWindowSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<WebSearchSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<ZenmevelSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<MenuSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<CommandListSettings>().AsSelf().SingleInstance();
            builder.Register<ISaveSetting>(c => c.Resolve<CommandListSettings>());
            builder.RegisterType<ActionRegistry>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<RecommendationSettings>().AsSelf().SingleInstance();
            builder.Register<ISaveSetting>(c => c.Resolve<RecommendationSettings>());
            builder.RegisterType<CommandViewModelFactory>().As<CommandCatalog>();
            builder.RegisterType<Zenmevel5Settings>();
            builder.RegisterType<SettingsFileManager>()
                .WithParameter(new TypedParameter(typeof(string), PathService.Get(PathType.Preferences))).AsSelf()
                .SingleInstance();
            builder.RegisterType<TrayNotification>().As<IShowNotification>().SingleInstance();
            // The hook service, as CoreServicesModule registers it.
            builder.RegisterType<ZenmevelServiceClient>().SingleInstance();
            builder.RegisterType<HookClient>().AsSelf().SingleInstance();
            builder.RegisterType<PluginLoader>().SingleInstance();
            builder.RegisterType<ForegroundWindowMonitor>().SingleInstance();
            builder.RegisterType<AppConfigSettings>().SingleInstance().AsSelf().As<ISaveSetting>();
            builder.Register<CreateRemoteFileDelegate>(c => c.Resolve<ZenmevelServiceClient>().OpenFileInProcess)
                .SingleInstance();
            // File search and the local HTTP search API, as CoreServicesModule registers them.
            builder.RegisterType<FileSearchEngine>()
                .WithParameter(new TypedParameter(typeof(string), PathService.Get(PathType.DiskIndexFile)))
                .As<IEngineTestService>()
                .AsSelf()
                .SingleInstance();
            builder.RegisterType<SearchApiAdapter>().As<ISearchResultsSource>().SingleInstance();
            builder.RegisterType<SearchHandler>().SingleInstance();
            builder.RegisterType<HttpApiServerHost>().As<IExternalHttpApi>().SingleInstance();
            builder.RegisterType<ExternalHttpApiService>().SingleInstance();
            // Launcher sources and extensions, as CoreServicesModule registers them.
            builder.RegisterType<InstalledAppsProvider>().SingleInstance();
            builder.RegisterType<ExtensionHost>().SingleInstance();
            builder.RegisterType<ExtensionSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            // Hooked windows and their search bars, as CoreServicesModule registers them.
            builder.RegisterType<WindowState2>().SingleInstance();
            builder.RegisterType<PathSearchItemFactory>().SingleInstance();
            builder.RegisterType<ShellOpener>();
            // The file search window, its view model (one per window) and the row openers.
            builder.RegisterType<FileSearchWindowVM>()
                .FindConstructorsWith(new Zenmevel.Core.Modules.NonPublicConstructorFinder())
                .ExternallyOwned();
            // Made by a lambda so that registering does not load the window types (a test builds this module without WPF).
            builder.Register<IFileSearchWindowFactory>(c => new Zenmevel.Main.FileSearchWindow.FileSearchWindowFactory(
                c.Resolve<System.Func<FileSearchWindowVM>>(), c.Resolve<FileSearchWindowSettings>(), c.Resolve<Zenmevel.Core.Analytics.ITrackingEventHub>())).SingleInstance();
            builder.Register<Zenmevel.Core.ViewModels.IDialogSearchWindowFactory>(c => new Zenmevel.Main.Views.DialogSearchWindowFactory()).SingleInstance();
            // The file-manager bar shows the same search bar window as the dialog bar.
            builder.Register<Zenmevel.Core.ViewModels.IFileManagerSearchWindowFactory>(c => new Zenmevel.Main.Views.DialogSearchWindowFactory()).SingleInstance();
            builder.Register<Zenmevel.Core.Launcher.ILauncherSearchWindowFactory>(c => new Zenmevel.Main.Views.LauncherSearchWindowFactory()).SingleInstance();
            builder.Register<Zenmevel.Core.Menus.ViewModels.IAddFavoriteDialogFactory>(c => new Zenmevel.Main.Views.AddFavoriteDialogFactory()).SingleInstance();
            builder.RegisterType<ShutdownApplication>().As<IShutdownApplication>().SingleInstance();
            builder.RegisterType<OptionsWindowViewFactory>().As<IOptionsWindowViewFactory>().SingleInstance();
            // Analytics and the content-search hand-off the options pages use, as CoreServicesModule registers them.
            builder.RegisterType<RudderAnalyticsClient>().SingleInstance().As<IAnalyticsClient>();
            builder.RegisterType<AnalyticsTracker>().AsSelf().SingleInstance();
            builder.RegisterType<TrackingEventForwarder>().SingleInstance().As<ITrackingEventListener>();
            builder.RegisterType<TrackingEventHub>().SingleInstance().As<ITrackingEventHub>();
            builder.RegisterType<GetyIntegrationService>().SingleInstance();
            builder.Register(c => new GetyHandoffGate(c.Resolve<ZenmevelSettings>(), c.Resolve<SettingsFileManager>()))
                .SingleInstance();
        }
    }
}
