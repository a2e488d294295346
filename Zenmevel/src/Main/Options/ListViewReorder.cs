/*
 * Lets the user reorder a ListView's items by dragging a handle element placed inside each item.
 * Turning the behavior on for a ListView hooks its mouse-move and drag events, and marking a child
 * element as a handle hooks that element's left-button events. All handlers share one DragState
 * per ListView. Pressing a handle records the dragged item and start point. Moving past the system
 * drag distance runs DoDragDrop. DragOver tags the hovered row as the before or after target, and
 * Drop reads that tag to move the item within ItemsSource, which must be an IList. A press and
 * release with no drag selects the item instead.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

#nullable enable
namespace Zenmevel.Main.Options
{
    public static class ListViewReorder
    {
        /// <summary>
        /// Has an effect only on a ListView; on any other element the change callback returns
        /// without doing anything.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(ListViewReorder),
                new PropertyMetadata(false, OnIsEnabledChanged));

        /// <summary>
        /// Set on an element inside an item template; that element's DataContext is taken as the
        /// item to drag.
        /// </summary>
        public static readonly DependencyProperty IsDragHandleProperty =
            DependencyProperty.RegisterAttached("IsDragHandle", typeof(bool), typeof(ListViewReorder),
                new PropertyMetadata(false, OnIsDragHandleChanged));

        /// <summary>
        /// Created lazily by GetState, so each ListView keeps its own drag progress and indicator.
        /// </summary>
        private static readonly DependencyProperty StateProperty =
            DependencyProperty.RegisterAttached("State", typeof(DragState), typeof(ListViewReorder),
                new PropertyMetadata(null));

        /// <summary>
        /// Written to the hovered container's Tag during DragOver; Drop reads the tag back to
        /// decide which side of the target to insert on.
        /// </summary>
        private const string DropBeforeTag = "DropBefore";
        private const string DropAfterTag = "DropAfter";

        public static bool GetIsEnabled(DependencyObject obj) { return (bool)obj.GetValue(IsEnabledProperty); }
        public static void SetIsEnabled(DependencyObject obj, bool value) { obj.SetValue(IsEnabledProperty, value); }
        public static bool GetIsDragHandle(DependencyObject obj) { return (bool)obj.GetValue(IsDragHandleProperty); }
        public static void SetIsDragHandle(DependencyObject obj, bool value) { obj.SetValue(IsDragHandleProperty, value); }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListView? listView = d as ListView;
            if (listView == null)
                return;

            if ((bool)e.NewValue)
            {
                // The list's previous AllowDrop is saved so that turning the behavior off can put
                // it back.
                DragState state = GetState(listView);
                state.AllowDropBefore = listView.AllowDrop;
                listView.AllowDrop = true;

                listView.PreviewMouseMove += OnListViewPreviewMouseMove;
                listView.DragOver += OnListViewDragOver;
                listView.DragLeave += OnListViewDragLeave;
                listView.Drop += OnListViewDrop;
            }
            else
            {
                DragState state = GetState(listView);

                listView.PreviewMouseMove -= OnListViewPreviewMouseMove;
                listView.DragOver -= OnListViewDragOver;
                listView.DragLeave -= OnListViewDragLeave;
                listView.Drop -= OnListViewDrop;
                listView.AllowDrop = state.AllowDropBefore;

                // Clears any half-finished drag and removes the tag from the indicated row.
                state.Reset();
            }
        }

        private static void OnIsDragHandleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement? element = d as FrameworkElement;
            if (element == null)
                return;

            if ((bool)e.NewValue)
            {
                element.MouseLeftButtonDown += OnDragHandleMouseLeftButtonDown;
                element.MouseLeftButtonUp += OnDragHandleMouseLeftButtonUp;
            }
            else
            {
                element.MouseLeftButtonDown -= OnDragHandleMouseLeftButtonDown;
                element.MouseLeftButtonUp -= OnDragHandleMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Only arms a drag; nothing is moved yet. The press is ignored when no enabled ListView is
        /// an ancestor, when ItemsSource is not an IList, or when the handle's DataContext is not
        /// in that list.
        /// </summary>
        private static void OnDragHandleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement? element = sender as FrameworkElement;
            if (element == null)
                return;

            ListView? listView = FindAncestor<ListView>(element);
            if (listView == null || !GetIsEnabled(listView))
                return;

            IList? sourceList = GetSourceList(listView);
            object? item = element.DataContext;
            if (sourceList == null || item == null || !sourceList.Contains(item))
                return;

            DragState state = GetState(listView);
            state.DraggedItem = item;
            state.IsDragging = false;
            state.StartPosition = e.GetPosition(listView);
            // Kept so that Drop can put the selection back after the list has been rearranged.
            state.SelectedItemBeforeDrag = listView.SelectedItem;
            // Marking the press handled keeps the containing row from reacting to it.
            e.Handled = true;
        }

        private static void OnDragHandleMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement? element = sender as FrameworkElement;
            if (element == null)
                return;

            ListView? listView = FindAncestor<ListView>(element);
            if (listView == null || !GetIsEnabled(listView))
                return;

            DragState state = GetState(listView);
            // A release with no drag started counts as a click, so the row is selected. After a
            // real drag, the MouseMove handler has already reset the state.
            if (state.DraggedItem != null && !state.IsDragging)
                listView.SelectedItem = state.DraggedItem;

            state.Reset();
            e.Handled = true;
        }

        private static void OnListViewPreviewMouseMove(object sender, MouseEventArgs e)
        {
            ListView listView = (ListView)sender;
            DragState state = GetState(listView);
            if (state.DraggedItem == null)
                return;

            // The button was released where the handle never saw it, so the armed drag is dropped.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                state.Reset();
                return;
            }

            Point position = e.GetPosition(listView);
            // A drag starts only once either axis reaches its system minimum. For example, with a
            // minimum of 4 on each axis, a move of 3 px horizontally and 2 px vertically still
            // waits.
            if (Math.Abs(position.X - state.StartPosition.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(position.Y - state.StartPosition.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            // Set before DoDragDrop, which blocks until drop or cancel; DragOver and Drop run
            // inside that call, and the Reset afterwards clears the state even when the drag was
            // cancelled.
            state.IsDragging = true;
            DragDrop.DoDragDrop(listView, state.DraggedItem, DragDropEffects.Move);
            state.Reset();
        }

        private static void OnListViewDragOver(object sender, DragEventArgs e)
        {
            ListView listView = (ListView)sender;
            DragState state = GetState(listView);
            IList? sourceList = GetSourceList(listView);
            // The dragged item comes from this list's own state, not from the drag data, so only
            // drags started by this list are accepted.
            object? draggedItem = state.DraggedItem;

            if (sourceList == null || draggedItem == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            // OriginalSource is the innermost element under the pointer, and walking up the visual
            // tree finds the row container that holds it.
            ListViewItem? targetItemContainer = FindAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
            object? targetItem = targetItemContainer?.DataContext;
            if (targetItemContainer == null || targetItem == null || draggedItem == targetItem ||
                !sourceList.Contains(draggedItem) || !sourceList.Contains(targetItem))
            {
                state.ClearIndicator();
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            Point position = e.GetPosition(targetItemContainer);
            // The upper half of the row means before and the lower half means after. For example,
            // with a row height of 30, Y = 20 gives after.
            bool dropAfter = position.Y > targetItemContainer.ActualHeight / 2;
            state.Indicate(targetItemContainer, dropAfter);
            e.Effects = DragDropEffects.Move;
            e.Handled = true;
        }

        private static void OnListViewDragLeave(object sender, DragEventArgs e)
        {
            ListView listView = (ListView)sender;
            // The indicator is cleared only when IsMouseOver reports the pointer is off the list.
            if (!listView.IsMouseOver)
                GetState(listView).ClearIndicator();
        }

        private static void OnListViewDrop(object sender, DragEventArgs e)
        {
            ListView listView = (ListView)sender;
            DragState state = GetState(listView);
            IList? sourceList = GetSourceList(listView);
            object? draggedItem = state.DraggedItem;

            if (sourceList == null || draggedItem == null)
            {
                state.Reset();
                return;
            }

            ListViewItem? targetItemContainer = FindAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
            object? targetItem = targetItemContainer?.DataContext;
            if (targetItemContainer == null || targetItem == null || draggedItem == targetItem)
            {
                state.Reset();
                return;
            }

            int oldIndex = sourceList.IndexOf(draggedItem);
            int targetIndex = sourceList.IndexOf(targetItem);
            if (oldIndex < 0 || targetIndex < 0)
            {
                state.Reset();
                return;
            }

            // A container without the after tag is treated as a before target.
            bool dropAfter = Equals(targetItemContainer.Tag, DropAfterTag);
            int newIndex = targetIndex + (dropAfter ? 1 : 0);
            // Removing the item first shifts later indices down by one. With [A,B,C,D], dragging A
            // after C gives newIndex 3, then 2; removing A leaves [B,C,D], and inserting at 2
            // gives [B,C,A,D]. Dragging D before B gives index 1 unchanged, which yields
            // [A,D,B,C].
            if (oldIndex < newIndex)
                newIndex--;

            // Clamped to the range that is valid once the item has been removed, which tops out at
            // Count - 1.
            newIndex = Math.Max(0, Math.Min(newIndex, sourceList.Count - 1));
            if (oldIndex != newIndex)
            {
                sourceList.RemoveAt(oldIndex);
                sourceList.Insert(newIndex, draggedItem);
            }

            RestoreSelection(listView, sourceList, state.SelectedItemBeforeDrag);
            state.Reset();
            e.Handled = true;
        }

        /// <summary>
        /// Puts back the selection from before the drag. If that item is no longer in the list, the
        /// selection is cleared.
        /// </summary>
        private static void RestoreSelection(ListView listView, IList sourceList, object? selectedItemBeforeDrag)
        {
            if (selectedItemBeforeDrag != null && sourceList.Contains(selectedItemBeforeDrag))
                listView.SelectedItem = selectedItemBeforeDrag;
            else
                listView.SelectedIndex = -1;
        }

        /// <summary>
        /// Returns null when ItemsSource is unset or not an IList, which makes every reorder step a
        /// no-op.
        /// </summary>
        private static IList? GetSourceList(ListView listView)
        {
            return listView.ItemsSource as IList;
        }

        private static DragState GetState(ListView listView)
        {
            DragState? state = (DragState?)listView.GetValue(StateProperty);
            if (state == null)
            {
                state = new DragState();
                listView.SetValue(StateProperty, state);
            }
            return state;
        }

        /// <summary>
        /// Checks the starting element itself first, then its visual parents, and returns null for
        /// null input or when no match is found.
        /// </summary>
        private static TAncestor? FindAncestor<TAncestor>(DependencyObject? item) where TAncestor : DependencyObject
        {
            while (item != null)
            {
                TAncestor? ancestor = item as TAncestor;
                if (ancestor != null)
                    return ancestor;

                item = VisualTreeHelper.GetParent(item);
            }
            return null;
        }

        private class DragState
        {
            public bool AllowDropBefore { get; set; }
            public Point StartPosition { get; set; }
            public object? DraggedItem { get; set; }
            public bool IsDragging { get; set; }
            public object? SelectedItemBeforeDrag { get; set; }
            public ListViewItem? IndicatedItem { get; set; }

            public void Indicate(ListViewItem itemContainer, bool dropAfter)
            {
                // Switching to another row clears the previous row's tag, so at most one row
                // carries a drop tag.
                if (IndicatedItem != itemContainer)
                {
                    ClearIndicator();
                    IndicatedItem = itemContainer;
                }

                itemContainer.Tag = dropAfter ? DropAfterTag : DropBeforeTag;
            }

            /// <summary>
            /// Leaves AllowDropBefore and StartPosition unchanged; a new press overwrites
            /// StartPosition.
            /// </summary>
            public void Reset()
            {
                DraggedItem = null;
                IsDragging = false;
                SelectedItemBeforeDrag = null;
                ClearIndicator();
            }

            public void ClearIndicator()
            {
                if (IndicatedItem != null)
                {
                    IndicatedItem.Tag = null;
                    IndicatedItem = null;
                }
            }
        }
    }
}
