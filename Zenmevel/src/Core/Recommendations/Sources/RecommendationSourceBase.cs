using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Recommendations.Sources
{
    internal abstract class RecommendationSourceBase : IRecommendationCandidate
    {
        private readonly object _contentRootLock = new object();
        private volatile IReadOnlyList<string> _contentRoots;
        private Task _contentRootDetectionTask;

        public abstract string SourceId { get; }

        public abstract string Name { get; }

        public abstract int MaxResults { get; }

        public abstract int DisplayOrder { get; }

        public virtual object Icon => null;

        public virtual bool IsEnabled => true;

        public abstract int Tier { get; }

        public bool HasPaths => (_contentRoots?.Count ?? 0) > 0;

        public IReadOnlyList<string> Paths => _contentRoots ?? System.Array.Empty<string>();

        public abstract System.TimeSpan CacheDuration { get; }

        string IRecommendationCandidate.Key => SourceId;

        int IRecommendationCandidate.Priority => DisplayOrder;

        bool IRecommendationCandidate.IsPinned => HasPaths;

        int IRecommendationCandidate.UseCount => MaxResults;

        int IRecommendationCandidate.MaxAgeDays => (int)CacheDuration.TotalDays;

        System.TimeSpan IRecommendationCandidate.Age => CacheDuration;

        bool IRecommendationCandidate.IsEnabled => IsEnabled;

        IReadOnlyList<string> IRecommendationCandidate.Tags => Paths;

        public Task RefreshAsync(CancellationToken token = default)
        {
            Task task = _contentRootDetectionTask;
            if (task != null)
            {
                return task;
            }
            lock (_contentRootLock)
            {
                Task processToBeStartedLater = _contentRootDetectionTask;
                if (processToBeStartedLater == null)
                {
                    _contentRootDetectionTask = processToBeStartedLater = Task.Run(DetectContentRoots);
                }
                return processToBeStartedLater;
            }
        }

        private void DetectContentRoots()
        {
            if (_contentRoots != null)
            {
                return;
            }

            try
            {
                _contentRoots = (EnumerateCandidatePaths() ?? Enumerable.Empty<string>())
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Distinct(System.StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }
            catch (System.Exception)
            {
                _contentRoots = System.Array.Empty<string>();
            }
        }

        protected abstract IEnumerable<string> EnumerateCandidatePaths();
    }
}
