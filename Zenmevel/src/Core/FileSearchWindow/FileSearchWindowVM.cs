using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Zenmevel.Common;
using Zenmevel.Core.Actions;
using Zenmevel.Core.Commands;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.History;
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;
using Zenmevel.Views.HighPerformanceList;
using NLog;

namespace Zenmevel.Core.FileSearchWindow;

/// <summary>
/// The file search window: one engine session per window, its hits paged into the grid, type and
/// date facets counted over the query's hits and narrowing them, a selection over the virtual
/// list, and the window's commands run on that selection.
/// </summary>
public sealed class FileSearchWindowVM : INotifyPropertyChanged, IDisposable
{
    public const string ColumnFileName = FileSearchWindowSettings.Column.FileName;
    public const string ColumnPath = FileSearchWindowSettings.Column.Path;
    public const string ColumnSize = FileSearchWindowSettings.Column.Size;
    public const string ColumnDateModified = FileSearchWindowSettings.Column.DateModified;

    public const int PageSize = 100;

    private static readonly ILogger log = LogManager.GetCurrentClassLogger();

    private readonly FileSearchEngine _engine;
    private readonly FileSearchSettings _fileSearchSettings;
    private readonly PathSearchItemFactory _itemFactory;
    private readonly ShellOpener _opener;
    private readonly IDeadPathReporter _deadPathReporter;
    private readonly CommandCatalog _commandCatalog;
    private readonly ActionRegistry _actionRegistry;
    private readonly SearchSessionToken _sessionToken = new SearchSessionToken();
    private readonly SearchSessionToken _facetSessionToken = new SearchSessionToken();
    private CommandListProvider _commandList;
    private CancellationTokenSource _searchCts;
    private string _query = string.Empty;
    private string _countedQuery;
    private bool? _showPreview;
    private int _totalCount;
    private FacetTimeBucket? _timeBucket;
    private SortDescription _sortDescription;
    private IAsyncRangeItemsProvider<object> _resultsProvider;
    private bool _disposed;

