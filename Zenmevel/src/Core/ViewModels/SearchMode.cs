using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Zenmevel.Core.Search;

namespace Zenmevel.Core.ViewModels
{
    public enum SearchBarHotkeyExecutionResult
    {
        DoNothing,
        ResetSearchBar
    }

    /// <summary>
    /// One way of searching in a search bar: its providers, options and hotkeys, and the rows of the
    /// last query. A query starts an ActiveSearch (which cancels the one before), runs every
    /// provider with the session, passes the gathered items through the filter and turns them into
    /// rows with the view-model factory.
    /// </summary>
    public partial class SearchMode : INotifyPropertyChanged, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        // Ctrl (ModifierKeys.Control << 8) with the digit keys 1..9, in the HotkeyUtils encoding.
        private const uint NumberHotkeyModifier = 2 << 8;
        private const int NumberHotkeyCount = 9;

        private readonly ISearchFilter filter;
        private readonly ISearchItemViewModelFactory viewModelFactory;
        private readonly List<ISearchProvider> providers = new List<ISearchProvider>();
        private readonly SearchSessionManager sessionManager = new SearchSessionManager();
        private Func<ISearchItem, Task<SearchMode>> actionModeFactory;

        internal SearchMode(ISearchFilter filter, ISearchItemViewModelFactory viewModelFactory)
        {
            this.filter = filter;
            this.viewModelFactory = viewModelFactory;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public SearchModeKind Kind { get; set; }

        public string Title { get; set; }

        public string CueBanner { get; set; }

        public bool AutoAssignNumberHotkeys { get; set; } = true;

        public bool SearchWhenQueryIsEmpty { get; set; }

        public bool ShowResultsIncrementally { get; set; }

        /// <summary>Milliseconds to wait after a provider answers before its rows are shown.</summary>
        public int ShowResultsIncrementallyDelay { get; set; }

        public bool ShowPreview { get; set; }

        public IZeroResultsFallbackProvider ZeroResultsFallbackProvider { get; set; }

        public Dictionary<uint, Func<SearchBarHotkeyExecutionResult>> Hotkeys { get; } =
            new Dictionary<uint, Func<SearchBarHotkeyExecutionResult>>();

        public List<LeadingKeywordAutoCompleteInfo> LeadingKeywordAutoCompletes { get; } =
            new List<LeadingKeywordAutoCompleteInfo>();

        public ISearchItemViewModel SelectedItem { get; set; }

        public ObservableCollection<ISearchItemViewModel> Results { get; } =
            new ObservableCollection<ISearchItemViewModel>();

        public bool IsSearching { get; private set; }

        public void AddSearchProvider(ISearchProvider provider)
        {
            if (provider != null)
                providers.Add(provider);
        }

        /// <summary>The text a typed leading keyword completes to, or null.</summary>
        public string GetAutoCompletion(string query)
        {
            return LeadingKeywordAutoCompletes
                .FirstOrDefault(info => string.Equals(info.Keyword, query, StringComparison.OrdinalIgnoreCase))
                ?.CompleteTo;
        }

        /// <summary>The action mode for an item (Tab), or null when the mode has none for it.</summary>
        internal Task<SearchMode> CreateActionModeAsync(ISearchItem item)
        {
            if (item == null || actionModeFactory == null)
                return Task.FromResult<SearchMode>(null);
            return actionModeFactory(item);
        }

        public async Task SearchAsync(string query)
        {
            query ??= string.Empty;
            var search = new ActiveSearch(new SearchQuery(query));
            var token = search.SearchCancellation;
            sessionManager.ActiveSearch = search;
            Results.Clear();
            SelectedItem = null;

            if (query.Length == 0 && !SearchWhenQueryIsEmpty)
            {
                IsSearching = false;
                return;
            }

            IsSearching = true;
            var running = providers.Select(provider => RunProviderAsync(provider, search, token)).ToList();
            await Task.WhenAll(running);
            if (token.IsCancellationRequested)
                return;

            if (!ShowResultsIncrementally)
                await PublishAsync(search, token);
            if (token.IsCancellationRequested)
                return;

            await AddFallbackAsync(query, token);
            if (!token.IsCancellationRequested)
                IsSearching = false;
        }

        private async Task RunProviderAsync(ISearchProvider provider, ActiveSearch search, CancellationToken token)
        {
            List<ISearchItem> items;
            try
            {
                items = await provider.Search(search.Query, token, sessionManager);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Search provider {0} failed", provider.GetType().Name);
                return;
            }

            if (items == null || items.Count == 0 || token.IsCancellationRequested)
                return;

            lock (search)
                search.AddResults(items);

            if (!ShowResultsIncrementally)
                return;

            if (ShowResultsIncrementallyDelay > 0)
                await Task.Delay(ShowResultsIncrementallyDelay);
            await PublishAsync(search, token);
        }

        private async Task PublishAsync(ActiveSearch search, CancellationToken token)
        {
            List<ISearchItem> gathered;
            lock (search)
                gathered = search.Results.ToList();

            List<ISearchItem> filtered;
            try
            {
                filtered = await filter.FilterAsync(gathered, token);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            if (token.IsCancellationRequested)
                return;

            var rows = filtered.Select(viewModelFactory.CreateViewModel).Where(row => row != null).ToList();
            AssignHotkeys(rows);
            Results.Clear();
            foreach (var row in rows)
                Results.Add(row);
            SelectedItem = rows.FirstOrDefault(row => row.IsSelectable);
        }

        private async Task AddFallbackAsync(string query, CancellationToken token)
        {
            var fallback = ZeroResultsFallbackProvider;
            if (fallback == null)
                return;

            var hasResults = Results.Count > 0;
            fallback.OnSearchCompleted(query, hasResults);
            if (hasResults)
                return;

            IReadOnlyList<ISearchItemViewModel> items;
            try
            {
                items = await fallback.GetFallbackItemsAsync(query, token);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            if (items == null || token.IsCancellationRequested)
                return;

            foreach (var item in items)
                Results.Add(item);
            SelectedItem = Results.FirstOrDefault(row => row.IsSelectable);
        }

        private void AssignHotkeys(List<ISearchItemViewModel> rows)
        {
            var next = 0;
            foreach (var row in rows)
            {
                if (row.PreferredHotkey != 0)
                    row.Hotkey = row.PreferredHotkey;
                else if (AutoAssignNumberHotkeys && row.IsSelectable && next < NumberHotkeyCount)
                    row.Hotkey = NumberHotkeyModifier | (uint)('1' + next++);
            }
        }

        public void Dispose()
        {
            sessionManager.Dispose();
        }

        public class LeadingKeywordAutoCompleteInfo
        {
            public string Keyword { get; set; }

            public string CompleteTo { get; set; }
        }
    }
}
