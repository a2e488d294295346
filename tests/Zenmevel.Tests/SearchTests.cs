using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zenmevel.Common;
using Zenmevel.Core.History;
using Zenmevel.Core.Search;

namespace Zenmevel.Tests
{
    public class SearchTests
    {
        private sealed class FakeHistory : IHistoryAccessStore
        {
            public readonly Dictionary<string, HistoryRecord> Records = new Dictionary<string, HistoryRecord>();

            public Task<HistoryRecord> GetEntryAsync(HistoryKey key)
            {
                Records.TryGetValue(key.Id, out var record);
                return Task.FromResult(record);
            }

            public void SetLastAccess(HistoryKey key, DateTime now) { }

            public void ClearAll() { }
        }

        private static FileSystemSearchItem Path(string path, int score, ulong combined = 0)
        {
            return new FileSystemSearchItem(new PathDbSearchResult { Path = path, FileName = System.IO.Path.GetFileName(path), MatchScore = score, CombinedScore = combined }, null);
        }

        private static List<string> Ranked(FakeHistory history, params ISearchItem[] items)
        {
            var results = new ResultRanker(history, 100).FilterAsync(items.ToList(), CancellationToken.None).Result;
            return results.Select(i => ((FileSystemSearchItem)i).Path).ToList();
        }

        [Fact]
        public void ResultRanker_PutsHistoryRecordsFirst_OpenedBeforeUsedBeforeScore()
        {
            var history = new FakeHistory();
            history.Records[@"c:\old.txt"] = new HistoryRecord { OpenedTime = new DateTime(2020, 1, 1) };
            history.Records[@"c:\new.txt"] = new HistoryRecord { OpenedTime = new DateTime(2024, 1, 1) };
            history.Records[@"c:\used.txt"] = new HistoryRecord { EditedTime = new DateTime(2025, 1, 1) };

            var order = Ranked(history, Path(@"C:\best.txt", 900), Path(@"C:\used.txt", 2), Path(@"C:\old.txt", 2), Path(@"C:\new.txt", 2));

            Assert.Equal(new[] { @"C:\new.txt", @"C:\old.txt", @"C:\used.txt", @"C:\best.txt" }, order);
        }

        [Fact]
        public void ResultRanker_KeyedItemsWithoutRecordRankAsUsed_AndDoNotThrow()
        {
            var order = Ranked(new FakeHistory(),
                Path(@"C:\plain.txt", 900),
                new AutoCompletionSearchItem(@"C:\Docs", "Docs", "d", "docs"),
                new AutoCompletionSearchItem(@"C:\Data", "Data", "d", "data"));

            Assert.Equal(@"C:\plain.txt", order.Last());
            Assert.Equal(3, order.Count);
        }

        [Fact]
        public void ResultRanker_UnrankedPathItemsSortByCombinedScore_AndRespectMaxResults()
        {
            var items = new List<ISearchItem> { Path(@"C:\a", 0, 5), Path(@"C:\b", 0, 50), Path(@"C:\c", 0, 20) };
            var results = new ResultRanker(new FakeHistory(), 2).FilterAsync(items, CancellationToken.None).Result;

            Assert.Equal(new[] { @"C:\b", @"C:\c" }, results.Select(i => ((FileSystemSearchItem)i).Path));
        }

        [Fact]
        public void PathItemMerger_MergesSamePathFromTwoSources()
        {
            var fromIndex = new FileSystemSearchItem(new PathDbSearchResult { Path = @"C:\Work\Report.txt", FileName = "Report.txt", MatchScore = 5, IndexerType = IndexerType.Ntfs, DateModified = new DateTime(2020, 1, 1) }, null);
            var fromHistory = new FileSystemSearchItem(@"c:\work\report.TXT", false, "My report", "rep") { MatchScore = 9, DateModified = new DateTime(2024, 1, 1) };

            var merger = new PathItemMerger();
            merger.Register(fromIndex);
            merger.Register(fromHistory);

            var merged = Assert.Single(merger.Items);
            Assert.Equal(9, merged.MatchScore);
            Assert.Equal("My report", merged.DisplayName);
            Assert.Equal("rep", merged.UsedKeyword);
            Assert.Equal(IndexerType.Ntfs, merged.IndexerType);
            Assert.Equal(new DateTime(2024, 1, 1), merged.DateModified);
        }

        [Fact]
        public void PathItemMerger_KeywordItemSurvivesInEitherOrder_AndCoversItsKeywordPaths()
        {
            foreach (var keywordFirst in new[] { true, false })
            {
                var keyword = new KeywordSearchItem(@"C:\Tools", "Tools", null, new[] { @"D:\Tools" });
                var plain = Path(@"D:\tools", 3);
                var merger = new PathItemMerger();
                merger.Register(keywordFirst ? keyword : plain);
                merger.Register(keywordFirst ? plain : keyword);

                Assert.Same(keyword, Assert.Single(merger.Items));
            }
        }

        [Fact]
        public void SearchItemBase_AnalyticsInfoJoinsDefaultAndCustomEntries()
        {
            var item = new KeywordSearchItem(@"C:\x", "x", null) { CustomAnalyticsInfo = new Dictionary<string, object> { ["Extra"] = 1 } };

            var info = item.GetAnalyticsInfo();

            Assert.Equal("file_app", info["Root_Match_Type"]);
            Assert.Equal(1, info["Extra"]);
        }
    }
}
