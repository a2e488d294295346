using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using NLog;
using Zenmevel.Core.Analytics;
using Zenmevel.Core.History;
using Zenmevel.Core.Search;

namespace Zenmevel.Core.ViewModels
{
    /// <summary>The search bar's own hotkeys, copied from the settings by ZenmevelSettings.InjectTo.</summary>
    public class SearchBarViewModelSettings
    {
        public uint OpenActionsHotkey { get; set; }

        public uint NextItemHotkey { get; set; }

        public uint PreviousItemHotkey { get; set; }
    }

    /// <summary>
    /// A search bar (launcher, file-manager bar, taskbar bar): the query, the mode it runs in
    /// (default, recent files on an empty query, keyword modes, action modes), hotkeys and execution.
    /// </summary>
    public class SearchBarViewModel : INotifyPropertyChanged, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly Func<SearchMode> getDefaultMode;
        private readonly string modeName;
        private readonly Dictionary<string, Func<SearchMode>> keywordModes =
            new Dictionary<string, Func<SearchMode>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<SearchMode> subModes = new List<SearchMode>();
        private SearchMode defaultMode;
        private SearchMode recentFilesMode;
        private SearchMode activeMode;
        private string query = string.Empty;

        public SearchBarViewModel(SearchBarViewModelSettings settings, Func<SearchMode> getSearchMode, string modeName,
            ITrackingEventHub trackingEventHub)
        {
            Settings = settings ?? new SearchBarViewModelSettings();
            getDefaultMode = getSearchMode;
            this.modeName = modeName;
            ShowLargeSearchWindowCommand = new RelayCommand(() => ShowLargeFileSearchWindow(this.modeName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>An item ran: the item, the query and its row index.</summary>
        public event Action<ISearchItem, string, int?> ItemExecuted;

        public event Action CloseWindow;

        /// <summary>Opens the file search window with (query, opened by).</summary>
        public event Action<string, string> OnShowLargeSearchWindow;

        /// <summary>Asks the view to focus the bar.</summary>
        public event Action ActivateRequested;

        /// <summary>Asks the view to put the caret after the query.</summary>
        public event Action PutCursorToEndRequested;

        public SearchBarViewModelSettings Settings { get; }

        public string Query
        {
            get => query;
            set
            {
                value ??= string.Empty;
                if (query == value)
                    return;
                query = value;
                OnPropertyChanged(nameof(Query));
                OnQueryChanged();
            }
        }

        public SearchMode ActiveMode
        {
            get => activeMode ??= DefaultMode;
            private set
            {
                if (activeMode == value)
                    return;
                if (activeMode != null)
                    activeMode.PropertyChanged -= OnModePropertyChanged;
                activeMode = value;
                activeMode.PropertyChanged += OnModePropertyChanged;
                OnPropertyChanged(nameof(ActiveMode));
            }
        }

        public bool IsVisible { get; set; }

        /// <summary>Set by the view while its window has the focus.</summary>
        public bool IsWindowActive { get; set; }

        public bool HideWhenLosingFocus { get; set; }

        public bool IsMainLauncher { get; set; }

        public CultureInfo PreferredCulture { get; set; }

        public Rect PlacementBounds { get; set; }

        /// <summary>Gives the names of recently opened items (for the view's suggestions).</summary>
        internal IRecentNameLoader RecentNameLoader { get; set; }

        public ICommand ShowLargeSearchWindowCommand { get; }

        private SearchMode DefaultMode => defaultMode ??= getDefaultMode();

        private SearchMode BaseMode => query.Length == 0 && recentFilesMode != null ? recentFilesMode : DefaultMode;

        public void Show(bool activate, bool putCursorToEnd)
        {
            IsVisible = true;
            if (activate)
                Activate();
            if (putCursorToEnd)
                NotifyPutCursorToEnd();
        }

        public void Hide()
        {
            IsVisible = false;
        }

        public void Close()
        {
            IsVisible = false;
            CloseWindow?.Invoke();
        }

        public void Activate()
        {
            ActivateRequested?.Invoke();
        }

        public void NotifyPutCursorToEnd()
        {
            PutCursorToEndRequested?.Invoke();
        }

        /// <summary>Leaves every sub-mode and starts over with the given query (or an empty one).</summary>
        public void Reset(object newQuery)
        {
            LeaveSubModes();
            query = newQuery as string ?? string.Empty;
            OnPropertyChanged(nameof(Query));
            OnQueryChanged();
        }

        /// <summary>The mode shown while the query is empty.</summary>
        public void SetRecentFilesMode(SearchMode mode)
        {
            recentFilesMode = mode;
            if (mode != null)
                mode.SearchWhenQueryIsEmpty = true;
        }

        /// <summary>Typing "keyword " enters the mode the factory makes.</summary>
        public void SetUpSearchMode(string keyword, Func<SearchMode> createMode)
        {
            keywordModes[keyword] = createMode;
        }

        /// <summary>Enters a mode on top of the current one (an extension's mode, an action mode) with an empty query.</summary>
        public void EnterSearchMode(SearchMode mode)
        {
            EnterMode(mode, string.Empty);
        }

        /// <summary>Leaves the innermost sub-mode (Backspace on an empty query).</summary>
        public void ExitSearchMode()
        {
            if (subModes.Count == 0)
                return;
            var mode = subModes[subModes.Count - 1];
            subModes.RemoveAt(subModes.Count - 1);
            mode.Dispose();
            Reset(null);
        }

        public void ShowLargeFileSearchWindow(string openedBy)
        {
            OnShowLargeSearchWindow?.Invoke(Query, openedBy);
            Close();
        }

        public bool HandleHotkey(uint hotkey, bool fromHookedWindow)
        {
            if (hotkey == 0)
                return false;

            if (!fromHookedWindow && hotkey == Settings.NextItemHotkey)
            {
                MoveSelection(1);
                return true;
            }

            if (!fromHookedWindow && hotkey == Settings.PreviousItemHotkey)
            {
                MoveSelection(-1);
                return true;
            }

            if (hotkey == Settings.OpenActionsHotkey)
            {
                _ = OpenActionsAsync();
                return true;
            }

            var mode = ActiveMode;
            var row = mode.Results.FirstOrDefault(r => r.Hotkey == hotkey && r.IsSelectable);
            if (row != null)
            {
                _ = ExecuteItem(row);
                return true;
            }

            if (mode.Hotkeys.TryGetValue(hotkey, out var action))
            {
                if (action() == SearchBarHotkeyExecutionResult.ResetSearchBar)
                    Reset(null);
                return true;
            }

            return false;
        }

        /// <summary>Tab: complete a keyword, or enter the action mode of the selected row.</summary>
        public async Task OpenActionsAsync()
        {
            var mode = ActiveMode;
            var selected = mode.SelectedItem;
            var completion = (selected?.SearchItem as IKeywordAutoCompletion)?.AutoCompletionKeyword
                             ?? mode.GetAutoCompletion(Query);
            if (!string.IsNullOrEmpty(completion))
            {
                Query = completion;
                NotifyPutCursorToEnd();
                return;
            }

            var actionMode = await mode.CreateActionModeAsync(selected?.SearchItem);
            if (actionMode != null)
                EnterMode(actionMode, string.Empty);
        }

        /// <summary>Runs a row and reports it to ItemExecuted.</summary>
        public async Task ExecuteItem(ISearchItemViewModel item)
        {
            if (item == null || !item.CanExecute())
                return;

            var index = ActiveMode.Results.IndexOf(item);
            ItemExecuted?.Invoke(item.SearchItem, Query, index >= 0 ? index : (int?)null);
            try
            {
                await item.Execute();
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Executing a search item failed");
            }

            OnItemExecuted();
        }

        protected virtual void OnItemExecuted()
        {
            Close();
        }

        private protected void InjectDefaultMode(SearchMode mode)
        {
            var old = defaultMode;
            defaultMode = mode;
            if (old != null && old != mode)
                old.Dispose();
            if (subModes.Count == 0)
                ActiveMode = BaseMode;
        }

        private void EnterMode(SearchMode mode, string newQuery)
        {
            subModes.Add(mode);
            ActiveMode = mode;
            query = newQuery;
            OnPropertyChanged(nameof(Query));
            _ = mode.SearchAsync(query);
        }

        private void OnQueryChanged()
        {
            if (subModes.Count == 0)
            {
                var space = query.IndexOf(' ');
                if (space > 0 && keywordModes.TryGetValue(query.Substring(0, space), out var createMode))
                {
                    EnterMode(createMode(), query.Substring(space + 1));
                    return;
                }

                ActiveMode = BaseMode;
            }

            _ = ActiveMode.SearchAsync(query);
        }

        private void LeaveSubModes()
        {
            foreach (var mode in subModes)
                mode.Dispose();
            subModes.Clear();
            ActiveMode = BaseMode;
        }

        internal void MoveSelection(int step)
        {
            var rows = ActiveMode.Results;
            if (rows.Count == 0)
                return;
            var index = rows.IndexOf(ActiveMode.SelectedItem);
            for (var i = 0; i < rows.Count; i++)
            {
                index = ((index + step) % rows.Count + rows.Count) % rows.Count;
                if (rows[index].IsSelectable)
                {
                    ActiveMode.SelectedItem = rows[index];
                    return;
                }
            }
        }

        private async void OnModePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(SearchMode.SelectedItem) || !(sender is SearchMode mode) || mode.SelectedItem == null)
                return;

            var command = await mode.SelectedItem.Select();
            if (command == null || command.NewQuery == null || command.NewQuery == query)
                return;

            query = command.NewQuery;
            OnPropertyChanged(nameof(Query));
            if (command.UpdateSearchResults)
                OnQueryChanged();
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            foreach (var mode in subModes)
                mode.Dispose();
            subModes.Clear();
            defaultMode?.Dispose();
            recentFilesMode?.Dispose();
        }
    }

    /// <summary>The bar fixed in a file manager's taskbar: it stays open after a run.</summary>
    public class FixedSearchBarViewModel : SearchBarViewModel
    {
        public FixedSearchBarViewModel(SearchBarViewModelSettings settings, Func<SearchMode> getSearchMode)
            : base(settings, getSearchMode, null, null)
        {
        }

        /// <summary>The root item (PopupMenuItemViewModel) of the toolbar menu the view shows beside the bar.</summary>
        public object MenuBarRoot { get; set; }

        /// <summary>Replaces the bar's default mode with a prepared one.</summary>
        public void InjectSearchMode(SearchMode mode)
        {
            InjectDefaultMode(mode);
        }

        protected override void OnItemExecuted()
        {
            Reset(null);
        }
    }
}
