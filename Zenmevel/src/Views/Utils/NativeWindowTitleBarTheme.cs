/*
 * Keeps a WPF window's native title bar in step with the app theme by setting Desktop Window
 * Manager attributes through DwmSetWindowAttribute. Attach subscribes to the window's
 * SourceInitialized and Closed events and to the static theme and system-parameter change events.
 * The handle is captured only at SourceInitialized, so Attach must run before then or every Apply
 * returns early. Changes to the theme or to high contrast go through RequestApply onto the
 * window's dispatcher. Closing the window disposes the instance and removes all four
 * subscriptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Zenmevel.Views.Utils
{
    public sealed class NativeWindowTitleBarTheme : IDisposable
    {
        private const uint UseImmersiveDarkModeAttribute =
            20;

        private const uint BorderColorAttribute = 34;
        private const uint CaptionColorAttribute = 35;
        private const uint TextColorAttribute = 36;
        /// <summary>
        /// Sent in place of a palette color under high contrast, or when the resource is missing or
        /// not a Color.
        /// </summary>
        private const int DefaultColor = -1;
        private const string CaptionColorResourceKey = "OptionsTitleBarCaptionColor";
        private const string TextColorResourceKey = "OptionsTitleBarTextColor";
        private const string BorderColorResourceKey = "OptionsTitleBarBorderColor";

        private readonly Window _window;

        /// <summary>
        /// Stays zero until SourceInitialized, and Apply does nothing while it is zero.
        /// </summary>
        private nint _handle;

        private bool _disposed;

        private NativeWindowTitleBarTheme(Window window)
        {
            _window = window ?? throw new ArgumentNullException(nameof(window));
            _window.SourceInitialized += OnSourceInitialized;
            _window.Closed += OnClosed;
            // These static events hold this instance until Dispose unsubscribes, which happens on
            // window close or an explicit call.
            ViewUtils.ThemeChanged += OnThemeChanged;
            SystemParameters.StaticPropertyChanged += OnSystemParametersChanged;
        }

        public static NativeWindowTitleBarTheme Attach(Window window)
        {
            return new NativeWindowTitleBarTheme(window);
        }

        public void Dispose()
        {
            // Dispose can run both from OnClosed and from an owner's call, and the flag makes the
            // second call a no-op.
            if (_disposed)
                return;

            _disposed = true;
            _window.SourceInitialized -= OnSourceInitialized;
            _window.Closed -= OnClosed;
            ViewUtils.ThemeChanged -= OnThemeChanged;
            SystemParameters.StaticPropertyChanged -= OnSystemParametersChanged;
        }

        internal static int ToColorRef(Color color)
        {
            // Red goes in the low byte, so R=0x11, G=0x22, B=0x33 gives 0x00332211.
            return color.R | (color.G << 8) | (color.B << 16);
        }

        internal static int GetImmersiveDarkModeValue(Theme theme, bool highContrast)
        {
            // Dark with no high contrast gives 1, Dark with high contrast gives 0, and Light gives
            // 0 either way.
            return highContrast || theme != Theme.Dark ? 0 : 1;
        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            _handle = new WindowInteropHelper(_window).Handle;
            Apply();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            Dispose();
        }

        private void OnThemeChanged()
        {
            RequestApply();
        }

        private void OnSystemParametersChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SystemParameters.HighContrast))
                RequestApply();
        }

        private void RequestApply()
        {
            if (_disposed)
                return;

            // Change events can arrive off the UI thread, while Apply reads the window's
            // resources, so other threads queue it on the dispatcher.
            if (_window.Dispatcher.CheckAccess())
            {
                Apply();
                return;
            }

            _window.Dispatcher.BeginInvoke(new Action(Apply));
        }

        private void Apply()
        {
            if (_disposed || _handle == IntPtr.Zero)
                return;

            // Under high contrast every color becomes -1, so palette colors are not applied.
            bool highContrast = SystemParameters.HighContrast;
            SetAttribute(20, GetImmersiveDarkModeValue(ViewUtils.ActualTheme, highContrast));
            SetAttribute(CaptionColorAttribute, highContrast ? -1 : GetColorRef("OptionsTitleBarCaptionColor"));
            SetAttribute(TextColorAttribute, highContrast ? -1 : GetColorRef("OptionsTitleBarTextColor"));
            SetAttribute(BorderColorAttribute, highContrast ? -1 : GetColorRef("OptionsTitleBarBorderColor"));
        }

        private int GetColorRef(string resourceKey)
        {
            // Checks the window's resource scope first and then the application's.
            object resource = _window.TryFindResource(resourceKey) ??
                              Application.Current?.TryFindResource(
                                  resourceKey);

            return resource is Color color ? ToColorRef(color) : -1;
        }

        private void SetAttribute(uint attribute, int value)
        {
            // The returned HRESULT is ignored, so one failed attribute does not stop the ones
            // after it.
            DwmSetWindowAttribute(_handle, attribute, ref value, Marshal.SizeOf<int>());
        }

        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute", ExactSpelling = true)]
        private static extern int DwmSetWindowAttribute(nint hwnd, uint attribute,
            ref int value, int size);
    }
}
