using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Core.History;
using Zenmevel.Localization;

namespace Zenmevel.Core.Recommendations.Sources
{
    internal sealed class HistoryRecommendationSource : IRecommendationProvider
    {
        private readonly IHistoryPathDatabase _historyDb;
        private readonly bool _startWithFileType;

        private HistoryRecommendationSource(IHistoryPathDatabase historyDb, bool startWithFileType)
        {
            _historyDb = historyDb;
            _startWithFileType = startWithFileType;
        }

        public static HistoryRecommendationSource Zenmevel(IHistoryPathDatabase historyDb)
        {
            return new HistoryRecommendationSource(historyDb, false);
        }

        public static HistoryRecommendationSource CreateFrequent(IHistoryPathDatabase historyDb)
        {
            return new HistoryRecommendationSource(historyDb, true);
        }

        public string SourceKey => KindLabel;

        public int Limit => Priority;

        public bool IsAvailable => HasHistoryDatabase;

        public string KindLabel => _startWithFileType ? StringResources.GetString(6957) : StringResources.GetString(7111);

        public string Name => _startWithFileType ? Loc.Get(LocKey.RecSource_TodayRecent) : Loc.Get(LocKey.RecSource_ZenmevelRecent);

        public object Icon => null;

        public int Priority => 100;

        public bool HasHistoryDatabase => _historyDb != null;

        public Task LoadAsync(CancellationToken token = default) => Task.CompletedTask;

        public Task<IReadOnlyList<RecommendationItem>> FetchItemsAsync(int maxCount, DateTime history, CancellationToken cancellationToken)
        {
            RecommendationSourceKind kind = _startWithFileType ? RecommendationSourceKind.DialogHistory : RecommendationSourceKind.ZenmevelHistory;
            IEnumerable<HistoryPathDBItem> selectedPaths = _startWithFileType
                ? _historyDb.GetDeletedItems(maxCount)
                : _historyDb.GetAllPaths(maxCount);

            return Task.FromResult<IReadOnlyList<RecommendationItem>>(selectedPaths.Select(hit => new RecommendationItem(
                hit.Path,
                KindLabel,
                kind,
                string.IsNullOrEmpty(hit.Source) ? Name : hit.Source,
                hit.AccessTime,
                Priority)).ToList());
        }
    }
}
