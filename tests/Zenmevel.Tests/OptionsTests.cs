using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using Xunit;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.Modules;
using Zenmevel.Core.OptionsWindow;
using Zenmevel.Core.Settings;
using Zenmevel.Core.WebSearch;

namespace Zenmevel.Tests
{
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
