/*
 * WPF raises no event for the horizontal mouse wheel (tilt wheel, touchpad side scroll). Once a
 * window is enabled, its WM_MOUSEHWHEEL messages are raised as the tunnelling routed event
 * PreviewMouseHorizontalWheel on the element under the mouse; HorizontalDelta is the message's
 * wheel delta, positive when the wheel is tilted to the right.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace Zenmevel.Views
{
    public class MouseHorizontalWheelEventArgs : RoutedEventArgs
    {
        public MouseHorizontalWheelEventArgs(RoutedEvent routedEvent, int horizontalDelta)
            : base(routedEvent)
        {
            HorizontalDelta = horizontalDelta;
        }

        public int HorizontalDelta { get; }
    }

    public static class MouseHorizontalWheelEnabler
    {
        private const int WM_MOUSEHWHEEL = 0x020E;

        public static readonly RoutedEvent PreviewMouseHorizontalWheelEvent = EventManager.RegisterRoutedEvent(
            "PreviewMouseHorizontalWheel", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(MouseHorizontalWheelEnabler));

        public static void AddPreviewMouseHorizontalWheelHandler(DependencyObject element, RoutedEventHandler handler)
        {
            (element as UIElement)?.AddHandler(PreviewMouseHorizontalWheelEvent, handler);
        }

        public static void RemovePreviewMouseHorizontalWheelHandler(DependencyObject element, RoutedEventHandler handler)
        {
            (element as UIElement)?.RemoveHandler(PreviewMouseHorizontalWheelEvent, handler);
        }

        public static void EnableMouseHorizontalWheelSupport(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            if (new WindowInteropHelper(window).Handle != IntPtr.Zero)
            {
                Hook(window);
                return;
            }

            window.SourceInitialized += OnSourceInitialized;
        }

        private static void OnSourceInitialized(object sender, EventArgs e)
        {
            var window = (Window) sender;
            window.SourceInitialized -= OnSourceInitialized;
            Hook(window);
        }

        private static void Hook(Window window)
        {
            HwndSource.FromHwnd(new WindowInteropHelper(window).Handle)?.AddHook(WndProc);
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WM_MOUSEHWHEEL || Mouse.DirectlyOver is not UIElement element)
            {
                return IntPtr.Zero;
            }

            int delta = unchecked((short) ((long) wParam >> 16));
            var args = new MouseHorizontalWheelEventArgs(PreviewMouseHorizontalWheelEvent, delta);
            element.RaiseEvent(args);
            handled = args.Handled;
            return IntPtr.Zero;
        }
    }
}
