using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Zenmevel.Common;
using Zenmevel.Core.Actions;
using Zenmevel.Core.Commands;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.Settings;
using Zenmevel.Core.Settings.Zenmevel5;
using Zenmevel.Core.WebSearch;
using Zenmevel.Core.Menus;
using Zenmevel.Core.Menus.Models;
using Zenmevel.Core.History;
using Zenmevel.Core.Menus.ViewModels;
using Zenmevel.FileAppPlugin;
using Zenmevel.Views.ViewModels;

namespace Zenmevel.Tests
{
    public class MenuTests
    {
        [Fact]
        public void MenuSettings_KeepAUsersFavourite_ThroughASaveAndLoad()
        {
            var menu = new MenuSettings();
            var defaults = menu.FavoriteItems.Items.Count;
            menu.FavoriteItems.Items.RemoveAt(0);
            menu.FavoriteItems.Items.Add(new FavoriteFolderMenuItem { Name = "Work", Path = @"C:\Work" });
            menu.FavoriteItems.Items.Add(new SubmenuItem
            {
                Name = "Projects",
                Children = { new FavoriteFolderMenuItem { Name = "Site", Path = @"C:\Site" }, new SeparatorMenuItem() }
            });

            var loaded = new MenuSettings();
            loaded.LoadSetting(menu.SaveSetting());

            var items = loaded.GetItems(MenuType.Favorites);
            Assert.Equal(defaults + 1, items.Count);
            var work = items.OfType<FavoriteFolderMenuItem>().Single(f => f.Name == "Work");
            Assert.Equal(@"C:\Work", work.Path);
            var projects = Assert.IsType<SubmenuItem>(items.Last());
            Assert.Equal(@"C:\Site", Assert.IsType<FavoriteFolderMenuItem>(projects.Children[0]).Path);
            Assert.IsType<SeparatorMenuItem>(projects.Children[1]);
        }

