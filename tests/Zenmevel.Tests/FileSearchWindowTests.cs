using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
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
}
