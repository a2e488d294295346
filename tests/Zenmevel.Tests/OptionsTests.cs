using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using Xunit;
using Zenmevel.Common;
using Zenmevel.Common.FolderIndex;
using Zenmevel.Core.Actions;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Commands.Implementations;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.HookedWindows.Implementations;
using Zenmevel.Core.Menus;
using Zenmevel.Core.Menus.Models;
using Zenmevel.Core.Modules;
using Zenmevel.Core.OptionsWindow;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.Recommendations;
using Zenmevel.Core.Services;
using Zenmevel.Core.Settings;
using Zenmevel.Core.WebSearch;

namespace Zenmevel.Tests
{
    // Sets PathService.DataFolder, as SettingsFileManagerTests does: the two run one after the other.
    [Collection("DataFolder")]
    public class OptionsWindowTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "zm-options-" + Guid.NewGuid().ToString("N"));
        private readonly ZenmevelSettings general = new ZenmevelSettings();
        private readonly FileSearchSettings fileSearch = new FileSearchSettings();
        private readonly WebSearchSettings webSearch = new WebSearchSettings();

        public OptionsWindowTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        private string FilePath => Path.Combine(folder, "Settings.json");

        private SettingsFileManager Manager(params ISaveSetting[] sections) => new SettingsFileManager(FilePath, sections);

        private OptionsWindowViewModel Window(params TopLevelOptionsPageViewModel[] pages) =>
            new OptionsWindowViewModel(pages, Manager(general, fileSearch, webSearch));

        [Fact]
        public void Apply_WritesEachPageSection_AndTheFileReadsBack()
        {
            var generalPage = new GeneralOptionsViewModel(general);
            var hotkeyPage = new HotkeyOptionsViewModel(general);
            var filePage = new FileSearchOptionsViewModel(fileSearch);
            var webPage = new WebSearchOptionsViewModel(webSearch);
            var window = Window(generalPage, hotkeyPage, filePage, webPage);
            var closed = 0;
            window.CloseRequested += () => closed++;

            generalPage.HttpApiPort = 4711;
            generalPage.OpenFolderPath = @"C:\Tools\fm.exe";
            hotkeyPage.Hotkeys[1].Hotkey = 0x246;
            hotkeyPage.DisableHotkeyForFullScreenApps = false;
            filePage.LowPriorityForSystemAndHiddenFiles = false;
            filePage.Filters[1].Keyword = "docs";
            webPage.AddWebsiteCommand.Execute(null);
            webPage.SelectedWebsite.Keyword = "gh";
            window.ApplyCommand.Execute(null);

            Assert.Equal(0, closed);
            Assert.Equal(4711, general.HttpApiPort);
            var general2 = new ZenmevelSettings();
            var fileSearch2 = new FileSearchSettings();
            var webSearch2 = new WebSearchSettings();
            Manager(general2, fileSearch2, webSearch2).Load();
            Assert.Equal(4711, general2.HttpApiPort);
            Assert.Equal(@"C:\Tools\fm.exe", general2.OpenFolderPath);
            Assert.Equal(0x246u, general2.ShowFileSearchWindowHotkey);
            Assert.False(general2.DisableHotkeyForFullScreenApps);
            Assert.False(fileSearch2.LowPriorityForSystemAndHiddenFiles);
            Assert.Equal("docs", fileSearch2.AllSearchFilters[1].Keyword);
            Assert.Equal("gh", webSearch2.Websites.Last().Keyword);

            window.OkCommand.Execute(null);
            Assert.Equal(1, closed);
        }

        [Fact]
        public void Cancel_LeavesSettingsAndFileUntouched()
        {
            var filePage = new FileSearchOptionsViewModel(fileSearch);
            var generalPage = new GeneralOptionsViewModel(general);
            var window = Window(generalPage, filePage);
            var closed = false;
            window.CloseRequested += () => closed = true;

            generalPage.EnableAnalytics = false;
            filePage.Filters[0].Name = "Changed";
            filePage.AddFilterCommand.Execute(null);
            window.CancelCommand.Execute(null);

            Assert.True(closed);
            Assert.True(general.EnableAnalytics);
            Assert.Equal("Folders", fileSearch.AllSearchFilters[0].Name);
            Assert.Equal(FileSearchSettings.GetDefaultFilters().Count, fileSearch.AllSearchFilters.Count);
            Assert.False(File.Exists(FilePath));
        }

        [Fact]
        public void StagedRemove_KeepsBuiltInFilters_AndRemovesOthersOnlyOnApply()
        {
            fileSearch.AllSearchFilters.Add(new SearchFilter { Name = "Mine", Keyword = "m" });
            var page = new FileSearchOptionsViewModel(fileSearch);
            IStagedOptionsItemRemover remover = page;

            page.SelectedFilter = page.Filters[0];
            remover.RemoveSelectedItem();
            Assert.Contains(page.Filters, f => f.Name == "Folders");

            page.SelectedFilter = page.Filters.Single(f => f.Name == "Mine");
            remover.RemoveSelectedItem();
            Assert.DoesNotContain(page.Filters, f => f.Name == "Mine");
            Assert.Contains(fileSearch.AllSearchFilters, f => f.Name == "Mine");

            Window(page).Apply(false);
            Assert.DoesNotContain(fileSearch.AllSearchFilters, f => f.Name == "Mine");
            var fileSearch2 = new FileSearchSettings();
            Manager(fileSearch2).Load();
            Assert.DoesNotContain(fileSearch2.AllSearchFilters, f => f.Name == "Mine");
        }

        [Fact]
        public void WebSearchRemove_DropsADefaultWebsite_WhichStaysGoneAfterReload()
        {
            var page = new WebSearchOptionsViewModel(webSearch);
            var removed = page.Websites[0];
            page.SelectedWebsite = removed;
            ((IStagedOptionsItemRemover)page).RemoveSelectedItem();
            Assert.Contains(webSearch.Websites, w => w.Id == removed.Id);

            Window(page).Apply(true);
            var webSearch2 = new WebSearchSettings();
            Manager(webSearch2).Load();
            Assert.DoesNotContain(webSearch2.Websites, w => w.Id == removed.Id);
        }

        [Fact]
        public void Apply_WritesTheCommandMenuIntegrationRecommendationAndIndexSections_AndTheyReadBack()
        {
            Guid notepadId = Guid.NewGuid(), mkdirId = Guid.NewGuid();
            CommandListSettings Commands() => CommandTests.Commands(
                new CustomCommand { Id = notepadId, Keyword = "np", Path = "notepad" },
                new BuiltinCommand { Id = mkdirId, Type = BuiltinCommandType.CreateFolder, Keyword = "mkdir" });
            var commands = Commands();
            var actions = new ActionRegistry();
            var menu = new MenuSettings();
            var apps = new AppConfigSettings();
            var recommendation = RecommendationTests.NewSettings();
            var catalog = new CommandViewModelFactory(new IBuiltinCommandHandler[] { new CreateFolderCommand(), new CopyPathCommand() });
            var loader = new PluginLoader(null, new IHookedWindowInfo[] { new TempFolderProvider() }, folder);
            var commandPage = new CommandOptionsViewModel(commands, catalog);
            var actionPage = new ActionsOptionsViewModel(actions, catalog);
            var favoritePage = new FavoritesOptionsViewModel(menu);
            var integrationPage = new IntegrationOptionsViewModel(apps, loader);
            var recommendationPage = new RecommendationOptionsViewModel(recommendation);
            var filePage = new FileSearchOptionsViewModel(fileSearch);
            var window = new OptionsWindowViewModel(
                new TopLevelOptionsPageViewModel[] { commandPage, actionPage, favoritePage, integrationPage, recommendationPage, filePage },
                Manager(commands, actions, menu, apps, fileSearch));

            commandPage.Commands.Single(c => c.Item.Id == notepadId).Item.Keyword = "pad";
            commandPage.SelectedCommand = commandPage.Commands.Single(c => c.Item.Id == mkdirId);
            commandPage.RemoveSelectedItem();
            commandPage.AddCommandCommand.Execute(null);
            ((CustomCommand)commandPage.SelectedCommand.Item).Path = "calc";
            Assert.Equal("np", commands.Commands[0].Keyword);
            actionPage.AddCommandCommand.Execute(null);
            actionPage.SelectedCommand.Item.Keyword = "run";
            favoritePage.AddFolderCommand.Execute(null);
            ((FavoriteFolderMenuItem)favoritePage.SelectedItem).Path = @"C:\Work";
            var tempApp = integrationPage.Apps.Single(a => a.TypeInternalName == loader.Plugins.Single().Manifest.Id);
            tempApp.Config.EnableMouseMiddleClick = false;
            recommendationPage.Enabled = false;
            recommendationPage.Sources[0].Enabled = false;
            recommendationPage.ExcludedFolders = "C:\\Private\r\n\r\nD:\\Old";
            filePage.CustomFolderIndexes.Add(new CustomFolderIndex { Path = @"E:\Data" });
            filePage.AddFolderIndexCommand.Execute(null);
            filePage.ExcludedDrives = "D:; F:";
            filePage.FolderPriorities.Add(new FolderPriority { Folder = @"C:\Temp", Priority = DiskSearchPriority.Ignored });
            filePage.AddFileNamePriorityCommand.Execute(null);
            filePage.FileNamePriorities[0].Regex = @"\.bak$";
            filePage.FileNamePriorities[0].Priority = DiskSearchPriority.Low;
            window.ApplyCommand.Execute(null);

            var commands2 = Commands();
            var actions2 = new ActionRegistry();
            var menu2 = new MenuSettings();
            var apps2 = new AppConfigSettings();
            var fileSearch2 = new FileSearchSettings();
            Manager(commands2, actions2, menu2, apps2, fileSearch2).Load();
            Assert.Equal(new[] { "pad", null }, commands2.Commands.Select(c => c.Keyword));
            Assert.Equal("calc", ((CustomCommand)commands2.Commands[1]).Path);
            Assert.Equal("run", actions2.Actions.Single().Keyword);
            Assert.Equal(@"C:\Work", ((FavoriteFolderMenuItem)menu2.FavoriteItems.Items.Last()).Path);
            Assert.Equal(menu.FavoriteItems.Items.Count, menu2.FavoriteItems.Items.Count);
            Assert.False(apps2.GetConfig(tempApp.TypeInternalName, null).EnableMouseMiddleClick);
            var recommendation2 = RecommendationTests.Reload(recommendation);
            Assert.False(recommendation2.Enabled);
            Assert.False(recommendation.RecentFiles.SourceItems[0].Enabled);
            Assert.True(recommendation.RecentFiles.SourceItems[1].Enabled);
            Assert.Equal(new[] { @"C:\Private", @"D:\Old" }, recommendation2.Exclusions.Folders);
            Assert.Equal(@"E:\Data", fileSearch2.CustomFolderIndexes.Single().Path);
            Assert.Equal(new[] { "D:", "F:" }, fileSearch2.DisabledNtfsVolumes);
            Assert.Equal(DiskSearchPriority.Ignored, fileSearch2.FolderPriorities.Single().Priority);
            Assert.Equal(DiskSearchPriority.Low, fileSearch2.FileNamePriorities.Single().Priority);
        }

        [Fact]
        public void IntegrationNavigate_ToAProgramPath_StartsFromItsPluginsConfig_AndSavesUnderTheLowerCasePath()
        {
            var apps = new AppConfigSettings();
            var loader = new PluginLoader(null, new IHookedWindowInfo[] { new TempFolderProvider(), new AddressBarProvider() }, folder);
            var type = loader.Plugins.Last().Manifest.Id;
            apps.TypeConfigs.Data[type] = new AppConfig { EnableInstantTypeSearch = false };
            var page = new IntegrationOptionsViewModel(apps, loader);
            var window = new OptionsWindowViewModel(new TopLevelOptionsPageViewModel[] { new AboutOptionsViewModel(), page }, Manager(apps));

            window.Navigate(typeof(IntegrationOptionsViewModel),
                new IntegrationOptionsViewModel.NavigationTarget { Path = @"C:\Tools\Commander.EXE", TypeInternalName = type });
            Assert.Same(page, window.SelectedPage);
            Assert.Equal(@"c:\tools\commander.exe", page.SelectedApp.Path);
            Assert.False(page.SelectedApp.Config.EnableInstantTypeSearch);
            page.SelectedApp.Config.Enabled = false;
            window.Navigate(typeof(IntegrationOptionsViewModel), new IntegrationOptionsViewModel.NavigationTarget { TypeInternalName = type });
            Assert.Null(page.SelectedApp.Path);
            Assert.Equal(type, page.SelectedApp.TypeInternalName);
            window.Apply(false);

            var apps2 = new AppConfigSettings();
            Manager(apps2).Load();
            Assert.False(apps2.GetConfig(type, @"C:\Tools\Commander.exe").Enabled);
            Assert.True(apps2.GetConfig(type, null).Enabled);
            Assert.False(apps2.GetConfig(type, null).EnableInstantTypeSearch);
        }

        [Fact]
        public void StartModules_ResolveThePresenterAndThePages()
        {
            PathService.DataFolder = folder;
            var builder = new ContainerBuilder();
            // The modules App.BuildContainer registers.
            builder.RegisterModule<Zenmevel.Core.Modules.CoreServicesModule>();
            builder.RegisterModule<Zenmevel.Core.Commands.CommandModule>();
            builder.RegisterModule<OptionsPagesModule>();
            builder.RegisterModule<HookedWindowsModule>();
            builder.RegisterModule<Zenmevel.Main.MainModule>();
            // Sections whose hotkey defaults need WPF's KeyInterop, which Mono leaves unimplemented, and
            // a plug-in list without the hook client and hook providers (their message window is WPF's).
            builder.RegisterInstance(CommandTests.Commands()).As<CommandListSettings>();
            builder.RegisterInstance(RecommendationTests.NewSettings()).As<RecommendationSettings>();
            // The settings file over the sections Mono can make (the start's own list holds the two above).
            builder.RegisterInstance(new SettingsFileManager(PathService.Get(PathType.Preferences), new ISaveSetting[] { new ZenmevelSettings() }));
            builder.RegisterInstance(new PluginLoader(null, new IHookedWindowInfo[] { new TempFolderProvider() }, folder)).ExternallyOwned();
            // The analytics tracker reads the screen size, which needs an X display here.
            builder.RegisterInstance(new Zenmevel.Core.Analytics.TrackingEventHub(new Zenmevel.Core.Analytics.ITrackingEventListener[0]))
                .As<Zenmevel.Core.Analytics.ITrackingEventHub>();
            using (var container = builder.Build())
            using (var scope = container.BeginLifetimeScope())
            {
                Assert.IsType<OptionsWindowPresenter>(container.Resolve<IOptionsWindowPresenter>());
                var pages = scope.Resolve<IEnumerable<Lazy<TopLevelOptionsPageViewModel>>>().ToList();

                // The appearance page (second) holds WPF brushes, which Mono can't load; every other page is made.
                Assert.Equal(12, pages.Count);
                Assert.Equal(
                    new[]
                    {
                        typeof(GeneralOptionsViewModel), typeof(HotkeyOptionsViewModel),
                        typeof(FileSearchOptionsViewModel), typeof(RecommendationOptionsViewModel), typeof(ActionsOptionsViewModel),
                        typeof(CommandOptionsViewModel), typeof(WebSearchOptionsViewModel), typeof(FavoritesOptionsViewModel),
                        typeof(IntegrationOptionsViewModel), typeof(FullTextSearchOptionsViewModel), typeof(AboutOptionsViewModel),
                    },
                    pages.Where((p, i) => i != 1).Select(p => p.Value.GetType()));
                Assert.NotNull(scope.Resolve<SettingsFileManager>());

                // What App.OnStartup resolves.
                foreach (var type in new[] { typeof(Zenmevel.Core.Settings.Zenmevel5.Zenmevel5Settings), typeof(Zenmevel.Core.ZenmevelServiceClient), typeof(FileSearchEngine),
                             typeof(Zenmevel.Core.ExternalApi.ExternalHttpApiService), typeof(Zenmevel.Core.Hook.HookClient), typeof(PluginLoader),
                             typeof(HookedWindowManager), typeof(TotalCommanderBridge), typeof(Zenmevel.Core.ForegroundWindowMonitor),
                             typeof(Zenmevel.Core.Hotkey.HotkeyManager), typeof(ZenmevelSettings) })
                    Assert.True(container.IsRegistered(type), type.Name);
                // The launcher's presenter and its view-model factory: every dependency is registered, and the
                // extension search bars are made over the program's search services (the window factories need WPF).
                foreach (var type in new[] { typeof(Zenmevel.Core.Launcher.LauncherPresenter), typeof(Zenmevel.Core.Launcher.LauncherViewModelFactory) })
                    foreach (var parameter in type.GetConstructors().Single().GetParameters())
                        Assert.True(container.IsRegistered(parameter.ParameterType), parameter.ParameterType.Name);
                Assert.NotNull(scope.Resolve<Zenmevel.Core.Extension.SearchBarViewModelFactory>());
            }
        }

        private class FakeViewFactory : IOptionsWindowViewFactory
        {
            public readonly List<OptionsWindowViewModel> Shown = new List<OptionsWindowViewModel>();

            public void ShowWindowFor(OptionsWindowViewModel viewModel) => Shown.Add(viewModel);
        }

        [Fact]
        public void Presenter_KeepsOneWindow_AndMakesFreshPagesAfterClose()
        {
            var views = new FakeViewFactory();
            var builder = new ContainerBuilder();
            builder.RegisterInstance(general);
            builder.RegisterInstance(Manager(general));
            builder.RegisterInstance(views).As<IOptionsWindowViewFactory>();
            builder.RegisterType<GeneralOptionsViewModel>().As<TopLevelOptionsPageViewModel>()
                .FindConstructorsWith(new NonPublicConstructorFinder()).InstancePerLifetimeScope();
            builder.RegisterType<AboutOptionsViewModel>().As<TopLevelOptionsPageViewModel>().InstancePerLifetimeScope();
            builder.RegisterType<OptionsWindowViewModel>().FindConstructorsWith(new NonPublicConstructorFinder()).AsSelf();
            builder.RegisterType<OptionsWindowPresenter>().As<IOptionsWindowPresenter>().SingleInstance();
            using (var container = builder.Build())
            {
                var presenter = container.Resolve<IOptionsWindowPresenter>();
                var first = presenter.ShowOptionsWindow(false, true);
                Assert.IsType<GeneralOptionsViewModel>(first.SelectedPage);
                var activated = false;
                first.ActivateRequested += () => activated = true;

                var again = presenter.ShowOptionsWindow(true, false);
                Assert.Same(first, again);
                Assert.True(activated);
                Assert.IsType<AboutOptionsViewModel>(again.SelectedPage);
                Assert.Single(views.Shown);

                general.HttpApiPort = 5000;
                first.OnClosed();
                var second = presenter.ShowOptionsWindow(false, true);
                Assert.NotSame(first, second);
                Assert.Equal(2, views.Shown.Count);
                Assert.Equal(5000, ((GeneralOptionsViewModel)second.SelectedPage).HttpApiPort);
            }
        }
    }
}
