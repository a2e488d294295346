using System;
using Autofac;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenmevel.Core.Settings;
using Zenmevel.Core.WebSearch;
using Zenmevel.Core.Services;

namespace Zenmevel.Tests
{
    [Collection("DataFolder")]
    public class SettingsFileManagerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "zm-settings-" + Guid.NewGuid().ToString("N"));
        private string FilePath => Path.Combine(folder, "Settings.json");

        public SettingsFileManagerTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void RoundTrip_WritesOnlyChanges_AndReadsThemBack()
        {
            var general = new ZenmevelSettings();
            var web = new WebSearchSettings();
            var manager = new SettingsFileManager(FilePath, new ISaveSetting[] { general, web });
            manager.Save();
            var saved = JObject.Parse(File.ReadAllText(FilePath));
            Assert.Empty((JObject)saved["General"]);
            Assert.Empty((JObject)saved["WebSearch"]["s1890"]);

            general.HttpApiPort = 4711;
            general.Advanced.LaunchAppExtraFolders = @"C:\Tools";
            var removed = web.Websites[0];
            web.Websites.RemoveAt(0);
            web.Websites[0].Keyword = "bb";
            web.Websites.Add(new WebsiteItem { Keyword = "gh", Title = "GitHub", Url = "https://github.com/search?q={query}" });
            manager.Save(); // second save replaces the existing file
            saved = JObject.Parse(File.ReadAllText(FilePath));
            Assert.Equal(new[] { "Advanced", "HttpApiPort" }, ((JObject)saved["General"]).Properties().Select(p => p.Name).OrderBy(n => n));

            var general2 = new ZenmevelSettings();
            var web2 = new WebSearchSettings();
            new SettingsFileManager(FilePath, new ISaveSetting[] { general2, web2 }).Load();
            Assert.Equal(4711, general2.HttpApiPort);
            Assert.Equal(@"C:\Tools", general2.Advanced.LaunchAppExtraFolders);
            Assert.True(general2.GetyHandoffEnabled);
            Assert.DoesNotContain(web2.Websites, w => w.Id == removed.Id);
            Assert.Equal(web.Websites.Select(w => w.Keyword), web2.Websites.Select(w => w.Keyword));
            Assert.Equal("GitHub", web2.Websites.Last().Title);
        }

        [Fact]
        public void StartModule_SavesEverySectionToThePreferencesFile()
        {
            PathService.DataFolder = folder;
            var builder = new ContainerBuilder();
            builder.RegisterModule<Zenmevel.Core.Modules.CoreServicesModule>();
            builder.RegisterModule<Zenmevel.Main.MainModule>();
            using (var container = builder.Build())
            {
                var types = container.ComponentRegistry.RegistrationsFor(new Autofac.Core.TypedService(typeof(ISaveSetting)))
                    .Select(r => r.Activator.LimitType).ToList();
                // The command list's and the recommendations' defaults need WPF's KeyInterop, which Mono
                // leaves unimplemented: the file is written from the other registered sections and a
                // command list made without its defaults.
                Assert.Contains(typeof(Zenmevel.Core.Recommendations.RecommendationSettings), types);
                Assert.Contains(typeof(Zenmevel.Core.Services.CommandListSettings), types);
                var sections = types.Where(t => t != typeof(Zenmevel.Core.Recommendations.RecommendationSettings) && t != typeof(Zenmevel.Core.Services.CommandListSettings))
                    .Select(t => (ISaveSetting)container.Resolve(t)).Concat(new ISaveSetting[] { CommandTests.Commands() });
                new SettingsFileManager(PathService.Get(PathType.Preferences), sections.ToArray()).Save();
            }

            var saved = JObject.Parse(File.ReadAllText(PathService.Get(PathType.Preferences)));
            Assert.Equal(new[] { "Actions", "AutoUpdate", "Commands", "Extensions", "FileSearch", "FileSearchWindowSettings", "General", "Menu", "WebSearch", "s50794" },
                saved.Properties().Select(p => p.Name).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void BadFile_IsSetAside_AndDefaultsStay()
        {
            File.WriteAllText(FilePath, "{ \"General\": { \"HttpApiPort\": ");
            var general = new ZenmevelSettings();
            new SettingsFileManager(FilePath, new ISaveSetting[] { general }).Load();

            Assert.Equal(new ZenmevelSettings().HttpApiPort, general.HttpApiPort);
            Assert.Single(Directory.GetFiles(folder, "Settings.invalid-*.json"));
        }
    }

    public class DefaultItemsListTests
    {
        public interface IShape
        {
            Guid Id { get; set; }
        }

        [ExtraJsonInfo(TypeName = "Circle")]
        public class Circle : IShape
        {
            public Guid Id { get; set; }
            public int Radius { get; set; } = 1;
            public string Label { get; set; }
        }

        [ExtraJsonInfo(TypeName = "Square")]
        public class Square : IShape
        {
            public Guid Id { get; set; }
            public int Side { get; set; } = 2;
        }

        private static readonly Guid A = new Guid("00000000-0000-0000-0000-00000000000a");
        private static readonly Guid B = new Guid("00000000-0000-0000-0000-00000000000b");

        private static DefaultItemsList<IShape, Guid> Create() => new DefaultItemsList<IShape, Guid>(
            () => new List<IShape> { new Circle { Id = A }, new Square { Id = B } },
            s => s.Id, new[] { typeof(Circle), typeof(Square) }, false);

        [Fact]
        public void TypeTaggedItems_AreWrittenWithShortTagsWithoutDefaults_AndReadBackAsTheirTypes()
        {
            var list = Create();
            var added = new Circle { Id = Guid.NewGuid(), Label = "new" };
            list.Items.Add(added);
            ((Square)list.Items[1]).Side = 5;

            var diff = (JObject)list.SaveDiff();
            var addedJson = (JObject)diff["Items"][added.Id.ToString()];
            Assert.Equal("Circle", (string)addedJson["$type"]);
            Assert.Null(addedJson["Radius"]);
            Assert.Equal(new JObject { ["Side"] = 5 }, diff["Items"][B.ToString()], JToken.EqualityComparer);

            var loaded = Create();
            loaded.LoadDiff(JObject.Parse(diff.ToString()));
            Assert.Equal(new[] { A, B, added.Id }, loaded.Items.Select(s => s.Id));
            Assert.Equal(5, ((Square)loaded.Items[1]).Side);
            var circle = Assert.IsType<Circle>(loaded.Items[2]);
            Assert.Equal("new", circle.Label);
            Assert.Equal(1, circle.Radius);
        }

        [Fact]
        public void ReorderedAndRemovedDefaults_AreKept()
        {
            var list = Create();
            var extra = new Square { Id = Guid.NewGuid() };
            list.Items.Insert(0, extra);
            list.Items.RemoveAll(s => s.Id == A);

            var loaded = Create();
            loaded.LoadDiff((JObject)list.SaveDiff());
            Assert.Equal(new[] { extra.Id, B }, loaded.Items.Select(s => s.Id));
            Assert.Empty((JObject)Create().SaveDiff());
        }
    }

    public class SettingsDictionaryTests
    {
        [Fact]
        public void AddedSimpleKeysAndRemovedDefaults_SurviveARoundTrip()
        {
            Func<Dictionary<string, int>> defaults = () => new Dictionary<string, int> { ["a"] = 1, ["b"] = 2 };
            var dict = new SettingsDictionary<string, int>(defaults);
            dict.Data.Remove("a");
            dict.Data["c"] = 3;

            var loaded = new SettingsDictionary<string, int>(defaults);
            loaded.PopulateFromJson(dict.ToJson());
            Assert.Equal(new Dictionary<string, int> { ["b"] = 2, ["c"] = 3 }, loaded.Data);
        }
    }
}
