/*
 * Exposes a HighPerformanceDataGrid to UI Automation as a list whose children are a fixed pool of
 * row peers, created once and sized from the screen height and row height.
 * MaterializeVisualizedItems walks the grid's visual tree for realized DataGridRows, sorts them by
 * index and copies a RowState snapshot of each into the pool slot by slot; slots left over get an
 * unrealized state. ScheduleRefresh queues one materialization at ContextIdle and drops further
 * requests while it is pending, and CancelRefresh aborts it. Pattern calls on a row peer go back
 * through the owner's SelectItem, RemoveItemFromSelection or ScrollItemIntoView. These run on the
 * grid's dispatcher and first confirm the slot's row still holds the same item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Zenmevel.Views.HighPerformanceList
{
    sealed class HighPerformanceGridAutomationPeer : FrameworkElementAutomationPeer, ISelectionProvider
    {
        private const int VisualHandleBufferSize = 32;
        private const int MaxVisualHandleSize = 256;
        private const int VisualHandlePadding = 16;

        private readonly HighPerformanceDataGrid _dataGrid;
        private readonly List<RowItemAutomationPeer> _itemPeers;
        private readonly List<AutomationPeer> _children;
        /// <summary>
        /// Holds the queued refresh while it is pending; it is set to null when the refresh starts
        /// or is cancelled.
        /// </summary>
        private DispatcherOperation _pendingMaterialization;
        /// <summary>
        /// Items.Count as of the last materialization; it feeds the list name and the set size of
        /// each row, and a change in it counts as a structure change.
        /// </summary>
        private int _materializedItemCount;
        /// <summary>
        /// Stays false until a materialization has run on the dispatcher thread, so the first pass
        /// never raises a children-changed event.
        /// </summary>
        private bool _hasInitialMaterialization;

        public HighPerformanceGridAutomationPeer(HighPerformanceDataGrid owner) : base(owner)
        {
            _dataGrid = owner ?? throw new ArgumentNullException(nameof(owner));

            var visualHandleSize = GetVisualHandleSize(owner);
            // The pool size is fixed for the peer's lifetime; a slot is identified by its visual
            // index, not by the item it shows, and only its state changes when rows scroll.
            _itemPeers = Enumerable.Range(0, visualHandleSize).Select(visualIndex => new RowItemAutomationPeer(this, owner, visualIndex)).ToList();
            // The same list instance is returned by GetChildrenCore every time, since the set of
            // child peers never changes.
            _children = _itemPeers.Cast<AutomationPeer>().ToList();
            MaterializeVisualizedItems(notifyChildrenChanged: false);
        }

        #region ISelectionProvider

        /// <summary>
        /// Any selection mode other than Single reports multiple selection, although SelectItem
        /// itself only ever sets one SelectedIndex.
        /// </summary>
        bool ISelectionProvider.CanSelectMultiple => _dataGrid.SelectionMode != DataGridSelectionMode.Single;

        bool ISelectionProvider.IsSelectionRequired => false;

        IRawElementProviderSimple[] ISelectionProvider.GetSelection()
        {
            // Built from the slot snapshots, so selected items without a realized row are not
            // reported, and a selection change shows only after the next materialization.
            return
                _itemPeers.Where(peer => peer.IsRealized && peer.IsSelected).Select(ProviderFromPeer)
                    .Where(provider => provider != null).ToArray();
        }

        #endregion ISelectionProvider

        public override object GetPattern(PatternInterface patternInterface)
        {
            // The list peer itself implements ISelectionProvider; all other patterns come from the
            // framework element peer.
            return patternInterface == PatternInterface.Selection ? this : base.GetPattern(patternInterface);
        }

        internal void ScheduleRefresh()
        {
            // Coalesces requests: the pending refresh reads the grid's state when it runs, so a
            // second queued one would add nothing.
            if (_pendingMaterialization != null && _pendingMaterialization.Status == DispatcherOperationStatus.Pending)
                return;

            // ContextIdle runs after layout and rendering work, so rows realized by a scroll or a
            // data change are in the visual tree when the snapshot is taken.
            _pendingMaterialization = _dataGrid.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                new Action(() =>
                {
                    // Cleared before materializing so a ScheduleRefresh call made during the pass
                    // can queue a fresh one.
                    _pendingMaterialization = null;
                    MaterializeVisualizedItems(notifyChildrenChanged: true);
                }));
        }

        internal void CancelRefresh()
        {
            if (_pendingMaterialization != null && _pendingMaterialization.Status == DispatcherOperationStatus.Pending)
                _pendingMaterialization.Abort();

            _pendingMaterialization = null;
        }

        /// <summary>
        /// activateItem is true only for Invoke; Select, AddToSelection and SetFocus pass false and
        /// end with a selection-invalidated event.
        /// </summary>
        private void SelectItem(RowItemAutomationPeer peer, bool activateItem)
        {
            Dispatch(() =>
            {
                // The slot's snapshot may be stale after scrolling; when its row no longer exists
                // or shows another item, nothing is selected.
                if (!peer.TryGetRowContainer(out var item, out var index))
                    return;

                // Setting SelectedIndex makes this row the only selected one, so AddToSelection
                // and Select act the same here.
                _dataGrid.SelectedIndex = index;
                _dataGrid.ScrollIntoView(item);
                _dataGrid.Focus();

                if (!activateItem)
                {
                    RaiseAutomationEvent(AutomationEvents.SelectionPatternOnInvalidated);
                    return;
                }

                // Invoke reuses the grid's first KeyBinding for the Return key, without checking
                // modifiers, so activating a row runs the same command as pressing Enter.
                var returnBinding =
                    _dataGrid.InputBindings.OfType<KeyBinding>().FirstOrDefault(binding => binding.Key == Key.Return);
                var command = returnBinding?.Command;
                var parameter = returnBinding?.CommandParameter;
                // With no Return binding, no command or CanExecute false, the row is still
                // selected, scrolled into view and focused, but no invoked event is raised.
                if (command == null || !command.CanExecute(parameter))
                    return;

                command.Execute(parameter);
                peer.RaiseAutomationEvent(AutomationEvents.InvokePatternOnInvoked);
            });
        }

        private void RemoveItemFromSelection(RowItemAutomationPeer peer)
        {
            Dispatch(() =>
            {
                // Clears the selection only when this row is the grid's current SelectedIndex; any
                // other row is left as it is and no event is raised.
                if (!peer.TryGetRowContainer(out _, out var index) || _dataGrid.SelectedIndex != index)
                    return;

                _dataGrid.SelectedIndex = -1;
                RaiseAutomationEvent(AutomationEvents.SelectionPatternOnInvalidated);
            });
        }

        private void ScrollItemIntoView(RowItemAutomationPeer peer)
        {
            Dispatch(() =>
            {
                if (peer.TryGetRowContainer(out var item, out _))
                    _dataGrid.ScrollIntoView(item);
            });
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            return _children;
        }

        protected override string GetClassNameCore() => nameof(HighPerformanceDataGrid);

        protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.List;

        protected override string GetNameCore()
        {
            var baseName = AutomationProperties.GetName(_dataGrid);
            // An unset or blank AutomationProperties.Name falls back to a fixed label.
            if (string.IsNullOrWhiteSpace(baseName)) baseName = "Results";

            // With 120 items the name reads "Results, 120 visible rows"; the number is the total
            // Items.Count, not the count of realized rows.
            return $"{baseName}, {_materializedItemCount} visible rows";
        }

        private void MaterializeVisualizedItems(bool notifyChildrenChanged)
        {
            // No marshalling happens here: off the dispatcher thread the pass does nothing, so a
            // peer built off-thread keeps every slot unrealized with a count of 0.
            if (!_dataGrid.Dispatcher.CheckAccess())
                return;

            // Sorting by index gives slot 0 the lowest realized row; realized rows beyond the pool
            // size are dropped.
            var realizedRows = EnumerateRealizedRows(_dataGrid).Where(IsMaterializableRow)
                .OrderBy(row => row.GetIndex())
                .Take(_itemPeers.Count).ToList();
            var itemCount = _dataGrid.Items.Count;
            var structureChanged = itemCount != _materializedItemCount;

            for (var index = 0; index < _itemPeers.Count; index++)
            {
                var target = index < realizedRows.Count
                    ? RowState.FromRow(realizedRows[index], itemCount, _dataGrid.GetAutomationName(realizedRows[index].Item))
                    : RowState.Unrealized(itemCount);
                // Each slot compares its old and new snapshot; Bounds is part of the comparison,
                // so a scroll that only moves rows still counts as a structure change.
                structureChanged |= _itemPeers[index].UpdateState(target);
            }

            _materializedItemCount = itemCount;
            // The list name is read again now that the count it contains is updated; the result is
            // discarded.
            _ = GetName();

            foreach (var itemPeer in _itemPeers) itemPeer.RefreshPeer();

            // Notifies only for a scheduled refresh, after a first pass, and when the count or
            // some slot's state changed.
            var shouldNotify = (notifyChildrenChanged && _hasInitialMaterialization) && structureChanged;
            _hasInitialMaterialization = true;
            if (shouldNotify) RaiseChildrenChangedNotification();
        }

        private bool IsPlaceholderRow(DataGridRow row)
        {
            // Only an ItemsSource implementing IAsyncRangeLoadable has a placeholder; the row's
            // item is compared to it by reference.
            var placeholder = (_dataGrid.ItemsSource as IAsyncRangeLoadable)?.PlaceholderItem;
            return placeholder != null && row.Item == placeholder;
        }

        private void RaiseChildrenChangedNotification()
        {
            // Skips building the event when no automation client listens for structure changes.
            if (!AutomationPeer.ListenerExists(AutomationEvents.StructureChanged))
                return;

            var provider = ProviderFromPeer(this);
            if (provider == null)
                return;

            // When the provider is not a fragment, a runtime id is built from this peer's hash
            // code.
            var runtimeId = (provider as IRawElementProviderFragment)?.GetRuntimeId() ??
                            new[] { 3, GetHashCode() };

            AutomationInteropProvider.RaiseStructureChangedEvent(provider,
                new StructureChangedEventArgs(StructureChangeType.ChildrenInvalidated, runtimeId));
        }

        /// <summary>
        /// Invoke blocks the calling automation thread until the action has finished on the
        /// dispatcher thread.
        /// </summary>
        private void Dispatch(Action action)
        {
            if (_dataGrid.Dispatcher.CheckAccess())
                action();
            else
                _dataGrid.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Depth-first over the visual tree; it does not descend into a DataGridRow, so rows nested
        /// inside rows are not returned.
        /// </summary>
        private static IEnumerable<DataGridRow> EnumerateRealizedRows(DependencyObject root)
        {
            var childCount = VisualTreeHelper.GetChildrenCount(root);
            for (var childIndex = 0; childIndex < childCount; childIndex++)
            {
                var child = VisualTreeHelper.GetChild(root, childIndex);
                if (child is DataGridRow row)
                {
                    yield return row;
                    continue;
                }

                foreach (var descendant in EnumerateRealizedRows(child)) yield return descendant;
            }
        }

        private static int GetVisualHandleSize(HighPerformanceDataGrid dataGrid)
        {
            var rowHeight = dataGrid.RowHeight;
            // A NaN, zero or negative RowHeight falls back to 30.
            if (double.IsNaN(rowHeight) || rowHeight <= 0) rowHeight = 30;

            var visibleRows = (int)Math.Ceiling(SystemParameters.VirtualScreenHeight / rowHeight);
            // With a virtual screen height of 1080 and rows of 30, 36 rows plus 16 padding gives
            // 52, within the range 32 to 256, so the pool holds 52 peers.
            return Math.Max(VisualHandleBufferSize,
                Math.Min(MaxVisualHandleSize, visibleRows + VisualHandlePadding));
        }

        private bool IsMaterializableRow(DataGridRow row)
        {
            // Rows whose GetIndex is negative and rows showing the async placeholder get no slot.
            return row.GetIndex() >= 0 && !IsPlaceholderRow(row);
        }

        /// <summary>
        /// Immutable snapshot of one row taken during materialization; the row peers answer every
        /// automation query from it rather than from the live row.
        /// </summary>
        private sealed class RowState : IEquatable<RowState>
        {
            private RowState(bool isRealized, object item, int index, int itemCount, string name,
                Rect bounds, bool isOffscreen, bool isEnabled, bool hasKeyboardFocus, bool isSelected)
            {
                IsRealized = isRealized;
                Item = item;
                Index = index;
                ItemCount = itemCount;
                // A null automation name is stored as empty, so ordinal comparison in Equals
                // treats null and empty alike.
                Name = name ?? string.Empty;
                Bounds = bounds;
                IsOffscreen = isOffscreen;
                IsEnabled = isEnabled;
                HasKeyboardFocus = hasKeyboardFocus;
                IsSelected = isSelected;
            }

            public bool IsRealized { get; }
            public object Item { get; }
            public int Index { get; }
            public int ItemCount { get; }
            public string Name { get; }
            public Rect Bounds { get; }
            public bool IsOffscreen { get; }
            public bool IsEnabled { get; }
            public bool HasKeyboardFocus { get; }
            public bool IsSelected { get; }

            public static RowState FromRow(DataGridRow row, int itemCount, string name)
            {
                Rect boundingRectangle;
                try
                {
                    // PointToScreen throws InvalidOperationException when the row is not connected
                    // to a presentation source; the bounds are then empty.
                    var topLeft = row.PointToScreen(new Point(0, 0));
                    boundingRectangle = new Rect(topLeft, new Size(row.ActualWidth, row.ActualHeight));
                }
                catch (InvalidOperationException)
                {
                    boundingRectangle = Rect.Empty;
                }

                // A row counts as offscreen when it is not visible or has no screen bounds.
                return new RowState(true, row.Item, row.GetIndex(), itemCount, name, boundingRectangle,
                    !row.IsVisible || boundingRectangle.IsEmpty, row.IsEnabled, row.IsKeyboardFocusWithin,
                    row.IsSelected);
            }

            public static RowState Unrealized(int itemCount)
            {
                // An unrealized slot has index -1, empty bounds, is offscreen, disabled, unfocused
                // and unselected, but keeps the item count.
                return new RowState(false, null, -1, itemCount, string.Empty, Rect.Empty, true, false, false,
                    false);
            }

            public bool Equals(RowState other)
            {
                // Item is compared by reference, so the same row with a new item object counts as
                // a change.
                return other != null && IsRealized == other.IsRealized && Item == other.Item && Index == other.Index &&
                       ItemCount == other.ItemCount && string.Equals(Name, other.Name, StringComparison.Ordinal) &&
                       Bounds == other.Bounds && IsOffscreen == other.IsOffscreen &&
                       IsEnabled == other.IsEnabled && HasKeyboardFocus == other.HasKeyboardFocus &&
                       IsSelected == other.IsSelected;
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as RowState);
            }

            public override int GetHashCode()
            {
                // Equal states always have equal Index, so hashing on Index alone stays consistent
                // with Equals.
                return Index;
            }
        }

        /// <summary>
        /// One pool slot; the row it stands for changes whenever materialization hands it a new
        /// snapshot.
        /// </summary>
        private sealed class RowItemAutomationPeer : AutomationPeer, IInvokeProvider, ISelectionItemProvider,
            IScrollItemProvider
        {
            private readonly HighPerformanceGridAutomationPeer _owner;
            private readonly HighPerformanceDataGrid _dataGrid;
            private readonly int _visualIndex;
            private RowState _state;

            public RowItemAutomationPeer(HighPerformanceGridAutomationPeer owner, HighPerformanceDataGrid dataGrid,
                int visualIndex)
            {
                _owner = owner;
                _dataGrid = dataGrid;
                _visualIndex = visualIndex;
                // Starts unrealized with a count of 0 until the first materialization fills it.
                _state = RowState.Unrealized(0);
            }

            internal bool IsRealized => _state.IsRealized;
            internal bool IsSelected => _state.IsSelected;

            bool ISelectionItemProvider.IsSelected => _state.IsSelected;

            IRawElementProviderSimple ISelectionItemProvider.SelectionContainer =>
                ProviderFromPeer(_owner);

            public override object GetPattern(PatternInterface patternInterface)
            {
                switch (patternInterface)
                {
                    case PatternInterface.Invoke:
                    case PatternInterface.ScrollItem:
                    case PatternInterface.SelectionItem:
                        return this;
                }

                return null;
            }

            void IInvokeProvider.Invoke()
            {
                _owner.SelectItem(this, true);
            }

            void ISelectionItemProvider.AddToSelection()
            {
                _owner.SelectItem(this, false);
            }

            void ISelectionItemProvider.RemoveFromSelection()
            {
                _owner.RemoveItemFromSelection(this);
            }

            void ISelectionItemProvider.Select()
            {
                _owner.SelectItem(this, false);
            }

            void IScrollItemProvider.ScrollIntoView()
            {
                _owner.ScrollItemIntoView(this);
            }

            internal bool UpdateState(RowState state)
            {
                // Replaces the snapshot and reports whether anything differed, which feeds the
                // owner's structure-change flag.
                var changed = !_state.Equals(state);
                _state = state;
                return changed;
            }

            internal void RefreshPeer()
            {
                // Each automation property is read once after the state changes; the values are
                // discarded.
                _ = GetItemStatus();
                _ = GetName();
                _ = IsOffscreen();
                _ = IsEnabled();
                _ = GetBoundingRectangle();
            }

            /// <summary>
            /// Hands out the snapshot's item and index even when it returns false.
            /// </summary>
            internal bool TryGetRowContainer(out object item, out int index)
            {
                item = _state.Item;
                index = _state.Index;

                if (!_state.IsRealized || index < 0)
                    return false;

                // Succeeds only if the container now at that index is a DataGridRow holding the
                // same item by reference; after recycling or scrolling it fails.
                return _dataGrid.ItemContainerGenerator.ContainerFromIndex(index) is DataGridRow row && row.Item == item;
            }

            protected override List<AutomationPeer> GetChildrenCore()
            {
                return null;
            }

            protected override Rect GetBoundingRectangleCore()
            {
                // Bounds are in screen coordinates from PointToScreen and do not update until the
                // next materialization.
                return _state.Bounds;
            }

            protected override bool IsOffscreenCore()
            {
                return _state.IsOffscreen;
            }

            protected override AutomationOrientation GetOrientationCore()
            {
                return AutomationOrientation.None;
            }

            protected override string GetItemTypeCore()
            {
                return string.Empty;
            }

            protected override string GetClassNameCore()
            {
                return "ResultsDataGridRow";
            }

            protected override string GetItemStatusCore()
            {
                return string.Empty;
            }

            protected override bool IsRequiredForFormCore()
            {
                return false;
            }

            protected override bool IsKeyboardFocusableCore()
            {
                // Unrealized slots are neither focusable nor, below, enabled, content or control
                // elements, so clients skip them.
                return _state.IsRealized;
            }

            protected override bool HasKeyboardFocusCore()
            {
                return _state.HasKeyboardFocus;
            }

            protected override bool IsEnabledCore()
            {
                return _state.IsRealized && _state.IsEnabled;
            }

            protected override bool IsPasswordCore()
            {
                return false;
            }

            protected override string GetAutomationIdCore()
            {
                // The id belongs to the slot, so "Result-0" names whichever row currently fills
                // slot 0.
                return $"Result-{_visualIndex}";
            }

            protected override string GetNameCore()
            {
                return _state.Name;
            }

            protected override AutomationControlType GetAutomationControlTypeCore()
            {
                return AutomationControlType.ListItem;
            }

            protected override bool IsContentElementCore()
            {
                return _state.IsRealized;
            }

            protected override bool IsControlElementCore()
            {
                return _state.IsRealized;
            }

            protected override AutomationPeer GetLabeledByCore()
            {
                return null;
            }

            protected override string GetHelpTextCore()
            {
                return string.Empty;
            }

            protected override string GetAcceleratorKeyCore()
            {
                return string.Empty;
            }

            protected override string GetAccessKeyCore()
            {
                return string.Empty;
            }

            protected override Point GetClickablePointCore()
            {
                var rect = _state.Bounds;
                // For bounds at (100, 200) sized 300 by 30 the clickable point is (250, 215); with
                // no bounds both coordinates are NaN.
                return rect.IsEmpty
                    ? new Point(double.NaN, double.NaN)
                    : new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
            }

            protected override void SetFocusCore()
            {
                // Focusing a row selects it, scrolls it into view and focuses the grid, through
                // the same path as Select.
                _owner.SelectItem(this, false);
            }

            protected override int GetPositionInSetCore()
            {
                // Position is 1-based: a row with index 4 is at position 5; an unrealized slot
                // reports 0.
                return !_state.IsRealized ? 0 : _state.Index + 1;
            }

            protected override int GetSizeOfSetCore()
            {
                // Every slot, realized or not, reports the grid's total item count as the size of
                // the set.
                return _state.ItemCount;
            }
        }
    }
}
