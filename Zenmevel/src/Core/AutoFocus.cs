/*
 * Polls the foreground window every 30 ms on a thread-pool timer and raises change events on the
 * thread that called Start. It also writes a per-user registry GPU preference for the running
 * executable. ForegroundWindowMonitor remembers the last window and process it saw. It raises
 * ForegroundWindowChanged when the window handle differs, and ChildWindowChanged when a new
 * non-zero foreground window belongs to a different owner process. GpuPreferenceHelper checks the
 * Windows build, looks up the executable path and hands the registry write to SetGpuPreference.
 */
using Zenmevel.Core.Settings;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;
using NLog;
using System;
using Timer = System.Threading.Timer;
using System.Threading.Tasks;
using System.Threading;

namespace Zenmevel.Core
{
    internal class ForegroundWindowMonitor : IDisposable
    {
        /// <summary>
        /// Starts at zero, so the first tick that sees a non-zero foreground window raises
        /// ForegroundWindowChanged.
        /// </summary>
        private IntPtr lastForegroundWindow = IntPtr.Zero;
        /// <summary>
        /// Updated only when the foreground changes to a non-zero handle, so a switch to zero keeps
        /// the previous process for the next comparison.
        /// </summary>
        private IntPtr lastForegroundProcess = IntPtr.Zero;

        public event Action<IntPtr> ForegroundWindowChanged;
        public event Action<IntPtr> ChildWindowChanged;

        private TaskScheduler mainScheduler;
        private Timer timer;

        public void Start()
        {
            // Must run on a thread with a synchronization context, such as a UI thread; otherwise
            // FromCurrentSynchronizationContext throws and no timer is created.
            mainScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            // Due time 0 fires the first tick at once, then every 30 ms on a thread-pool thread.
            timer = new Timer(Timer_Elapsed, null, 0, 30);
        }

        private void Timer_Elapsed(object? state)
        {
            IntPtr foreground = WindowUtils.GetForegroundWindow();

            if (foreground != lastForegroundWindow)
            {
                lastForegroundWindow = foreground;

                // Handlers run on mainScheduler, not the timer thread; the captured local carries
                // the handle seen on this tick.
                Task.Factory.StartNew(() =>
                {
                    ForegroundWindowChanged?.Invoke(foreground);
                }, CancellationToken.None, TaskCreationOptions.None, mainScheduler);

                if (foreground != IntPtr.Zero)
                {
                    var process = WindowUtils.GetWindowOwnerProcess(foreground);

                    // Checked only after a window change, so switching between two windows of the
                    // same process raises no ChildWindowChanged.
                    if (process != lastForegroundProcess)
                    {
                        lastForegroundProcess = process;

                        Task.Factory.StartNew(() =>
                        {
                            ChildWindowChanged?.Invoke(process);
                        }, CancellationToken.None, TaskCreationOptions.None, mainScheduler);
                    }
                }
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }


    public static class GpuPreferenceHelper
    {
        internal const string UserGpuPreferencesKey = @"Software\Microsoft\DirectX\UserGpuPreferences";
        internal const string PowerSavingValue = "GpuPreference=1;"; // Prefer power-saving (integrated) GPU
        internal const int MinimumWindowsBuild = 17093;

        private static readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();

        public static void EnsurePowerSavingPreference()
        {
            try
            {
                // Builds below 10.0.17093 return early: build 17092 skips, while 19045 goes on to
                // the registry write.
                if (Environment.OSVersion.Version<new Version(10,0,MinimumWindowsBuild)) {
                    return; // Version does not enough to support registry edit
                }

                var exePath = System.Diagnostics.Process.GetCurrentProcess().MainModule?.FileName;
                if (string.IsNullOrEmpty(exePath)) return;
                SetGpuPreference(exePath, UserGpuPreferencesKey);}
            catch (Exception ex)
            {
                _logger.Warn(ex, "Failed to check/set GPU preference for Zenmevel");
            }
        }

        internal static void SetGpuPreference(string exePath, string regPath)
        {
            // CreateSubKey opens the key or creates it; any exception reaches the caller, which
            // EnsurePowerSavingPreference logs as a warning.
            using var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regPath);
            if (key == null) return;
            // If preference key missing, write the preference value.
            if (key.GetValue(exePath) == null)
            {
                // Any existing value for this path is left untouched, whatever it holds, so only a
                // missing entry gets PowerSavingValue.
                key.SetValue(exePath, PowerSavingValue, Microsoft.Win32.RegistryValueKind.String);
                _logger.Info("Set GPU preference to 'power saving' for {0}", exePath);
            }
        }
    }
}
