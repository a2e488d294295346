/*
 * Detects whether the external app is installed and whether its named-pipe service answers,
 * caching each answer for five seconds. GetInstallation reads the registry open command, extracts
 * the executable path, checks that the file exists and reads its version; IsRunning first requires
 * an installation and then probes the pipe. One lock guards only the cached values and their
 * timestamps, so the slow detection runs outside it and concurrent callers may each detect, with
 * the last write kept. BeginInitialization fills both caches in the background.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Zenmevel.Core.Gety
{
    public class GetyIntegrationService
    {
        private const string CommandKeyPath = @"gety\shell\open\command";

        private const string PipeName = @"\\.\pipe\GETY_CLI";

        private const int ErrorFileNotFound = 2;

        private static readonly TimeSpan ProbeCacheTtl = TimeSpan.FromSeconds(5);

        private readonly object _syncRoot = new object();

        private readonly Func<string?> _readInstalledCommand;

        private readonly Func<string?, bool> _checkExists;

        private readonly Func<string?, Version?> _readVersion;

        private readonly Func<bool> _probePipe;

        private readonly Func<DateTime> _nowProvider;

        private GetyInstallation _installation = GetyInstallation.NotInstalled;

        /// <summary>
        /// Both cache timestamps start at DateTime.MinValue, so the first call always detects: the
        /// gap from now far exceeds the TTL.
        /// </summary>
        private DateTime _installationCachedAt = DateTime.MinValue;

        private bool _running;

        private DateTime _runningCachedAt = DateTime.MinValue;

        public GetyIntegrationService()
            : this(
                ReadInstalledCommand,
                File.Exists,
                GetFileVersion,
                ProbePipeIsServed,
                () => DateTime.UtcNow)
        {
        }

        /// <summary>
        /// Each step is a delegate, so registry, file, version, pipe and clock access can be
        /// replaced; the public constructor wires in the real ones.
        /// </summary>
        internal GetyIntegrationService(
            Func<string?> readInstalledCommand,
            Func<string?, bool> checkExists,
            Func<string?, Version?> readVersion,
            Func<bool> probePipe,
            Func<DateTime> nowProvider)
        {
            _readInstalledCommand = readInstalledCommand;
            _checkExists = checkExists;
            _readVersion = readVersion;
            _probePipe = probePipe;
            _nowProvider = nowProvider;
        }

        public void BeginInitialization()
        {
            _ = Task.Run(WarmUp);
        }

        public GetyInstallation GetInstallation()
        {
            lock (_syncRoot)
            {
                // A cached value younger than ProbeCacheTtl is returned. For example, with a value
                // cached at 0s, a call at 3s returns it, while a call at 5s detects again because
                // the comparison is strict.
                if (_nowProvider() - _installationCachedAt < ProbeCacheTtl)
                {
                    return _installation;
                }
            }

            GetyInstallation freshInstallation = DetectInstallation();

            lock (_syncRoot)
            {
                _installation = freshInstallation;
                _installationCachedAt = _nowProvider();
                return _installation;
            }
        }

        public bool IsRunning()
        {
            // A missing installation returns false at once, without probing the pipe or updating
            // the running cache.
            if (!GetInstallation().IsInstalled)
            {
                return false;
            }

            lock (_syncRoot)
            {
                if (_nowProvider() - _runningCachedAt < ProbeCacheTtl)
                {
                    return _running;
                }
            }

            bool running;
            try
            {
                // Any exception from the probe counts as not running, and that false is cached
                // like a real answer.
                running = _probePipe();
            }
            catch
            {
                running = false;
            }

            lock (_syncRoot)
            {
                _running = running;
                _runningCachedAt = _nowProvider();
                return _running;
            }
        }

        /// <summary>
        /// Any failure while reading, parsing or checking the command yields NotInstalled, while a
        /// failure reading only the version still yields an installation with a null version.
        /// </summary>
        private GetyInstallation DetectInstallation()
        {
            try
            {
                string? installedCommand = _readInstalledCommand();
                string? exePath = ParseExePath(installedCommand);
                if (exePath is null || !_checkExists(exePath))
                {
                    return GetyInstallation.NotInstalled;
                }

                Version? version = null;
                try
                {
                    version = _readVersion(exePath);
                }
                catch
                {
                }

                return new GetyInstallation(exePath, version);
            }
            catch
            {
                return GetyInstallation.NotInstalled;
            }
        }

        /// <summary>
        /// Extracts the executable from a shell command line. A leading quote returns the text up
        /// to the next quote, so "C:\Tools\app.exe" "%1" gives C:\Tools\app.exe; an empty quoted
        /// pair or a missing closing quote gives null. Unquoted text is cut at the first space, or
        /// returned whole when there is none.
        /// </summary>
        internal static string? ParseExePath(string? command)
        {
            if (string.IsNullOrWhiteSpace(command))
            {
                return null;
            }

            command = command!.Trim();

            if (command!.StartsWith("\"", StringComparison.Ordinal))
            {
                int closingQuote = command.IndexOf('"', 1);
                return closingQuote > 1 ? command.Substring(1, closingQuote - 1) : null;
            }

            int firstSpace = command.IndexOf(' ');
            return firstSpace > 0 ? command.Substring(0, firstSpace) : command;
        }

        private static string? ReadInstalledCommand()
        {
            using Microsoft.Win32.RegistryKey? commandKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(CommandKeyPath);
            // Reads the key's default value; a missing key or a non-string value gives null.
            return commandKey?.GetValue(null) as string;
        }

        private static Version? GetFileVersion(string? exePath)
        {
            System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(exePath!);
            // FileVersion is tried first, then ProductVersion; if Version.TryParse rejects both,
            // the result is null.
            if (Version.TryParse(versionInfo.FileVersion, out Version? version))
            {
                return version;
            }

            return Version.TryParse(versionInfo.ProductVersion, out version) ? version : null;
        }

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the failure code that ProbePipeIsServed
        /// inspects.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool WaitNamedPipeW(string name, uint timeout);

        private static bool ProbePipeIsServed()
        {
            const string searchPipeName = @"\\.\pipe\GETY_CLI\GetaSearchs";
            // Passed as the wait timeout in milliseconds, so the probe returns almost at once when
            // no pipe instance is free.
            const uint nmpwaitDefaultWait = 1;

            if (WaitNamedPipeW(searchPipeName, nmpwaitDefaultWait))
            {
                return true;
            }

            // ERROR_FILE_NOT_FOUND means no instance exists; any other failure is inconclusive,
            // so the service is assumed to be up.
            return Marshal.GetLastWin32Error() != ErrorFileNotFound;
        }

        /// <summary>
        /// Runs on the thread pool from BeginInitialization, and exceptions are swallowed because
        /// nothing awaits the task; its only effect is to populate both caches.
        /// </summary>
        private void WarmUp()
        {
            try
            {
                GetInstallation();
                IsRunning();
            }
            catch
            {
            }
        }
    }
}
