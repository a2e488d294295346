/*
 * Two attached boolean properties adjust mouse wheel handling. Setting
 * ShiftWheelScrollsHorizontally on a UIElement makes Shift plus wheel scroll the first
 * ScrollViewer found beneath it sideways. Setting ForwardNestedMouseWheel on a ScrollViewer passes
 * wheel events from an inner ScrollViewer to it once the inner one can scroll no further. Each
 * property's change callback adds its PreviewMouseWheel handler on true and removes it on false,
 * and neither keeps any other state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zenmevel.Views.Utils;

namespace Zenmevel.Views
{
    public static class ScrollViewerHelper
    {
        public static readonly DependencyProperty ShiftWheelScrollsHorizontallyProperty =
            DependencyProperty.RegisterAttached("ShiftWheelScrollsHorizontallyProperty", typeof(bool),
                typeof(ScrollViewerHelper),
                new PropertyMetadata(false, ShiftWheelScrollsHorizontallyCallBack));

        private static void ShiftWheelScrollsHorizontallyCallBack(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // PreviewMouseWheel is defined on UIElement, so any other target makes the callback
            // throw.
            var element = d as UIElement;
            if (element == null) throw new Exception("Can't be anything other than FrameworkElement...");

            if ((bool) e.NewValue)
                element.PreviewMouseWheel += ShiftWheelScrollsHorizontallyProperty_Changed;
            else
                element.PreviewMouseWheel -= ShiftWheelScrollsHorizontallyProperty_Changed;
        }

        private static void ShiftWheelScrollsHorizontallyProperty_Changed(object sender, MouseWheelEventArgs _e)
        {
            // The target is the ScrollViewer returned by FindDescendant; if there is none, the
            // wheel is left to normal handling.
            var scrollViewer = ((UIElement) sender).FindDescendant<ScrollViewer>();
            if (scrollViewer == null) return;

            var modKeys = Keyboard.Modifiers;
            // This is an equality test, not a flag test, so Shift held together with Ctrl or Alt
            // leaves the wheel vertical.
            if (modKeys != ModifierKeys.Shift) return;

            // A notch toward the user has a negative delta, so -120 calls LineRight and +120 calls
            // LineLeft.
            if (_e.Delta < 0)
                scrollViewer.LineRight();
            else
                scrollViewer.LineLeft();

            // Marking the preview event handled stops the normal vertical scroll for this notch.
            _e.Handled = true;
        }

        public static void SetShiftWheelScrollsHorizontally(UIElement element, bool value)
        {
            element.SetValue(ShiftWheelScrollsHorizontallyProperty, value);
        }

        public static bool GetShiftWheelScrollsHorizontally(UIElement element)
        {
            return (bool) element.GetValue(ShiftWheelScrollsHorizontallyProperty);
        }

        public static readonly DependencyProperty ForwardNestedMouseWheelProperty =
            DependencyProperty.RegisterAttached("ForwardNestedMouseWheelProperty", typeof(bool),
                typeof(ScrollViewerHelper),
                new PropertyMetadata(false, ForwardNestedMouseWheelCallBack));

        private static void ForwardNestedMouseWheelCallBack(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollViewer = d as ScrollViewer;
            if (scrollViewer == null) throw new Exception("Only ScrollViewer is supported.");

            if ((bool) e.NewValue)
                scrollViewer.PreviewMouseWheel += ForwardNestedMouseWheelProperty_Changed;
            else
                scrollViewer.PreviewMouseWheel -= ForwardNestedMouseWheelProperty_Changed;
        }

        private static void ForwardNestedMouseWheelProperty_Changed(object sender, MouseWheelEventArgs e)
        {
            var outerSv = sender as ScrollViewer;
            var originalSource = e.OriginalSource as DependencyObject;
            // The viewer that would actually scroll is the source itself, or the nearest
            // ScrollViewer above it.
            var originalSv = originalSource as ScrollViewer ?? originalSource.FindAncestor<ScrollViewer>();

            if (originalSv == null || originalSv == outerSv)
                return;

            // While the inner viewer still has room in the wheel's direction, it keeps the event.
            if (CanScroll(originalSv, e.Delta)) return;

            // Forward current event to the outer ScrollViewer.
            if (outerSv == null)
                return;
            
            // Handling the preview event keeps the inner viewer from also reacting to it.
            e.Handled = true;

            // A new bubbling MouseWheel event with the same delta is raised on the outer viewer,
            // so it scrolls as if the wheel had turned over it.
            var newEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            };
            outerSv.RaiseEvent(newEvent);
        }

        /// <summary>
        /// Only vertical room is checked. For example, with ScrollableHeight 300 and VerticalOffset
        /// 300, a downward notch returns false and the wheel is forwarded.
        /// </summary>
        private static bool CanScroll(ScrollViewer scrollViewer, int delta)
        {
            if (scrollViewer == null)
                return false;

            if (delta < 0)
                return scrollViewer.VerticalOffset < scrollViewer.ScrollableHeight;
            
            // An upward notch, or a zero delta, can scroll only while the offset is above 0.
            return scrollViewer.VerticalOffset > 0;
        }

        public static void SetForwardNestedMouseWheel(ScrollViewer scrollViewer, bool value)
        {
            scrollViewer.SetValue(ForwardNestedMouseWheelProperty, value);
        }

        public static bool GetForwardNestedMouseWheel(ScrollViewer scrollViewer)
        {
            return (bool) scrollViewer.GetValue(ForwardNestedMouseWheelProperty);
        }
    }
}