        [Fact]
        public void Zenmevel5Import_BringsInMenusCommandsAndActions()
        {
            var folder = Path.Combine(Path.GetTempPath(), "zm-v5-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var v5File = Path.Combine(folder, "Preferences.json");
                File.WriteAllText(v5File, @"{ ""version"": 2,
  ""menu_lists"": { ""items"": [ { ""id"": 100, ""root_item"": { ""name"": ""Root"", ""children"": [
      { ""type"": ""folder"", ""name"": ""Work"", ""path"": ""C:\\Work"" },
      { ""type"": ""folder"", ""name"": ""Hidden"", ""path"": ""C:\\Hidden"", ""visible"": false },
      { ""type"": ""separator"" },
      { ""type"": ""launch_app"", ""name"": ""Editor"", ""path"": ""C:\\edit.exe"", ""param"": ""-n"" } ] } } ] },
  ""keywords"": { ""custom_commands"": [
      { ""display_title"": ""Grep"", ""keyword"": ""gr"", ""path"": ""grep.exe"", ""param"": ""{expanded_path}"" },
      { ""guid"": ""builtin"", ""keyword"": ""skip"" } ] },
  ""actions"": { ""items"": [ { ""type"": ""custom"", ""display_title"": ""Zip"", ""path"": ""zip.exe"", ""hotkey"": 577 } ] } }");
                var general = new ZenmevelSettings();
                var search = new FileSearchSettings();
                var menu = new MenuSettings();
                var commands = CommandTests.Commands();
                var actions = new ActionRegistry();
                var web = new WebSearchSettings();
                var file = new SettingsFileManager(Path.Combine(folder, "Settings.json"), new ISaveSetting[] { general, menu, actions });
                var defaults = menu.FavoriteItems.Items.Count;

                new Zenmevel5Settings(general, search, menu, commands, actions, web, file).ImportFromFile(v5File);

                var favorites = menu.FavoriteItems.Items.Skip(defaults).ToList();
                Assert.Equal(@"C:\Work", Assert.IsType<FavoriteFolderMenuItem>(favorites[0]).Path);
                Assert.IsType<SeparatorMenuItem>(favorites[1]);
                var editor = commands.FindCustomCommand(Assert.IsType<CustomCommandMenuItem>(favorites[2]).CustomCommandId);
                Assert.Equal(("Editor", "-n"), (editor.Title, editor.Parameter));
                Assert.Equal(3, favorites.Count);
                var reloaded = new MenuSettings();
                new SettingsFileManager(Path.Combine(folder, "Settings.json"), new ISaveSetting[] { reloaded }).Load();
                Assert.Equal(menu.FavoriteItems.Items.Select(i => i.GetType()), reloaded.FavoriteItems.Items.Select(i => i.GetType()));
                var grep = Assert.Single(commands.Commands, c => c.Keyword == "gr");
                Assert.Equal("{expandedPath}", ((CustomCommand)grep).Parameter);
                var zip = (CustomCommand)Assert.Single(actions.Actions);
                Assert.Equal(("Zip", 577u), (zip.Title, zip.Hotkey));
                Assert.True(File.Exists(Path.Combine(folder, "Settings.json")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task RecentSubmenu_ListsTheHistorysFolders_InPlaceOfItsLoadingItem_AndOpensOne()
        {
            var recent = new PopupMenuItemViewModel { Title = "Recent" };
            var opener = new RecordingOpener();
            var loader = new LoadPopupHistoryMenuItemViewModel(recent, new RecentFolders(@"C:\Work\my_site", @"D:\"), opener);
            recent.Children.Add(loader);

            recent.IsSubmenuOpen = true;
            await loader.Load();

            var folders = recent.Children.Cast<ExpandableFolderMenuItemViewModel>().ToList();
            Assert.Equal(new[] { "my__site", @"D:\" }, folders.Select(f => f.Title));
            await folders[0].Execute();
            Assert.Equal(@"C:\Work\my_site", opener.Opened.Single());
        }

        [Fact]
        public async Task PopupMenuBuilder_PutsTheFavouritesOfMenuSettings_UnderTheirHeaderInTheToolbarMenu()
        {
            var settings = new MenuSettings();
            settings.FavoriteItems.Items.Add(new FavoriteFolderMenuItem { Name = "Work", Path = @"C:\Work" });
            var opener = new RecordingOpener();
            var builder = new PopupMenuBuilder(settings, CommandTests.Commands(), null, null,
                new CommandViewModelFactory(new IBuiltinCommandHandler[0]), null, new CommandContext { OpenFolder = opener }, null);
            var favorites = Assert.IsType<PopupMenuItemViewModel>(builder.CreateItem(MenuType.Toolbar).Children[0]);
            Assert.IsType<FavoritesGroupHeaderViewModel>(favorites.Children[0]);
            var folders = favorites.Children.Skip(1).Cast<ExpandableFolderMenuItemViewModel>().ToList();
            Assert.Equal(settings.FavoriteItems.Items.Count, folders.Count);
            await folders.Last().Execute();
            Assert.Equal(("Work", @"C:\Work"), (folders.Last().Title, opener.Opened.Single()));
        }

        private sealed class RecordingOpener : IOpenFolder
        {
            public List<string> Opened { get; } = new();

            public Task<bool> OpenFolder(string path)
            {
                Opened.Add(path);
                return Task.FromResult(true);
            }
        }

        private sealed class RecentFolders : IHistoryPathDatabase
        {
            private readonly string[] folders;

            public RecentFolders(params string[] folders) => this.folders = folders;

            public List<string> GetRecentNames(int limit) => folders.Take(limit).ToList();

            public List<PathDbSearchResult> SearchPathDb(PathDbSearchParam p) => throw new NotSupportedException();
            public List<string> GetPaths(string likePath, int limit) => throw new NotSupportedException();
            public List<HistoryPathDBItem> GetMostUsedFolders(int limit) => throw new NotSupportedException();
            public List<HistoryPathDBItem> GetDeletedItems(int limit) => throw new NotSupportedException();
            public List<HistoryPathDBItem> GetAllPaths(int limit) => throw new NotSupportedException();
        }
    }
}
