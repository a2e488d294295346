/*
 * Registers the application's core services with the Autofac container: localization, analytics,
 * search, hooking, settings, recommendations, Gety handoff, launcher and history. Most services
 * are single instances, and several are exposed under more than one service type so that all
 * consumers reach the same object. Paths from PathService are read once while the module loads and
 * passed in as string constructor parameters. HistoryToggle.Enabled, also read at load, decides
 * whether history services come from a HistoryManager or from SearchHistoryStore plus
 * HistoryPathDatabase.
 */
using System.Reflection;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Autofac.Core.Activators.Reflection;
using Zenmevel.Common;
using Zenmevel.Core.Actions;
using Zenmevel.Core.AutoUpdate;
using Zenmevel.Core.Commands;
using Zenmevel.Core.ExternalApi;
using Zenmevel.Core.Gety;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.Extension;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.FileSearchWindow;
using Zenmevel.Core.Hook;
using Zenmevel.Core.History;
using Zenmevel.Core.History.Ledger;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Hotkey;
using Zenmevel.Core.Launcher;
using Zenmevel.Core.Menus;
using Zenmevel.Core.Pro;
using Zenmevel.Core.Recommendations;
using Zenmevel.Core.Recommendations.Sources;
using Zenmevel.Core.Services;
using Zenmevel.Core.Settings;
using Zenmevel.Core.Settings.Zenmevel5;
using Zenmevel.Core.PathRules;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;
using Zenmevel.Core.WebSearch;
using Zenmevel.FileAppPlugin;
using Zenmevel.Localization;
using Zenmevel.Views.ViewModels;
using HotkeyRegistrar = Zenmevel.Core.Services.HotkeyRegistrar;
using Module = Autofac.Module;

namespace Zenmevel.Core.Modules
{
    internal class CoreServicesModule : Module
    {
        /// <summary>
        /// Registrations here only describe how to build services, and apart from
        /// TranslationSource.Instance nothing is created until first resolved; the PathService
        /// lookups and the HistoryToggle check, however, run during Load itself.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // localization
            builder.RegisterInstance(TranslationSource.Instance).As<ILanguageChanged>();

            // analytics
            builder.RegisterType<RudderAnalyticsClient>().SingleInstance().As<IAnalyticsClient>();
            builder.RegisterType<AnalyticsTracker>().AsSelf().SingleInstance();
            // TrackingEventForwarder and TrackingEventHub are separate singletons, so resolving
            // ITrackingEventListener and ITrackingEventHub gives two different objects.
            builder.RegisterType<TrackingEventForwarder>().SingleInstance().As<ITrackingEventListener>();
            builder.RegisterType<TrackingEventHub>().SingleInstance().As<ITrackingEventHub>();
            
            // search area
            builder.RegisterType<SearchBarFactory>().As<ISearchViewModel>();
            // These factories have no lifetime set, so Autofac builds a fresh instance on every
            // resolve, whether SearchModeFactory is asked for by its own type or as
            // ISearchServices.
            builder.RegisterType<FixedSearchBarFactory>().As<ISearchBarFactory>();
            builder.RegisterType<SearchModeFactory>().AsSelf().As<ISearchServices>();

            // hotkey
            builder.RegisterType<HotkeyManager>().SingleInstance();

            // services
            builder.RegisterType<ZenmevelServiceClient>().SingleInstance();
            // Each delegate is bound to a method of the single ZenmevelServiceClient, so every
            // caller of CreateFileDelegate or CreateRemoteFileDelegate goes through that shared
            // client; the lambdas run only once because the delegate registrations are single
            // instances.
            builder.Register<CreateFileDelegate>(c => c.Resolve<ZenmevelServiceClient>().CreateFileHandle).SingleInstance();
            builder.Register<CreateRemoteFileDelegate>(c => c.Resolve<ZenmevelServiceClient>().OpenFileInProcess)
                .SingleInstance();

            // file search.
            builder.RegisterType<FileSearchEngine>()
                .WithParameter(new TypedParameter(typeof(string), PathService.Get(PathType.DiskIndexFile)))
                .As<IEngineTestService>()
                .AsSelf()
                .SingleInstance();
            builder.RegisterType<SearchApiAdapter>().As<ISearchResultsSource>().SingleInstance();
            builder.RegisterType<SearchHandler>().SingleInstance();
            // The HTTP API host is reachable only through IExternalHttpApi, while
            // ExternalHttpApiService is resolved by its concrete type.
            builder.RegisterType<HttpApiServerHost>().As<IExternalHttpApi>().SingleInstance();
            builder.RegisterType<ExternalHttpApiService>().SingleInstance();

            // hook service
            builder.RegisterType<HookClient>().AsSelf().SingleInstance();
            builder.RegisterType<PluginLoader>().SingleInstance();

