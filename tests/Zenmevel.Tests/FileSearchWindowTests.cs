using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Zenmevel.Common;
using Zenmevel.Core.FileSearchWindow;
using Xunit;

namespace Zenmevel.Tests
{
    public class FileSearchWindowKeyRoutingTests
    {
        private sealed class Calls
        {
            public readonly List<string> Log = new List<string>();
            public void SelectAll() => Log.Add("all");

            public void Navigate(FileSearchWindowSelectionNavigation n, bool extend) => Log.Add(n + (extend ? "+" : ""));

            public bool Hotkey(uint hotkey)
            {
                Log.Add("hotkey " + hotkey);
                return true;
            }

            public bool Grid(Key key, ModifierKeys modifiers) =>
                FileSearchWindowKeyRouting.TryHandleDataGridPreviewKeyDown(key, modifiers, SelectAll, Navigate, Hotkey);

            public bool SearchBar(Key key, ModifierKeys modifiers, bool hasSelectedText) =>
                FileSearchWindowKeyRouting.TryHandleSearchBarPreviewKeyDown(key, modifiers, hasSelectedText, n => Navigate(n, false), Hotkey);
        }

        // Keys that reach a command hotkey go through HotkeyUtils.MakeHotkey (KeyInterop), which Mono
        // does not implement; these cover every route that ends before it.
        [Fact]
        public void Grid_RoutesSelectAllAndNavigation_AndLeavesOtherKeysToTheGrid()
        {
            var c = new Calls();
            Assert.True(c.Grid(Key.A, ModifierKeys.Control));
            Assert.True(c.Grid(Key.Down, ModifierKeys.None));
            Assert.True(c.Grid(Key.End, ModifierKeys.Shift));
            Assert.True(c.Grid(Key.PageUp, ModifierKeys.None));
            Assert.False(c.Grid(Key.F, ModifierKeys.None));
            Assert.False(c.Grid(Key.Down, ModifierKeys.Control));
            Assert.False(c.Grid(Key.Delete, ModifierKeys.Shift));
            Assert.False(c.Grid(Key.C, ModifierKeys.Alt));
            Assert.Equal(new[] { "all", "Next", "Last+", "PageUp" }, c.Log);
        }

        [Fact]
        public void SearchBar_PagesTheList_AndLeavesArrowsAndTextCopyToTheTextBox()
        {
            var c = new Calls();
            Assert.True(c.SearchBar(Key.PageDown, ModifierKeys.None, false));
            Assert.False(c.SearchBar(Key.PageDown, ModifierKeys.Shift, false));
            Assert.False(c.SearchBar(Key.Down, ModifierKeys.None, false));
            Assert.False(c.SearchBar(Key.C, ModifierKeys.Control, true));
            Assert.False(c.SearchBar(Key.A, ModifierKeys.Control, false));
            Assert.Equal(new[] { "PageDown" }, c.Log);
        }
    }

    public class PlacementCalculatorTests
    {
        [Fact]
        public void SelectionSizeIsAllowedConfirmedOrRefused()
        {
            Assert.Equal(SearchDisplayMode.Standard, PlacementCalculator.Place(100, 100, 1000).Kind);
            Assert.Equal(SearchDisplayMode.ConfirmLarge, PlacementCalculator.Place(101, 100, 1000).Kind);
            Assert.Equal(SearchDisplayMode.ConfirmLarge, PlacementCalculator.Place(1000, 100, 1000).Kind);
            IndexPlacement refused = PlacementCalculator.Place(1001, 100, 1000);
            Assert.Equal(SearchDisplayMode.RefuseTooLarge, refused.Kind);
            Assert.Equal(1001, refused.Count);
        }
    }

    public class SelectionModelTests
    {
        private static SelectionModel Model(int total)
        {
            var model = new SelectionModel();
            model.SetTotalCount(total);
            return model;
        }