    internal FileSearchWindowVM(
        FileSearchEngine engine,
        FileSearchSettings fileSearchSettings,
        PathSearchItemFactory itemFactory,
        ShellOpener opener,
        IDeadPathReporter deadPathReporter,
        CommandCatalog commandCatalog,
        ActionRegistry actionRegistry)
    {
        _engine = engine;
        _fileSearchSettings = fileSearchSettings;
        _itemFactory = itemFactory;
        _opener = opener;
        _deadPathReporter = deadPathReporter;
        _commandCatalog = commandCatalog;
        _actionRegistry = actionRegistry;

        Facets = new ObservableCollection<FacetItemViewModel>(FileTypeMap.CategoryNames.Select(key =>
            new FacetItemViewModel(key, FacetName(key), key, StartSearch)));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public event Action OnClose;

    public event Action OnClearSearchResultsSelection;

    public event Action OnPutQueryCursorToEnd;

    /// <summary>Raised with the commands that can run on the selection, for the view to show as a context menu.</summary>
    public event Action<IReadOnlyList<ICommandViewModel>> OnShowMenu;

    public string Query
    {
        get => _query;
        set
        {
            value ??= string.Empty;
            if (_query == value) return;
            _query = value;
            OnPropertyChanged(nameof(Query));
            StartSearch();
        }
    }

    public bool? ShowPreview
    {
        get => _showPreview;
        set
        {
            if (_showPreview == value) return;
            _showPreview = value;
            OnPropertyChanged(nameof(ShowPreview));
        }
    }

    /// <summary>The column sort; the grid sets it when a header is clicked.</summary>
    public SortDescription SortDescription
    {
        get => _sortDescription;
        set
        {
            _sortDescription = value;
            OnPropertyChanged(nameof(SortDescription));
            StartSearch();
        }
    }

    /// <summary>The date facet; null counts every date.</summary>
    public FacetTimeBucket? TimeBucket
    {
        get => _timeBucket;
        set
        {
            if (_timeBucket == value) return;
            _timeBucket = value;
            OnPropertyChanged(nameof(TimeBucket));
            StartSearch();
        }
    }

    public ObservableCollection<FacetItemViewModel> Facets { get; }

    public SelectionModel Selection { get; } = new SelectionModel();

    /// <summary>Shown in a row until its page arrives.</summary>
    public object PlaceholderResultItem { get; } = new object();

    /// <summary>The grid's items: the current search's hits, fetched a page at a time.</summary>
    public IAsyncRangeItemsProvider<object> ResultsProvider
    {
        get => _resultsProvider;
        private set
        {
            _resultsProvider = value;
            OnPropertyChanged(nameof(ResultsProvider));
        }
    }

    public int TotalCount
    {
        get => _totalCount;
        private set
        {
            _totalCount = value;
            OnPropertyChanged(nameof(TotalCount));
        }
    }

    /// <summary>The search started last; it ends when its results and facet counts are in.</summary>
    internal Task SearchTask { get; private set; } = Task.CompletedTask;

    public IEnumerable<uint> Hotkeys => Commands.Where(c => c.Enabled && c.Hotkey != 0).Select(c => c.Hotkey).Distinct();

    private IReadOnlyList<ICommandItem> Commands => (_commandList ??= new CommandListProvider(_actionRegistry)).GetCommands();

    private string FacetName(string key)
    {
        if (key == FileTypeMap.FolderCategory)
            return _fileSearchSettings.AllSearchFilters.FirstOrDefault(f => f.Id == FileTypeMap.PrimaryFilterId)?.Name ?? key;
        return FileTypeMap.CategoryIds.TryGetValue(key, out Guid id)
            ? _fileSearchSettings.AllSearchFilters.FirstOrDefault(f => f.Id == id)?.Name ?? key
            : key;
    }

    private void StartSearch()
    {
        if (_disposed) return;
        _searchCts?.Cancel();
        _searchCts = new CancellationTokenSource();
        SearchTask = SearchAsync(_query, _searchCts.Token);
    }

    private PathDbSearchParam CreateSearchParam(string query, FacetSearchFilters facetFilters, CancellationToken cancellationToken)
    {
        PathDbSearchParam param = FileSearchPlanner.CreateSearchParam(query, _fileSearchSettings.EnabledSearchFilters, null, null);
        param.MaxResults = -1;
        param.CancellationToken = cancellationToken;
        param.FacetFilters = facetFilters;
        param.MatchesNothing |= string.IsNullOrWhiteSpace(query);
        return param;
    }

    private async Task SearchAsync(string query, CancellationToken cancellationToken)
    {
        try
        {
            List<string> selectedFacets = Facets.Where(f => f.IsSelected).Select(f => f.Key).ToList();
            FacetSearchFilters facetFilters = FileTypeMap.BuildFacetFilters(selectedFacets, _timeBucket, _fileSearchSettings.AllSearchFilters);
            (SortBy sortBy, ListSortDirection direction) = MapSort(_sortDescription);

            SearchResultsSummary summary = await _engine.SearchSorted(
                CreateSearchParam(query, facetFilters, cancellationToken), _sessionToken, sortBy, direction);
            if (cancellationToken.IsCancellationRequested) return;

            TotalCount = summary.TotalCount;
            Selection.SetTotalCount(summary.TotalCount);
            OnClearSearchResultsSelection?.Invoke();
            ResultsProvider = new DelegateAsyncRangeItemsProvider<object>(summary.TotalCount, FetchRangeAsync);

            // Counts follow the query alone, so a facet keeps the counts of the others.
            if (_countedQuery != query)
            {
                await CountFacetsAsync(query, facetFilters != null, summary.TotalCount, cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            log.Error(e, "File search failed");
        }
    }

    private async Task CountFacetsAsync(string query, bool filtered, int total, CancellationToken cancellationToken)
    {
        SearchSessionToken countToken = _sessionToken;
        if (filtered)
        {
            total = (await _engine.SearchByScore(CreateSearchParam(query, null, cancellationToken), _facetSessionToken)).TotalCount;
            countToken = _facetSessionToken;
        }

        if (cancellationToken.IsCancellationRequested) return;
        SearchStatistics stats = total == 0
            ? new SearchStatistics { ExtensionCounts = new Dictionary<string, ulong>() }
            : await _engine.GetFacetSummary(countToken, FileTypeMap.BuildExtensionList(_fileSearchSettings.AllSearchFilters), null, cancellationToken);
        if (stats == null || cancellationToken.IsCancellationRequested) return;

        long files = (long) stats.FileCount;
        long categorized = 0;
        foreach (FacetItemViewModel facet in Facets)
        {
            if (stats.ExtensionCounts.TryGetValue(facet.Key, out ulong count))
            {
                categorized += (long) count;
                facet.SetCount((long) count);
            }
            else if (FileTypeMap.CategoryIds.ContainsKey(facet.Key))
            {
                facet.SetCount(0);
            }
        }

        Facets.First(f => f.Key == FileTypeMap.FolderCategory).SetCount(Math.Max(0, total - files));
        Facets.First(f => f.Key == FileTypeMap.OtherCategory).SetCount(Math.Max(0, files - categorized));
        _countedQuery = query;
    }

    private static (SortBy, ListSortDirection) MapSort(SortDescription sort)
    {
        SortBy sortBy = sort.PropertyName switch
        {
            ColumnFileName => SortBy.FileName,
            ColumnPath => SortBy.Path,
            ColumnSize => SortBy.Size,
            ColumnDateModified => SortBy.DateModified,
            _ => SortBy.Score
        };
        return (sortBy, sortBy == SortBy.Score ? ListSortDirection.Descending : sort.Direction);
    }

    private async Task<IReadOnlyList<object>> FetchRangeAsync(int offset, int count, CancellationToken cancellationToken)
    {
        string query = _query;
        List<PathDbSearchResult> page = await _engine.GetSearchResults(_sessionToken, offset, count);
        var items = new List<object>(page.Count);
        for (int i = 0; i < page.Count; i++)
        {
            items.Add(CreateItem(page[i], query, offset + i));
        }

        return items;
    }

    private PathSearchItemViewModel CreateItem(PathDbSearchResult result, string query, int index)
    {
        return _itemFactory.Create(new FileSystemSearchItem(result, query), _opener, _opener, _deadPathReporter, Selection, index);
    }

    private Task<List<PathDbSearchResult>> FetchPageAsync(int offset, int length, CancellationToken cancellationToken)
    {
        return _engine.GetSearchResults(_sessionToken, offset, length);
    }

    /// <summary>The selected rows for a command: their paths are fetched from the engine pages when the command runs.</summary>
    internal CommandContext CreateSelectionContext()
    {
        var selectedFiles = new SelectedFileSet(Selection.CreateSnapshot(), FetchPageAsync);
        return new CommandContext
        {
            OpenFolder = _opener,
            OpenFile = _opener,
            OpenFolderAndSelectFile = _opener,
            SelectedFiles = selectedFiles,
            WindowSwitcher = async () => (await selectedFiles.MaterializeAsync(1, CancellationToken.None)).FirstOrDefault().Path,
        };
    }

    /// <summary>Runs a command on the selection; false when it can't run there.</summary>
    internal async Task<bool> ExecuteCommand(ICommandItem command)
    {
        if (Selection.Count == 0) return false;
        ICommandViewModel viewModel = _commandCatalog.CreateViewModelDispatcher(CreateSelectionContext()).Create(command, null);
        if (viewModel == null || !viewModel.CanExecute()) return false;
        await viewModel.Execute();
        return true;
    }

    public bool HandleHotkey(uint hotkey)
    {
        ICommandItem command = Commands.FirstOrDefault(c => c.Enabled && c.Hotkey == hotkey);
        if (command == null || Selection.Count == 0) return false;
        _ = ExecuteCommand(command);
        return true;
    }

    public void CloseWindow(string reason)
    {
        log.Debug($"Close file search window: {reason}");
        _searchCts?.Cancel();
        OnClose?.Invoke();
    }

    public async Task ExecuteSelectedSearchItem()
    {
        int index = Selection.CurrentIndex;
        if (index < 0 && !Selection.TryGetSingleSelectedIndex(out index)) return;
        List<PathDbSearchResult> page = await FetchPageAsync(index, 1, CancellationToken.None);
        if (page.Count == 0) return;
        PathSearchItemViewModel item = CreateItem(page[0], _query, index);
        if (item.CanExecute())
        {
            await item.Execute();
        }
    }

    public void HandleRowSelectionGesture(int index, ModifierKeys modifiers)
    {
        SelectionOperations.ApplySelection(Selection, Selection.CurrentIndex, index,
            (modifiers & ModifierKeys.Control) != 0, (modifiers & ModifierKeys.Shift) != 0);
    }

    public void SetContextMenuTargetIndex(int index) => Selection.SetCurrentIndex(index);

    public void EnsureRowInSelectionForContextMenu(int index)
    {
        if (Selection.IsSelected(index))
            Selection.SetCurrentIndex(index);
        else
            Selection.SelectSingle(index);
    }

    public Task ShowMenuForSelectedSearchItem()
    {
        if (Selection.Count == 0) return Task.CompletedTask;
        CommandViewModelDispatcher dispatcher = _commandCatalog.CreateViewModelDispatcher(CreateSelectionContext());
        List<ICommandViewModel> commands = Commands.Where(c => c.Enabled)
            .Select(c => dispatcher.Create(c, null))
            .Where(c => c != null && c.CanExecute())
            .ToList();
        if (commands.Count > 0)
        {
            OnShowMenu?.Invoke(commands);
        }

        return Task.CompletedTask;
    }

    public void ClearSelectionAndFocus()
    {
        Selection.Clear();
        OnClearSearchResultsSelection?.Invoke();
        OnPutQueryCursorToEnd?.Invoke();
    }

    public void SelectAll() => Selection.SelectAll();

    public void HandleSelectionNavigationGesture(FileSearchWindowSelectionNavigation navigation, bool extend, int visibleRows)
    {
        int count = Selection.TotalCount;
        int delta = navigation switch
        {
            FileSearchWindowSelectionNavigation.Previous => -1,
            FileSearchWindowSelectionNavigation.Next => 1,
            FileSearchWindowSelectionNavigation.PageUp => -Math.Max(1, visibleRows),
            FileSearchWindowSelectionNavigation.PageDown => Math.Max(1, visibleRows),
            FileSearchWindowSelectionNavigation.First => -count,
            _ => count
        };
        SelectionOperations.MoveSelection(Selection, Selection.CurrentIndex, count, delta, extend);
    }

    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        _searchCts?.Cancel();
        _sessionToken.NotifySessionDisposed();
        _facetSessionToken.NotifySessionDisposed();
    }

    private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
