/*
 * Asks the desktop window manager for a corner style on a native window by setting one window
 * attribute through dwmapi.dll. Every failure is reported as false instead of an exception.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenmevel.Views
{
    /// <summary>
    /// Provides a lightweight way to request native rounded corners on Windows 11.
    /// Uses the Microsoft-documented DWMWA_WINDOW_CORNER_PREFERENCE attribute (33) and fails silently when unavailable.
    /// </summary>
    public static class WindowCorners
    {
        private const int DWMWA_WINDOW_CORNER_PREFERENCE = 33;

        /// <summary>
        /// Because PreserveSig is set, the HRESULT comes back as the int result. A failure shows up
        /// as a negative value, not as an exception.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = true)]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int pvAttribute, int cbAttribute);

        /// <summary>
        /// Attempts to apply the requested corner preference. Returns false if the OS does not support it.
        /// </summary>
        public static bool TrySetCornerPreference(IntPtr hwnd, WindowCornerPreference preference)
        {
            // A zero handle means there is no native window, so no call is made.
            if (hwnd == IntPtr.Zero)
                return false;

            // Ignore environments that do not provide the DWM API.
            try
            {
                // The enum's numeric value is passed by reference, and sizeof(int) gives the
                // buffer length of 4 bytes.
                var value = (int)preference;
                var hr = DwmSetWindowAttribute(hwnd, DWMWA_WINDOW_CORNER_PREFERENCE, ref value, sizeof(int));
                // A failure HRESULT has its high bit set and so is negative. For example,
                // E_INVALIDARG gives false and S_OK (0) gives true.
                return hr >= 0; // S_OK or benign informational values
            }
            catch (DllNotFoundException)
            {
                // Raised when dwmapi.dll cannot be loaded; the next catch handles a DLL that lacks
                // the function.
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
        }
    }
}