        [Fact]
        public void SelectAllOverAMillionRows_ThenDeselect_CountsWithoutMaterialising()
        {
            var model = Model(1_000_000);
            model.SelectAll();
            model.Deselect(5);
            model.Toggle(999_999);

            Assert.Equal(SelectionMode.InvertedSet, model.Mode);
            Assert.Equal(999_998, model.Count);
            Assert.False(model.IsSelected(5));
            Assert.True(model.IsSelected(6));
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 6 }, model.EnumerateIndices().Take(6));
            Assert.Equal(999_998, model.EnumerateIndices().Last());
        }

        [Fact]
        public void RangesMergeAndSplit_AndTheSnapshotKeepsItsState()
        {
            var model = Model(100);
            model.SelectRange(10, 19, replace: true);
            model.SelectRange(20, 24, replace: false);
            SelectionSnapshot snapshot = model.CreateSnapshot();
            model.Deselect(15);

            Assert.Equal(14, model.Count);
            Assert.Equal(Enumerable.Range(10, 15), snapshot.EnumerateSelected());
            Assert.Equal(Enumerable.Range(10, 5).Concat(Enumerable.Range(16, 9)), model.EnumerateIndices());
            Assert.Equal(24, model.CurrentIndex);
        }

        [Fact]
        public void SingleSelectedIndex_IsFoundInBothModes()
        {
            var model = Model(3);
            Assert.False(model.TryGetSingleSelectedIndex(out _));
            model.SelectSingle(2);
            Assert.True(model.TryGetSingleSelectedIndex(out int explicitIndex));
            Assert.Equal(2, explicitIndex);

            model.SelectAll();
            model.Deselect(0);
            model.Deselect(2);
            Assert.True(model.TryGetSingleSelectedIndex(out int invertedIndex));
            Assert.Equal(1, invertedIndex);
        }

        [Fact]
        public void Events_DeltaForOneRow_BulkForMany_NoneWithoutChange()
        {
            var model = Model(10);
            var events = new List<SelectionChangedEventArgs>();
            model.SelectionChanged += (_, e) => events.Add(e);

            model.Select(3);
            model.Select(3);
            model.SelectAll();
            model.SelectAll();
            model.SetTotalCount(20);

            Assert.Equal("Delta Bulk Bulk", string.Join(" ", events.Select(e => e.Kind)));
            Assert.Equal(new[] { 3 }, events[0].AffectedIndices);
            Assert.Equal(0, model.Count);
            Assert.Equal(-1, model.Anchor);
        }

        [Fact]
        public void OutOfRangeIndicesAreIgnored_AndANegativeTotalIsRefused()
        {
            var model = Model(5);
            model.Select(5);
            model.Toggle(-1);
            Assert.Equal(0, model.Count);
            Assert.Throws<ArgumentOutOfRangeException>(() => model.SetTotalCount(-1));
        }
    }

    public class SelectionOperationsTests
    {
        [Fact]
        public void ShiftClickExtendsFromTheAnchor_CtrlClickToggles()
        {
            var model = new SelectionModel();
            model.SetTotalCount(50);
            int current = SelectionOperations.ApplySelection(model, -1, 10, toggle: false, extend: false);
            current = SelectionOperations.ApplySelection(model, current, 14, toggle: false, extend: true);
            Assert.Equal(Enumerable.Range(10, 5), model.EnumerateIndices());
            Assert.Equal(10, model.Anchor);

            current = SelectionOperations.ApplySelection(model, current, 6, toggle: false, extend: true);
            Assert.Equal(Enumerable.Range(6, 5), model.EnumerateIndices());

            current = SelectionOperations.ApplySelection(model, current, 30, toggle: true, extend: false);
            Assert.Equal(30, current);
            Assert.Equal(6, model.Count);
            Assert.Equal(current, SelectionOperations.ApplySelection(model, current, 50, toggle: false, extend: false));
        }

        [Fact]
        public void KeyboardMovesClampToTheList_AndShiftMovesKeepTheAnchor()
        {
            var model = new SelectionModel();
            model.SetTotalCount(20);
            Assert.Equal(19, SelectionOperations.MoveSelection(model, 15, 20, 10, extend: false));
            Assert.Equal(0, SelectionOperations.MoveSelection(model, 3, 20, -10, extend: false));
            Assert.Equal(new[] { 0 }, model.EnumerateIndices());

            int current = SelectionOperations.MoveSelection(model, 5, 20, 0, extend: false);
            current = SelectionOperations.MoveSelection(model, current, 20, 3, extend: true);
            current = SelectionOperations.MoveSelection(model, current, 20, -6, extend: true);
            Assert.Equal(2, current);
            Assert.Equal(5, model.Anchor);
            Assert.Equal(Enumerable.Range(2, 4), model.EnumerateIndices());
            Assert.Equal(-1, SelectionOperations.MoveSelection(model, 3, 0, 1, extend: false));
        }
    }

    public class FileSearchWindowSettingsTests
    {
        [Fact]
        public void ColumnsStartWithTheFourDefaults_AndAChangedWidthIsSavedAndLoaded()
        {
            var settings = new FileSearchWindowSettings();
            Assert.Equal(new[] { "FileName", "Path", "Size", "DateModified" }, settings.Columns.Select(c => c.Id));
            settings.Columns[2].Width = 120;
            settings.WindowWidth = 900;

            var loaded = new FileSearchWindowSettings();
            loaded.LoadSetting(settings.SaveSetting());
            Assert.Equal(120, loaded.Columns.Single(c => c.Id == FileSearchWindowSettings.Column.Size).Width);
            Assert.Null(loaded.Columns[0].Width);
            Assert.Equal(900, loaded.WindowWidth);
        }
    }

    /// <summary>
    /// FileSearchWindowVM searching the engine stand-in over a folder each test writes: paging,
    /// facets, sorting, navigation and the commands run on the selection.
    /// </summary>
    public class FileSearchWindowVMTests : IDisposable
    {
        private readonly string root;
        private readonly uniffi.zenmevel_engine.ZenmevelEngine engine;
        private readonly Zenmevel.Core.FileSearch.FileSearchEngine searchEngine;
        private readonly FileSearchWindowVM vm;
        private Zenmevel.Core.Commands.CommandContext lastContext;

        private sealed class RecordingHandler : Zenmevel.Core.Commands.IBuiltinCommandHandler, Zenmevel.Core.Commands.ICommandViewModel
        {
            private readonly FileSearchWindowVMTests owner;
            public RecordingHandler(FileSearchWindowVMTests owner) => this.owner = owner;
            public Zenmevel.Core.Commands.BuiltinCommandType Type => Zenmevel.Core.Commands.BuiltinCommandType.CopyPathAction;
            public string DisplayName => "copy path";
            public Zenmevel.Views.Icons.PackIconKind Icon => default;
            public string Title => DisplayName;

            public Zenmevel.Core.Commands.ICommandViewModel CreateViewModel(Zenmevel.Core.Commands.CommandContext context, string arg)
            {
                owner.lastContext = context;
                return this;
            }

            public System.Threading.Tasks.Task<Zenmevel.Views.Icons.IIcon> LoadIcon(int size) => System.Threading.Tasks.Task.FromResult<Zenmevel.Views.Icons.IIcon>(null);
            public System.Threading.Tasks.Task Execute() => System.Threading.Tasks.Task.CompletedTask;
            public bool CanExecute() => true;
        }

        public FileSearchWindowVMTests()
        {
            root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zenmevel-window-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "reports"));
            System.IO.File.WriteAllText(System.IO.Path.Combine(root, "report1.txt"), "a");
            System.IO.File.WriteAllText(System.IO.Path.Combine(root, "report2.md"), "bb");
            System.IO.File.WriteAllText(System.IO.Path.Combine(root, "report3.png"), "cccccc");
            System.IO.File.WriteAllText(System.IO.Path.Combine(root, "other.txt"), "dddd");
            System.IO.File.WriteAllText(System.IO.Path.Combine(root, "reports", "report4.txt"), "eee");
            engine = new uniffi.zenmevel_engine.ZenmevelEngine("test-user", System.IO.Path.Combine(root, "engine.log"), root);
            engine.AddFolderSourceWithOptions(new uniffi.zenmevel_engine.CustomFolderSpec(root,
                new uniffi.zenmevel_engine.ScoringWeights(new List<uniffi.zenmevel_engine.PriorityNote>(), new List<uniffi.zenmevel_engine.PriorityRank>(),
                    new List<uniffi.zenmevel_engine.PriorityEntry>(), new List<uniffi.zenmevel_engine.PriorityLabel>()),
                new List<string>(), uniffi.zenmevel_engine.CustomIndexUpdateType.Never, 0, 0, 0, false));
            var fileSearchSettings = new Zenmevel.Core.FileSearch.FileSearchSettings();
            searchEngine = new Zenmevel.Core.FileSearch.FileSearchEngine(fileSearchSettings, null, root,
                () => new List<Zenmevel.Core.FileSearch.ListNtfsVolumes.Volume>(), engine);
            vm = new FileSearchWindowVM(searchEngine, fileSearchSettings, new Zenmevel.Core.ViewModels.PathSearchItemFactory(null),
                new Zenmevel.Core.ShellOpener(new Zenmevel.Core.Settings.ZenmevelSettings()), null,
                new Zenmevel.Core.Commands.CommandViewModelFactory(new[] { new RecordingHandler(this) }), new Zenmevel.Core.Actions.ActionRegistry());
        }

        public void Dispose()
        {
            vm.Dispose();
            engine.Shutdown();
            engine.Dispose();
            System.IO.Directory.Delete(root, true);
        }

        private void Search(string query)
        {
            vm.Query = query;
            vm.SearchTask.Wait();
        }

        private List<Zenmevel.Core.ViewModels.PathSearchItemViewModel> Rows(int offset, int count) =>
            vm.ResultsProvider.FetchRangeAsync(offset, count, default).Result.Cast<Zenmevel.Core.ViewModels.PathSearchItemViewModel>().ToList();

        private long Count(string facet) => long.Parse(vm.Facets.Single(f => f.Key == facet).CountText);

        [Fact]
        public void QueryIsSearchedInTheEngineAndPagedIntoRows()
        {
            Search("report");
            Assert.Equal(5, vm.TotalCount);
            Assert.Equal(5, vm.ResultsProvider.Count);
            Assert.Equal(5, vm.Selection.TotalCount);
            var rows = Rows(0, 2).Concat(Rows(2, 3)).ToList();
            Assert.Equal(new[] { "report1.txt", "report2.md", "report3.png", "report4.txt", "reports" }, rows.Select(r => r.Title).OrderBy(t => t, StringComparer.Ordinal));
            Assert.Equal(System.IO.Path.Combine(root, "reports", "report4.txt"), rows.Single(r => r.Title == "report4.txt").Path);

            Search("   ");
            Assert.Equal(0, vm.TotalCount);
        }

        [Fact]
        public void RowsCarryTheHitsSizeAndDateOfChange()
        {
            Search("report2");
            var row = Rows(0, 1).Single();
            Assert.Equal(2UL, row.Size);
            Assert.InRange((row.DateModified - System.IO.File.GetLastWriteTimeUtc(row.Path)).TotalMilliseconds, -1, 1);
        }

        [Fact]
        public void FacetsAreCountedOverTheQuery_AndASelectedFacetNarrowsTheResults()
        {
            Search("report");
            Assert.Equal(1, Count("folder"));
            Assert.Equal(3, Count("document"));
            Assert.Equal(1, Count("picture"));
            Assert.Equal(0, Count("other"));
            Assert.False(vm.Facets.Single(f => f.Key == "video").IsEnabled);

            vm.Facets.Single(f => f.Key == "document").IsSelected = true;
            vm.SearchTask.Wait();
            Assert.Equal(3, vm.TotalCount);
            Assert.Equal(new[] { "report1.txt", "report2.md", "report4.txt" }, Rows(0, 10).Select(r => r.Title).OrderBy(t => t, StringComparer.Ordinal));
            Assert.Equal(1, Count("picture"));

            vm.Facets.Single(f => f.Key == "folder").IsSelected = true;
            vm.SearchTask.Wait();
            Assert.Equal(4, vm.TotalCount);

            vm.TimeBucket = FacetTimeBucket.Older;
            vm.SearchTask.Wait();
            Assert.Equal(0, vm.TotalCount);

            // A new query is counted anew, still narrowed by the facets.
            vm.TimeBucket = null;
            Search("other");
            Assert.Equal(1, vm.TotalCount);
            Assert.Equal(1, Count("document"));
            Assert.Equal(0, Count("folder"));
        }

        [Fact]
        public void ColumnSortOrdersTheEngineResults()
        {
            Search("report");
            vm.SortDescription = new System.ComponentModel.SortDescription(FileSearchWindowVM.ColumnSize, System.ComponentModel.ListSortDirection.Descending);
            vm.SearchTask.Wait();
            Assert.Equal("report3.png", Rows(0, 1).Single().Title);
            vm.SortDescription = new System.ComponentModel.SortDescription(FileSearchWindowVM.ColumnFileName, System.ComponentModel.ListSortDirection.Ascending);
            vm.SearchTask.Wait();
            Assert.Equal("report1.txt", Rows(0, 1).Single().Title);
        }

        [Fact]
        public void NavigationGesturesMoveAndExtendTheSelection()
        {
            Search("report");
            vm.HandleSelectionNavigationGesture(FileSearchWindowSelectionNavigation.Next, false, 2);
            Assert.Equal(1, vm.Selection.CurrentIndex);
            vm.HandleSelectionNavigationGesture(FileSearchWindowSelectionNavigation.PageDown, false, 2);
            Assert.Equal(3, vm.Selection.CurrentIndex);
            vm.HandleSelectionNavigationGesture(FileSearchWindowSelectionNavigation.Last, true, 2);
            Assert.Equal(2, vm.Selection.Count);
            Assert.True(vm.Selection.IsSelected(4));
            vm.HandleSelectionNavigationGesture(FileSearchWindowSelectionNavigation.First, false, 2);
            Assert.Equal(1, vm.Selection.Count);
            Assert.True(vm.Selection.IsSelected(0));

            vm.EnsureRowInSelectionForContextMenu(3);
            Assert.Equal(new[] { 3 }, vm.Selection.EnumerateIndices());
            vm.SelectAll();
            Assert.Equal(5, vm.Selection.Count);
            vm.ClearSelectionAndFocus();
            Assert.Equal(0, vm.Selection.Count);
        }

        [Fact]
        public void CommandsRunOnTheSelectedRowsPathsFromTheEnginePages()
        {
            Search("report");
            var command = new Zenmevel.Core.Commands.BuiltinCommand { Type = Zenmevel.Core.Commands.BuiltinCommandType.CopyPathAction };
            Assert.False(vm.ExecuteCommand(command).Result);

            vm.HandleRowSelectionGesture(1, ModifierKeys.None);
            vm.HandleRowSelectionGesture(3, ModifierKeys.Control);
            Assert.True(vm.ExecuteCommand(command).Result);
            var expected = Rows(0, 5).Select(r => r.Path).ToList();
            var selected = lastContext.SelectedFiles.MaterializeAsync(10, default).Result.Select(e => e.Path);
            Assert.Equal(new[] { expected[1], expected[3] }, selected);
            Assert.Equal(expected[1], lastContext.WindowSwitcher().Result);

            vm.SelectAll();
            Assert.Equal(5, lastContextAfter(command).SelectedFiles.Count);
        }

        private Zenmevel.Core.Commands.CommandContext lastContextAfter(Zenmevel.Core.Commands.ICommandItem command)
        {
            Assert.True(vm.ExecuteCommand(command).Result);
            return lastContext;
        }
    }
}