            builder.RegisterType<ForegroundWindowMonitor>().SingleInstance();

            builder.RegisterType<HookedWindowManager>().SingleInstance();
            builder.RegisterType<HookedWindowFactory>().SingleInstance();
            builder.RegisterType<SharedWindowState>().SingleInstance();
            // AppConfigSettings is one object under both its own type and ISaveSetting, so code
            // holding the concrete type and code enumerating ISaveSetting see the same instance.
            builder.RegisterType<AppConfigSettings>().SingleInstance().AsSelf()
                .As<ISaveSetting>();

            builder.RegisterType<HotkeyRegistrar>().SingleInstance();
            builder.RegisterType<InstalledAppsProvider>().SingleInstance();

            builder.RegisterType<AutoUpdater>().SingleInstance();
            // ProService is also the IProBadgeViewModel, and both resolve to the one instance;
            // NonPublicConstructorFinder chooses its constructor.
            builder.RegisterType<ProService>().AsSelf().As<IProBadgeViewModel>()
                .FindConstructorsWith(new NonPublicConstructorFinder()).SingleInstance();

            // Zenmevel5Settings has no lifetime set, so each resolve creates a new object, unlike
            // the settings singletons below.
            builder.RegisterType<Zenmevel5Settings>();
            // Every settings type registered As<ISaveSetting> joins one collection, so resolving
            // IEnumerable<ISaveSetting> returns all of them, each the same singleton that is also
            // reachable by its concrete type.
            builder.RegisterType<MenuSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<FileSearchSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<FileSearchWindowSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<CommandListSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<WebSearchSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<ActionRegistry>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<ExtensionHost>().SingleInstance();
            builder.RegisterType<AutoUpdateSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<ZenmevelSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            builder.RegisterType<RecommendationSettings>().AsSelf().As<ISaveSetting>()
                .SingleInstance();
            builder.RegisterType<PathRuleService>().SingleInstance();

            builder.RegisterType<RecommendationService>().As<IRecommendationRanker>().SingleInstance();
            // The two factory lambdas register HistoryRecommendationSource variants as
            // IRecommendationProvider, which gives three providers once WindowsRecentSource is
            // added. The lambdas run on first resolve, so IHistoryPathDatabase comes from
            // whichever history branch is registered further down.
            builder
                .Register(c =>
                    HistoryRecommendationSource.Zenmevel(c.Resolve<IHistoryPathDatabase>()))
                .As<IRecommendationProvider>()
                .SingleInstance();
            builder
                .Register(c =>
                    HistoryRecommendationSource.CreateFrequent(
                        c.Resolve<IHistoryPathDatabase>()))
                .As<IRecommendationProvider>()
                .SingleInstance();
            builder.RegisterType<WindowsRecentSource>().As<IRecommendationProvider>().SingleInstance();
            // The candidate sources form a separate IRecommendationCandidate collection of four
            // entries.
            builder.RegisterType<DownloadsRecommendationSource>().As<IRecommendationCandidate>().SingleInstance();
            builder.RegisterType<DesktopRecommendationSource>().As<IRecommendationCandidate>().SingleInstance();
            builder.RegisterType<ProjectRootsSource>().As<IRecommendationCandidate>().SingleInstance();
            builder.RegisterType<DocumentFoldersSource>().As<IRecommendationCandidate>().SingleInstance();
            builder.RegisterType<RecommendationEngine>().SingleInstance();
            builder.RegisterType<GetyIntegrationService>().SingleInstance();
            // The gate is built by hand from the shared ZenmevelSettings and SettingsFileManager
            // singletons.
            builder.Register(c => new GetyHandoffGate(c.Resolve<ZenmevelSettings>(), c.Resolve<SettingsFileManager>()))
                .SingleInstance();
            builder.RegisterType<GetyRepeatedMissTracker>().SingleInstance();
            builder.RegisterType<GetyCliClient>().SingleInstance();
            // ShellOpener has no lifetime set, so its two Resolve calls hand the provider two
            // separate instances. HistoryPathDatabase is resolved by its concrete type, so the
            // provider gets that database even when HistoryManager backs IHistoryPathDatabase.
            builder.Register(c => new GetyZeroResultsHandoffProvider(
                    c.Resolve<GetyIntegrationService>(),
                    c.Resolve<GetyHandoffGate>(),
                    c.Resolve<GetyRepeatedMissTracker>(),
                    c.Resolve<GetyCliClient>(),
                    c.Resolve<ZenmevelSettings>(),
                    c.Resolve<SettingsFileManager>(),
                    c.Resolve<ITrackingEventHub>(),
                    c.Resolve<ShellOpener>(),
                    c.Resolve<ShellOpener>(),
                    c.Resolve<HistoryPathDatabase>()))
                .SingleInstance();
            builder.RegisterType<UrlSchemaService>().SingleInstance();
            builder.RegisterType<InternalNamedPipeService>().SingleInstance();
            // TypedParameter supplies the preferences path to the constructor's string parameter;
            // the path is computed once here, when the module loads, not on each resolve.
            builder.RegisterType<SettingsFileManager>()
                .WithParameter(new TypedParameter(typeof(string), PathService.Get(PathType.Preferences))).AsSelf()
                .SingleInstance();
            // CommandViewModelFactory is handed out as CommandCatalog, with a new instance on each
            // resolve.
            builder.RegisterType<CommandViewModelFactory>().As<CommandCatalog>();
            builder.RegisterType<PopupMenuBuilder>();
            builder.RegisterType<LauncherViewModelFactory>().SingleInstance();
            builder.RegisterType<LauncherFooterViewModel>();
            builder.RegisterType<LauncherFooterUpgradeViewModel>().SingleInstance();
            builder.RegisterType<LauncherFooterHintRotation>().SingleInstance();
            // LauncherPresenter is one object under three services, so extensions registered
            // through ISearchExtensionRegistrar reach the same presenter that serves
            // IMainWindowPresenter.
            builder.RegisterType<LauncherPresenter>()
                .As<ISearchExtensionRegistrar>()
                .As<IMainWindowPresenter>()
                .AsSelf()
                .SingleInstance();
            builder.RegisterType<SearchBarViewModelFactory>().SingleInstance();
            builder.RegisterType<ExtensionSettings>().AsSelf().As<ISaveSetting>().SingleInstance();
            // With no lifetime set, each resolve of ShellOpener yields a new instance.
            builder.RegisterType<ShellOpener>();
            builder.RegisterType<PathSearchItemFactory>().SingleInstance();
            // This database is registered in both branches below. In the disabled branch it also
            // backs IHistoryPathDatabase and IDeadPathReporter; in the enabled branch
            // HistoryManager is given the same PathHistory path.
            builder.RegisterType<HistoryPathDatabase>()
                .WithParameter(new TypedParameter(typeof(string), PathService.Get(PathType.PathHistory)))
                .AsSelf()
                .SingleInstance();

