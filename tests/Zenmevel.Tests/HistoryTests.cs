using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;
using Zenmevel.Common;
using Zenmevel.Core.History;
using Zenmevel.Core.History.Ledger;
using Zenmevel.Core.History.Migration;

namespace Zenmevel.Tests
{
    public sealed class HistoryTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "zm-history-" + Guid.NewGuid().ToString("N"));

        public HistoryTests() => Directory.CreateDirectory(_dir);

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        static LedgerEntry Entry(DateTime time, string path) => new LedgerEntry
        {
            UnixTime = LedgerEntry.ToUnixMilliseconds(time),
            Kind = LedgerOperations.PathAccess,
            Item = new LedgerItem { Type = LedgerEntryKinds.File, Id = path, Name = path.Substring(path.LastIndexOf('\\') + 1) },
            Session = HistoryLedger.CurrentSession
        };

        [Fact]
        public void Ledger_AppendsToTheMonthsFile_AndReadsBackInOrder()
        {
            var ledger = new HistoryLedger(Path.Combine(_dir, LedgerFileNames.FolderName));
            ledger.Append(Entry(new DateTime(2025, 12, 31, 23, 0, 0), @"C:\a\old.txt"));
            ledger.Append(Entry(new DateTime(2026, 1, 2, 9, 0, 0), @"C:\a\new.txt"));
            ledger.Append(Entry(new DateTime(2026, 1, 3, 9, 0, 0), @"C:\a\newer.txt"));

            var january = ledger.GetMonthFilePath(new DateTime(2026, 1, 15));
            Assert.EndsWith("2026-01.jsonl", january);
            Assert.Equal(2, File.ReadAllLines(january).Length);
            Assert.True(File.Exists(ledger.GetMonthFilePath(new DateTime(2025, 12, 1))));
            Assert.NotEqual(0xEF, File.ReadAllBytes(january)[0]);

            var read = new HistoryLedger(ledger.Folder).ReadAll();
            Assert.Equal(new[] { "old.txt", "new.txt", "newer.txt" }, read.Select(e => e.Item.Name));
            Assert.Equal(new DateTime(2026, 1, 2, 9, 0, 0), read[1].LocalTime);
        }

        [Fact]
        public void Ledger_SkipsAMalformedLine()
        {
            var ledger = new HistoryLedger(Path.Combine(_dir, LedgerFileNames.FolderName));
            ledger.Append(Entry(new DateTime(2026, 1, 2), @"C:\a\one.txt"));
            File.AppendAllText(ledger.GetMonthFilePath(new DateTime(2026, 1, 2)), "{not json\n");
            ledger.Append(Entry(new DateTime(2026, 1, 3), @"C:\a\two.txt"));

            Assert.Equal(new[] { "one.txt", "two.txt" }, ledger.ReadAll().Select(e => e.Item.Name));
        }

        string WriteLegacyFiles(out string pathHistory)
        {
            var searchHistory = Path.Combine(_dir, "search.json");
            pathHistory = Path.Combine(_dir, "paths.json");
            var now = DateTime.Now;
            File.WriteAllText(searchHistory, JsonConvert.SerializeObject(new
            {
                data = new object[]
                {
                    new SearchHistoryEntry { HistoryKey = new HistoryKey { Type = "app", Id = "calc", UsedKeyword = "ca" }, Time = now.AddHours(-1) },
                    new { HistoryKey = new { Type = "app", Id = "x" }, Time = "not a time" },
                    new SearchHistoryEntry { HistoryKey = new HistoryKey { UsedKeyword = "report" }, Time = now.AddHours(-2) },
                }
            }));
            File.WriteAllText(pathHistory, JsonConvert.SerializeObject(new
            {
                data = new[] { new HistoryPathDBItem { Path = @"C:\docs\plan.txt", AccessTime = now.AddMinutes(-5), Source = "notepad.exe" } }
            }));
            return searchHistory;
        }

        [Fact]
        public void Migrator_ArchivesLegacyFiles_AndDoesNotMigrateTwice()
        {
            var searchHistory = WriteLegacyFiles(out var pathHistory);
            var migrator = new HistoryMigrator(_dir, searchHistory, pathHistory);

            Assert.True(migrator.Migrate(DateTime.Now));
            Assert.False(File.Exists(searchHistory));
            Assert.True(File.Exists(searchHistory + ".migrated"));
            Assert.True(File.Exists(pathHistory + ".migrated"));
            Assert.True(File.Exists(migrator.MarkerPath));

            var ledger = new HistoryLedger(Path.Combine(_dir, LedgerFileNames.FolderName));
            var entries = ledger.ReadAll();
            // The malformed row is skipped without losing the row after it.
            Assert.Equal(3, entries.Count);
            Assert.Contains(entries, e => e.Query == "report");
            Assert.Contains(entries, e => e.Item?.Id == @"C:\docs\plan.txt");

            ledger.Append(Entry(DateTime.Now, @"C:\docs\live.txt"));
            Assert.True(migrator.Migrate(DateTime.Now));
            Assert.Equal(4, ledger.ReadAll().Count);
        }

        [Fact]
        public void Migrator_WithoutMarker_FindsTheArchivedInputsAgain()
        {
            var searchHistory = WriteLegacyFiles(out var pathHistory);
            var migrator = new HistoryMigrator(_dir, searchHistory, pathHistory);
            Assert.True(migrator.Migrate(DateTime.Now));

            File.Delete(migrator.MarkerPath);
            Directory.Delete(Path.Combine(_dir, LedgerFileNames.FolderName), true);
            Assert.True(migrator.Migrate(DateTime.Now));

            Assert.Equal(3, new HistoryLedger(Path.Combine(_dir, LedgerFileNames.FolderName)).ReadAll().Count);
        }

        [Fact]
        public void SearchHistoryStore_KeepsTheLastAccessAndKeywords_AcrossAReload()
        {
            var file = Path.Combine(_dir, "SearchHistory.json");
            var store = new SearchHistoryStore(file);
            var calc = new HistoryKey { Type = "app", Id = "calc", UsedKeyword = "ca" };
            store.SetLastAccess(calc, new DateTime(2026, 1, 1));
            store.SetLastAccess(calc, new DateTime(2026, 1, 5));
            store.SetLastAccess(new HistoryKey { Type = "app", Id = "paint", UsedKeyword = "pa" }, new DateTime(2026, 1, 3));

            var reloaded = new SearchHistoryStore(file);
            Assert.Equal(new DateTime(2026, 1, 5), reloaded.GetEntryAsync(new HistoryKey { Type = "app", Id = "calc" }).Result.OpenedTime);
            Assert.Null(reloaded.GetEntryAsync(new HistoryKey { Type = "app", Id = "none" }).Result);
            Assert.Equal(new[] { "ca", "pa" }, reloaded.LoadNamesAsync(5).Result);
            Assert.Equal(2, reloaded.Data.Count);
        }

        HistoryManager NewManager()
        {
            var manager = new HistoryManager(_dir, Path.Combine(_dir, "SearchHistory.json"), Path.Combine(_dir, "PathHistory.json"), null);
            manager.Initialize();
            return manager;
        }

        [Fact]
        public void RecordedPath_IsFoundByTheHistorySearch_WithItsPriorFolderBoost()
        {
            var manager = NewManager();
            var recorder = new HistoryRecorder(null, manager.Ledger);
            // In 2015 unix seconds have bit 28 set, so the boost must sit above them.
            var now = new DateTime(2015, 6, 1);
            recorder.Record(@"C:\docs\report.txt", false, now.AddHours(-3), null);
            recorder.Record(@"C:\other\report.txt", false, now.AddHours(-1), null);
            recorder.Record(@"C:\other", true, now.AddHours(-2), "explorer.exe");

            var param = new PathDbSearchParam { MaxResults = 10, PriorFolders = new[] { @"C:\Docs" }.ToList() };
            var results = manager.SearchPathDb(param);
            Assert.Equal(new[] { @"C:\docs\report.txt", @"C:\other\report.txt", @"C:\other" }, results.Select(r => r.Path));
            Assert.True(results[0].InPriorFolder);

            // A second start reads the same history back from the ledger.
            var reloaded = NewManager();
            Assert.Equal(@"C:\docs\report.txt", reloaded.SearchPathDb(param)[0].Path);
            Assert.Equal(new[] { @"C:\other\report.txt", @"C:\docs\report.txt" }, reloaded.GetAllPaths(5).Select(h => h.Path));
            Assert.Equal(new[] { @"C:\other" }, reloaded.GetRecentNames(5));
        }

        [Fact]
        public void HistoryManager_DeadPathStaysGone_AndKeywordsAndOpenTimesAreServed()
        {
            var manager = NewManager();
            var recorder = new HistoryRecorder(null, manager.Ledger);
            recorder.Record(@"C:\docs\gone.txt", false, DateTime.Now.AddMinutes(-5), "notepad.exe");
            Assert.Single(manager.GetDeletedItems(5));
            manager.ReportDeadPath(@"c:\DOCS\gone.txt");
            var opened = new DateTime(2026, 1, 5, 8, 0, 0);
            manager.SetLastAccess(new HistoryKey { Type = "app", Id = "calc", UsedKeyword = "ca" }, opened);

            var reloaded = NewManager();
            Assert.Empty(reloaded.GetDeletedItems(5));
            Assert.Equal(opened, reloaded.GetEntryAsync(new HistoryKey { Type = "app", Id = "calc" }).Result.OpenedTime);
            Assert.Equal(new[] { "ca" }, reloaded.LoadNamesAsync(5).Result);
        }

        [Fact]
        public void HistoryManager_FoldsLegacyFilesIntoThePathHistory()
        {
            var searchHistory = WriteLegacyFiles(out var pathHistory);
            var manager = new HistoryManager(_dir, searchHistory, pathHistory, null);
            manager.Initialize();

            var dialogPath = Assert.Single(manager.GetDeletedItems(5));
            Assert.Equal(@"C:\docs\plan.txt", dialogPath.Path);
            Assert.Equal("notepad.exe", dialogPath.Source);
            Assert.Equal(new[] { "ca", "report" }, manager.LoadNamesAsync(5).Result);
        }

        [Fact]
        public void PathDatabase_SavesUpdatesOfAKnownPath_AndDeadPaths()
        {
            var file = Path.Combine(_dir, "PathHistory.json");
            var db = new HistoryPathDatabase(file);
            db.AddPath(@"C:\docs\a.txt", false, new DateTime(2026, 1, 1));
            db.AddPath(@"C:\docs\b.txt", false, new DateTime(2026, 1, 2));
            db.AddPath(@"c:/docs/a.txt", false, new DateTime(2026, 1, 3), "notepad.exe");

            var reloaded = new HistoryPathDatabase(file);
            var a = Assert.Single(reloaded.GetDeletedItems(5));
            Assert.Equal(new DateTime(2026, 1, 3), a.AccessTime);

            reloaded.ReportDeadPath(@"C:\docs\b.txt");
            Assert.Empty(new HistoryPathDatabase(file).GetAllPaths(5));
        }

        [Fact]
        public void ChosenResult_IsRecorded_AndTheRecordLookupSeesWhenItWasOpened()
        {
            var manager = NewManager();
            var item = new Zenmevel.Core.Search.FileSystemSearchItem(@"C:\Docs\Plan.txt", false, "Plan.txt", "plan");
            new SearchHistoryRecorder(manager, null, manager.Ledger).ReportResult(item, "pl", 0, "launcher");

            var reloaded = NewManager();
            Assert.Equal(@"C:\Docs\Plan.txt", Assert.Single(reloaded.GetAllPaths(5)).Path);
            Assert.Equal(new[] { "plan" }, reloaded.LoadNamesAsync(5).Result);
            var entries = new Zenmevel.Core.Search.HistorySearcher(reloaded).LoadHistoryAsync(new[] { item }).Result;
            Assert.NotNull(entries[0].Record.OpenedTime);
            Assert.Single(new Zenmevel.Core.Search.HistorySearcher(reloaded).GroupByLastTime(entries).OpenedGroup);
        }
    }
}
