/*
 * Code-behind for the file search window. It restores window, pane and column sizes from the
 * settings object and writes them back on close. It turns mouse, keyboard and grid events into
 * calls on the attached FileSearchWindowVM. Closing goes through the view model: a user close is
 * cancelled and replayed as vm.CloseWindow, and only a Close made inside CloseFromViewModel passes
 * OnClosing. Selection lives in vm.Selection, and the grid's SelectedIndex is kept in step with it
 * in both directions. SetViewModel must run after construction, or hotkeys, selection syncing and
 * most handlers do nothing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Zenmevel.Common;
using Zenmevel.Core;
using Zenmevel.Core.FileSearchWindow;
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;
using Zenmevel.Localization;
using Zenmevel.Main.Views;
using Zenmevel.Views;
using Zenmevel.Views.Utils;
using Zenmevel.Views.HighPerformanceList;
using NLog;

namespace Zenmevel.Main.FileSearchWindow;

public partial class FileSearchWindow
{
    private static readonly ILogger log = LogManager.GetCurrentClassLogger();

    private readonly FileSearchWindowSettings _settings;

    private bool _lockClose; // closed from within the view model
    /// <summary>
    /// True while a deferred vm.CloseWindow call is queued, so repeated close attempts before it
    /// runs queue only one call.
    /// </summary>
    private bool _asyncClosing;
    /// <summary>
    /// Set by a right-press on a row already inside a multi-row selection. The next
    /// ContextMenuOpening clears it instead of changing the selection, so the menu acts on the
    /// whole selection.
    /// </summary>
    private bool _skipRowSelectionOnDown;

    public FileSearchWindow(FileSearchWindowSettings settings)
    {
        InitializeComponent();
        Loaded += OnLoaded;
        StateChanged += OnStateChanged;
        // Sets the tooltip for the initial state, because StateChanged fires only on later
        // changes.
        UpdateMaximizeButtonHint();

        MouseHorizontalWheelEnabler.EnableMouseHorizontalWheelSupport(this);

        _settings = settings;
        // Needs both _settings and the elements created by InitializeComponent, so it must stay
        // after both.
        LoadSetting();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Unsubscribing means the search bar is focused only on the first Loaded, not on any later
        // reload.
        Loaded -= OnLoaded;
        ViewActions.ActivateAndFocus(this, SearchBar);
    }

    protected override void OnClosed(EventArgs e)
    {
        // Runs before DataContext is cleared because SaveSetting reads ShowPreview from the view
        // model.
        SaveSetting();

        // Break the Window <-> ViewModel reference cycle so the view model can be released.
        (DataContext as IDisposable)?.Dispose();
        DataContext = null;

        base.OnClosed(e);

        // Kick off a full GC right away because we've just released a pile of objects
        Task.Factory.StartNew(GC.Collect, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        // While a view model is attached, every close not made inside CloseFromViewModel is
        // cancelled and handed to vm.CloseWindow. With no view model, the close proceeds normally.
        if (!_lockClose && DataContext is FileSearchWindowVM vm)
        {
            e.Cancel = true;
            if (!_asyncClosing)
            {
                _asyncClosing = true;
                // BeginInvoke defers the view model call until this Closing event has returned, so
                // it does not run inside the window's own close sequence. The finally block resets
                // the flag even if CloseWindow throws.
                Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        vm.CloseWindow(nameof(OnClosing));
                    }
                    finally
                    {
                        _asyncClosing = false;
                    }
                });
            }
        }

        base.OnClosing(e);
    }

    public void CloseFromViewModel()
    {
        // A nested call while Close is already running returns without starting a second Close.
        if (_lockClose)
        {
            return;
        }

        _lockClose = true;
        try
        {
            Close();
        }
        finally
        {
            // Reset in finally so a cancelled or throwing Close does not leave later user closes
            // bypassing the view model.
            _lockClose = false;
        }
    }

    private void OnStateChanged(object sender, EventArgs e) => UpdateMaximizeButtonHint();

    private void UpdateMaximizeButtonHint()
    {
        // The text key follows the state: ToolTip1 when maximized, ToolTip2 otherwise. The same
        // text is also used as the UI Automation name.
        string hint = Loc.Get(WindowState == WindowState.Maximized ? LocKey.MaximizeButtonToolTip1 : LocKey.MaximizeButtonToolTip2);
        MaximizeButton.ToolTip = hint;
        AutomationProperties.SetName(MaximizeButton, hint);
    }

    private void LoadSetting()
    {
        // A stored zero is treated as no value, so the XAML size stays in place; the same holds
        // for the two borders below.
        if (_settings.WindowWidth != 0)
        {
            this.Width = _settings.WindowWidth;
        }

        if (_settings.WindowHeight != 0)
        {
            this.Height = _settings.WindowHeight;
        }

        if (_settings.PreviewWidth != 0)
        {
            PreviewBorder.Width = _settings.PreviewWidth;
        }

        if (_settings.SideBarWidth != 0)
        {
            SideBarBorder.Width = _settings.SideBarWidth;
        }

        foreach (FileSearchWindowSettings.ColumnSettings column in _settings.Columns)
        {
            // Each known id maps to one of the four named grid columns. Any other id throws
            // ArgumentException, which stops the loop partway.
            DataGridTemplateColumn searchItemColumn = column.Id switch
            {
                FileSearchWindowVM.ColumnFileName => FileNameColumn,
                FileSearchWindowVM.ColumnPath => PathColumn,
                FileSearchWindowVM.ColumnSize => SizeColumn,
                FileSearchWindowVM.ColumnDateModified => DateModifiedColumn,
                _ => throw new ArgumentException()
            };

            // A null width leaves that column at its XAML width.
            if (column.Width != null)
            {
                searchItemColumn.Width = column.Width.Value;
            }
        }
    }

    private void SaveSetting()
    {
        // The casts truncate, so a width of 812.6 is stored as 812.
        _settings.WindowWidth = (int) Width;
        _settings.WindowHeight = (int) Height;

        FileSearchWindowVM vm = DataContext as FileSearchWindowVM;
        if (vm != null)
        {
            // A null ShowPreview is stored as false.
            _settings.ShowPreview = vm.ShowPreview ?? false;
        }

        // NaN means the border has no explicit width, and in that case the previously stored value
        // is left unchanged.
        if (!double.IsNaN(PreviewBorder.Width))
        {
            _settings.PreviewWidth = (int) PreviewBorder.Width;
        }

        if (!double.IsNaN(SideBarBorder.Width))
        {
            _settings.SideBarWidth = (int) SideBarBorder.Width;
        }

        foreach (FileSearchWindowSettings.ColumnSettings column in _settings.Columns)
        {
            DataGridTemplateColumn searchItemColumn = column.Id switch
            {
                FileSearchWindowVM.ColumnFileName => FileNameColumn,
                FileSearchWindowVM.ColumnPath => PathColumn,
                FileSearchWindowVM.ColumnSize => SizeColumn,
                FileSearchWindowVM.ColumnDateModified => DateModifiedColumn,
                _ => throw new ArgumentException()
            };

            // Only the numeric Value of the DataGridLength is kept, truncated to int, and its unit
            // type is not saved.
            column.Width = (int) searchItemColumn.Width.Value;
        }
    }

    public void SetViewModel(FileSearchWindowVM vm)
    {
        // DataContext must be set before SetupHotkeys, which reads the view model from it.
        DataContext = vm;
        vm.ShowPreview = _settings.ShowPreview;
        vm.Selection.SelectionChanged += OnSelectionModelChanged;

        SetupHotkeys();
    }

    private void SetupHotkeys()
    {
        if (DataContext is FileSearchWindowVM vm)
        {
            foreach (uint hotkeyData in vm.Hotkeys)
            {
                // Each packed hotkey value is decoded into a WPF key and modifiers. The original
                // uint is captured by the command and passed back unchanged to HandleHotkey.
                HotkeyUtils.GetWpfHotkey(hotkeyData, out Key wpfKey, out ModifierKeys wpfModifiers);
                var keyBinding = new KeyBinding
                {
                    Command = new RelayCommand(_ => vm.HandleHotkey(hotkeyData)),
                    Key = wpfKey,
                    Modifiers = wpfModifiers
                };
                InputBindings.Add(keyBinding);
            }
        }
    }

    public void PutSearchBoxCursorToEnd()
    {
        log.Debug($"Put cursor to end | searchBar.Text: '{SearchBar?.Text ?? string.Empty}'");
        SearchBar?.Focus();
        // The null-conditional chain yields null if SearchBar or its Text is null, and then the
        // caret is left where it is.
        int? length = SearchBar?.Text?.Length;
        if (length != null)
        {
            SearchBar.CaretIndex = length.Value;
        }
    }

    public void SelectAllInSearchBox()
    {
        SearchBar?.Focus();
        SearchBar?.SelectAll();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        // Uses the same view-model path as OnClosing; Close is called directly only when no view
        // model is attached.
        if (DataContext is FileSearchWindowVM vm)
        {
            vm.CloseWindow(nameof(CloseButton_Click));
        }
        else
        {
            Close();
        }
    }

    private void MinimizeButton_Click(object sender, RoutedEventArgs e) => SystemCommands.MinimizeWindow(this);

    private void MaximizeButton_Click(object sender, RoutedEventArgs e)
    {
        if (WindowState == WindowState.Maximized)
        {
            SystemCommands.RestoreWindow(this);
        }
        else
        {
            SystemCommands.MaximizeWindow(this);
        }
    }

    private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left)
        {
            if (DataContext is FileSearchWindowVM vm)
            {
                vm.ExecuteSelectedSearchItem();
            }
        }
    }

    private async void DataGridRow_MouseMove(object sender, MouseEventArgs e)
    {
        // Any move with the left button held can start a drag. Rows for deleted items, or items
        // that are not IPathItem, are ignored.
        if (e.LeftButton == MouseButtonState.Pressed && e.OriginalSource is DependencyObject)
        {
            if (sender is not DataGridRow dataGridRow)
            {
                return;
            }

            if (dataGridRow.DataContext is not PathSearchItemViewModel { IsDeleted: false } vm)
            {
                return;
            }

            if (vm.SearchItem is not IPathItem pathItem)
            {
                return;
            }

            // The path is awaited, so the drag begins only after GetPath completes.
            string path = await pathItem.GetPath();
            DragDropUtil.DragFile(dataGridRow, path);
        }
    }

    private void DataGridRow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is not FileSearchWindowVM vm)
        {
            return;
        }

        if (sender is not DataGridRow row)
        {
            return;
        }

        // IndexFromContainer returns -1 when the row is not a container the grid currently knows,
        // and that case is skipped.
        int index = DataGrid.ItemContainerGenerator.IndexFromContainer(row);
        if (index < 0)
        {
            return;
        }

        // Selection is decided by the view model, using the held modifier keys, rather than by the
        // DataGrid's built-in click handling.
        vm.HandleRowSelectionGesture(index, Keyboard.Modifiers);

        // For the placeholder row, marking the event handled keeps the grid's default mouse-down
        // handling from acting on it after the row is focused.
        if (row.DataContext == vm.PlaceholderResultItem)
        {
            row.Focus();
            e.Handled = true;
        }
    }

    private void DataGridRow_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is not FileSearchWindowVM vm)
        {
            return;
        }

        if (sender is not DataGridRow row)
        {
            return;
        }

        int index = DataGrid.ItemContainerGenerator.IndexFromContainer(row);
        if (index < 0)
        {
            return;
        }

        // Right-pressing a row that is part of a multi-row selection records it as the menu target
        // and marks the event handled, so the grid does not shrink the selection to that row. Any
        // other right-press falls through, and ContextMenuOpening makes sure the row is selected.
        if (vm.Selection.IsSelected(index) && vm.Selection.Count > 1)
        {
            vm.SetContextMenuTargetIndex(index);
            e.Handled = true;
            _skipRowSelectionOnDown = true;
        }
    }

    private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is not FileSearchWindowVM vm)
        {
            return;
        }

        if (e.OriginalSource is not DependencyObject source)
        {
            return;
        }

        // Keep row-triggered commands and right-click context menu handling centralized above.
        if (source.FindAncestor<DataGridRow>() != null)
        {
            return;
        }

        // Preserve normal DataGrid chrome interactions.
        if (source.FindAncestor<DataGridColumnHeader>() != null || source.FindAncestor<ScrollBar>() != null)
        {
            return;
        }

        // Reached only for clicks outside rows, column headers and scrollbars, such as empty list
        // space or other parts of the window.
        vm.ClearSelectionAndFocus();
    }

    private async void DataGridRow_ContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        if (DataContext is not FileSearchWindowVM vm)
        {
            return;
        }

        // Marked handled so WPF opens no menu of its own; the view model shows the menu after the
        // await below.
        e.Handled = true;

        // The handler is attached to cells, so the sender is cast directly to DataGridCell.
        var cell = (DataGridCell) sender;
        DataGridRow row = DataGridRow.GetRowContainingElement(cell);
        int index = DataGrid.ItemContainerGenerator.IndexFromContainer(row);

        log.Debug($"ContextMenuOpening row index: {index} - skipRowSelectionOnDown={_skipRowSelectionOnDown} - DataGrid.SelectedItems.Count={DataGrid.SelectedItems.Count}");

        if (_skipRowSelectionOnDown)
        {
            _skipRowSelectionOnDown = false;
        }
        else
        {
            vm.EnsureRowInSelectionForContextMenu(index);
        }

        await vm.ShowMenuForSelectedSearchItem();
    }

    // The view model's selection is the one that counts: a row the grid selects by itself becomes
    // the selection, and the selection's current row is shown as the grid's selected row.
    private void DataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        // The IsSelected check stops a loop. When OnSelectionModelChanged sets SelectedIndex to
        // the current row, that row is already selected, so nothing is sent back to the view
        // model.
        if (DataContext is FileSearchWindowVM vm && DataGrid.SelectedIndex >= 0 && !vm.Selection.IsSelected(DataGrid.SelectedIndex))
        {
            vm.HandleRowSelectionGesture(DataGrid.SelectedIndex, ModifierKeys.None);
        }
    }

    private void OnSelectionModelChanged(object sender, global::Zenmevel.Core.FileSearchWindow.SelectionChangedEventArgs e)
    {
        // Bounds check against the grid's items. For example, a current index of 5 with only 3
        // items leaves the grid untouched.
        if (DataContext is FileSearchWindowVM vm && vm.Selection.CurrentIndex >= 0 && vm.Selection.CurrentIndex < DataGrid.Items.Count)
        {
            DataGrid.SelectedIndex = vm.Selection.CurrentIndex;
            DataGrid.ScrollIntoView(DataGrid.Items[vm.Selection.CurrentIndex]);
        }
    }

    private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
    {
        if (DataContext is not FileSearchWindowVM vm)
        {
            return;
        }

        // On the first click of a column, Size and DateModified sort descending and the other
        // columns ascending. Each later click flips the column's current direction.
        ListSortDirection newDirection = e.Column.SortDirection switch
        {
            null => e.Column.SortMemberPath switch
            {
                FileSearchWindowVM.ColumnSize or FileSearchWindowVM.ColumnDateModified => ListSortDirection.Descending,
                _ => ListSortDirection.Ascending
            },
            ListSortDirection.Ascending => ListSortDirection.Descending,
            ListSortDirection.Descending => ListSortDirection.Ascending,
            _ => throw new ArgumentOutOfRangeException()
        };

        vm.SortDescription = new SortDescription(e.Column.SortMemberPath, newDirection);
        e.Handled = true; // we have custom ordering
    }

    private void SearchBar_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        ModifierKeys modifiers = Keyboard.Modifiers;
        log.Trace($"Key: {e.Key} - mod: {modifiers}");

        if (DataContext is FileSearchWindowVM vm)
        {
            // Whether the search box has selected text is passed to the routing. Navigation
            // started from the search bar never extends the selection.
            e.Handled = FileSearchWindowKeyRouting.TryHandleSearchBarPreviewKeyDown(
                e.Key,
                modifiers,
                !string.IsNullOrEmpty(SearchBar.SelectedText),
                direction => vm.HandleSelectionNavigationGesture(direction, false, GetVisibleRowCountEstimate()),
                vm.HandleHotkey);

            return;
        }
    }

    private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        ModifierKeys modifiers = Keyboard.Modifiers;
        log.Trace($"Key: {e.Key} - mod: {modifiers} - e.OriginalSource: {e.OriginalSource?.GetType().Name} - Keyboard.FocusedElement:{Keyboard.FocusedElement?.GetType().Name}");

        if (DataContext is FileSearchWindowVM vm)
        {
            // Unlike the search bar, navigation from the grid may extend the selection, and
            // Select-All goes to vm.SelectAll.
            e.Handled = FileSearchWindowKeyRouting.TryHandleDataGridPreviewKeyDown(
                e.Key,
                modifiers,
                vm.SelectAll,
                (direction, extendSelection) => vm.HandleSelectionNavigationGesture(direction, extendSelection, GetVisibleRowCountEstimate()),
                vm.HandleHotkey);
            log.Debug($"  -> Handled: {e.Handled}");
        }
    }

    /// <summary>
    /// Estimates a page size for page navigation, never less than 1. With item-based scrolling,
    /// ViewportHeight counts rows, so 17.6 gives 17. With pixel scrolling it is divided by
    /// RowHeight, so 440 / 22 gives 20. The last fallback divides the grid's whole ActualHeight,
    /// headers included.
    /// </summary>
    private int GetVisibleRowCountEstimate()
    {
        ScrollViewer scrollViewer = DataGrid.FindDescendant<ScrollViewer>();
        if (scrollViewer is { ViewportHeight: > 0 })
        {
            if (scrollViewer.CanContentScroll)
            {
                return Math.Max(1, (int) Math.Floor(scrollViewer.ViewportHeight));
            }
            if (DataGrid.RowHeight > 0)
            {
                return Math.Max(1, (int) Math.Floor(scrollViewer.ViewportHeight / DataGrid.RowHeight));
            }
        }

        if (DataGrid.RowHeight > 0 && DataGrid.ActualHeight > 0)
        {
            return Math.Max(1, (int) Math.Floor(DataGrid.ActualHeight / DataGrid.RowHeight));
        }

        return 1;
    }

    private void HorizontalScrollForwarder_PreviewMouseHorizontalWheel(object sender, RoutedEventArgs e)
    {
        // Uses the first ScrollViewer found below the element that raised the event.
        ScrollViewer scrollViewer = ((UIElement) sender).FindDescendant<ScrollViewer>();
        if (scrollViewer == null)
        {
            return;
        }

        int horizontalDelta = ((MouseHorizontalWheelEventArgs) e).HorizontalDelta;
        // WM_MOUSEHWHEEL: a negative delta is a tilt to the left.
        if (horizontalDelta < 0)
        {
            // Each event scrolls one line, whatever the size of the delta.
            scrollViewer.LineLeft();
        }
        else
        {
            scrollViewer.LineRight();
        }

        e.Handled = true;
    }
}
