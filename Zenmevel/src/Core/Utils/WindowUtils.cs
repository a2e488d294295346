using System;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using Zenmevel.Interop;

namespace Zenmevel.Core.Utils
{
    /// <summary>Foreground, class-name, child-window and bounds helpers over user32.</summary>
    internal static class WindowUtils
    {
        private const uint GA_ROOT = 2;
        private const uint GA_ROOTOWNER = 3;

        public static IntPtr GetForegroundWindow() => Win32.GetForegroundWindow();

        /// <summary>Brings hwnd to the foreground, attaching to the input of the current foreground thread so Windows allows it.</summary>
        public static void ForceForegroundWindow(IntPtr hwnd, Win32.MouseFlag mouseFlag)
        {
            var foregroundThread = Win32.GetWindowThreadProcessId(Win32.GetForegroundWindow(), IntPtr.Zero);
            var currentThread = Win32.GetCurrentThreadId();
            var attached = foregroundThread != currentThread && Win32.AttachThreadInput(currentThread, foregroundThread, true);
            try
            {
                Win32.SetForegroundWindow(hwnd);
            }
            finally
            {
                if (attached)
                    Win32.AttachThreadInput(currentThread, foregroundThread, false);
            }
        }

        public static IntPtr GetRootWindow(IntPtr hwnd) => Win32.GetAncestor(hwnd, GA_ROOT);

        public static string GetWindowClass(IntPtr hwnd)
        {
            var name = new StringBuilder(256);
            return Win32.GetClassName(hwnd, name, name.Capacity) > 0 ? name.ToString() : string.Empty;
        }

        public static IntPtr FindChildWindow(IntPtr parent, string className) => Win32.FindWindowEx(parent, IntPtr.Zero, className, null);

        /// <summary>The first descendant window that the predicate accepts, or IntPtr.Zero.</summary>
        public static IntPtr FindChildWindow(IntPtr parent, Func<IntPtr, bool> predicate)
        {
            var found = IntPtr.Zero;
            Win32.EnumChildWindows(parent, (hwnd, _) =>
            {
                if (!predicate(hwnd)) return true;
                found = hwnd;
                return false;
            }, IntPtr.Zero);
            return found;
        }

        /// <summary>The top-level owner window of hwnd's process window (GA_ROOTOWNER), which callers treat as the app window.</summary>
        public static IntPtr GetWindowOwnerProcess(IntPtr hwnd) => Win32.GetAncestor(hwnd, GA_ROOTOWNER);

        public static bool Is64BitProcessWindow(IntPtr hwnd)
        {
            if (!Environment.Is64BitOperatingSystem) return false;
            Win32.GetWindowThreadProcessId(hwnd, out uint processId);
            var process = Win32.OpenProcess(Win32.ProcessAccessFlags.QueryLimitedInformation, false, (int)processId);
            try
            {
                return !(Win32.IsWow64Process(process, out var wow64) && wow64);
            }
            finally
            {
                Win32.CloseHandle(process);
            }
        }

        /// <summary>The window's screen bounds in device pixels.</summary>
        public static Rect GetWindowBounds(IntPtr hwnd)
        {
            if (!Win32.GetWindowRect(hwnd, out var rect)) return Rect.Empty;
            return new Rect(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
        }

        /// <summary>True when the foreground window (not the desktop or shell) covers its whole screen.</summary>
        public static bool IsForegroundAppFullScreen()
        {
            var hwnd = Win32.GetForegroundWindow();
            if (hwnd == IntPtr.Zero || hwnd == Win32.GetDesktopWindow() || hwnd == Win32.GetShellWindow()) return false;
            var bounds = GetWindowBounds(hwnd);
            var screen = Screen.FromHandle(hwnd).Bounds;
            return bounds.Left <= screen.Left && bounds.Top <= screen.Top && bounds.Right >= screen.Right && bounds.Bottom >= screen.Bottom;
        }
    }
}