            // The toggle is read once while the module loads, so changing it later does not change
            // which history services the container serves.
            if (HistoryToggle.Enabled)
            {
                // history
                builder.Register(c =>
                    {
                        // The manager is created and Initialize is called inside the factory, so
                        // every consumer receives an already initialized instance; SingleInstance
                        // makes the lambda run only once.
                        var manager = new HistoryManager(
                            PathService.Get(PathType.HistoryFolder),
                            PathService.Get(PathType.SearchHistory),
                            PathService.Get(PathType.PathHistory),
                            c.Resolve<PathRuleService>());
                        manager.Initialize();
                        return manager;
                    })
                    .As<IHistoryAccessStore>()
                    .As<IRecentNameLoader>()
                    .As<IHistoryPathDatabase>()
                    .As<IDeadPathReporter>()
                    .AsSelf()
                    .SingleInstance();
                // ExternallyOwned stops the container from disposing the ledger, and with no
                // lifetime set, each resolve reads the Ledger property of the single manager
                // again.
                builder.Register(c => c.Resolve<HistoryManager>().Ledger)
                    .ExternallyOwned();
            }
            else
            {
                // Without the history manager, SearchHistoryStore covers the access store and
                // recent-name services, using the search history path.
                builder.RegisterType<SearchHistoryStore>()
                    .WithParameter(new TypedParameter(typeof(string), PathService.Get(PathType.SearchHistory)))
                    .As<IHistoryAccessStore>()
                    .As<IRecentNameLoader>()
                    .SingleInstance();
                // Forwarding to the HistoryPathDatabase singleton makes IHistoryPathDatabase and
                // IDeadPathReporter the same object as the concrete registration above.
                builder.Register(c => c.Resolve<HistoryPathDatabase>())
                    .As<IHistoryPathDatabase>()
                    .As<IDeadPathReporter>()
                    .SingleInstance();
            }

            // SearchHistoryRecorder has no lifetime set, so each IResultReporter resolve gets a
            // new recorder, while HistoryRecorder is shared.
            builder.RegisterType<SearchHistoryRecorder>()
                .As<IResultReporter>()
                .AsSelf();
            builder.RegisterType<HistoryRecorder>().SingleInstance();

            // ExternallyOwned means the container never disposes these view models, so whoever
            // resolves one must dispose it; a new one is created on each resolve.
            builder.RegisterType<FileSearchWindowVM>()
                .FindConstructorsWith(new NonPublicConstructorFinder())
                .ExternallyOwned();
        }
    }
}
