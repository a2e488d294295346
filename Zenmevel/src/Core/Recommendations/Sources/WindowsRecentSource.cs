using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Localization;
using Microsoft.Win32;

namespace Zenmevel.Core.Recommendations.Sources
{
    internal sealed class WindowsRecentSource : IRecommendationProvider
    {
        private const string ADVANCED_EXPLORER_KEY = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Advanced";
        private const string TRACK_DOCS_VALUE_NAME = "Start_TrackDocs";

        private readonly Func<bool> _isTrackDocsEnabled;
        private volatile bool _trackDocsEnabled;
        private Task _enabledDetectionTask;
        private readonly object _enabledDetectionLock = new object();

        public WindowsRecentSource() : this(() => IsTrackDocsEnabled() && Directory.Exists(GetRecentPath()))
        {
        }

        internal WindowsRecentSource(Func<bool> isTrackDocsEnabled)
        {
            _isTrackDocsEnabled = isTrackDocsEnabled;
        }

        public string SourceId => StringResources.GetString(9289);

        public string SourceKey => SourceId;

        public int Limit => Priority;

        public bool IsAvailable => IsEnabled;

        public string Name => Loc.Get(LocKey.RecSource_WindowsRecent);

        public object Icon => null;

        public int Priority => 100;

        public bool IsEnabled => _trackDocsEnabled;

        public Task LoadAsync(CancellationToken token = default)
        {
            Task task = _enabledDetectionTask;
            if (task != null)
            {
                return task;
            }

            lock (_enabledDetectionLock)
            {
                Task t = _enabledDetectionTask;
                if (t == null)
                {
                    _enabledDetectionTask = t = Task.Run(() =>
                    {
                        try
                        {
                            _trackDocsEnabled = _isTrackDocsEnabled();
                        }
                        catch (Exception)
                        {
                            // Keep this source disabled on registry or filesystem detection issues.
                        }
                    });
                }
                return t;
            }
        }

        public Task<IReadOnlyList<RecommendationItem>> FetchItemsAsync(int maxCount, DateTime history, CancellationToken cancellationToken)
        {
            if (!IsEnabled || maxCount <= 0)
            {
                return Task.FromResult<IReadOnlyList<RecommendationItem>>(Array.Empty<RecommendationItem>());
            }

            return Task.Run(() => CollectItems(
                EnumerateRecentFiles(),
                ResolveShellLink,
                maxCount,
                history,
                cancellationToken), cancellationToken);
        }

        internal IReadOnlyList<RecommendationItem> CollectItems(
            IEnumerable<(string Path, DateTime LastWriteTime)> recentFiles,
            Func<string, string> resolveShellLink,
            int maxCount,
            DateTime history,
            CancellationToken cancellationToken)
        {
            var result = new List<RecommendationItem>();
            foreach ((string path, DateTime lastWriteTime) in recentFiles.OrderByDescending(x => x.LastWriteTime))
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (lastWriteTime < history)
                {
                    break;
                }

                string selectedPath = resolveShellLink(path);
                if (string.IsNullOrWhiteSpace(selectedPath))
                {
                    continue;
                }

                result.Add(new RecommendationItem(
                    selectedPath,
                    SourceId,
                    RecommendationSourceKind.WindowsRecent,
                    Name,
                    lastWriteTime,
                    Priority));

                if (result.Count >= maxCount)
                {
                    break;
                }
            }

            return result;
        }

        private static IEnumerable<(string Path, DateTime LastWriteTime)> EnumerateRecentFiles()
        {
            var recent = new DirectoryInfo(GetRecentPath());
            return recent.EnumerateFiles(StringResources.GetString(9645)).Select(file => (file.FullName, file.LastWriteTime));
        }

        private static string GetRecentPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Recent);
        }

        private static bool IsTrackDocsEnabled()
        {
            using RegistryKey key = Registry.CurrentUser.OpenSubKey(StringResources.GetString(9613));
            object value = key?.GetValue(StringResources.GetString(9491));
            if (value == null)
            {
                return true;
            }

            try
            {
                return Convert.ToInt32(value) != 0;
            }
            catch (Exception)
            {
                return true;
            }
        }

        private static string ResolveShellLink(string path)
        {
            object shell = null;
            object shortcut = null;
            try
            {
                Type shellType = Type.GetTypeFromProgID(StringResources.GetString(9475));
                if (shellType == null)
                {
                    return null;
                }

                shell = Activator.CreateInstance(shellType);
                shortcut = shellType.InvokeMember(StringResources.GetString(9560), System.Reflection.BindingFlags.InvokeMethod, null, shell, new object[] { path });
                return shortcut?.GetType().InvokeMember(StringResources.GetString(9545), System.Reflection.BindingFlags.GetProperty, null, shortcut, null) as string;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                ReleaseComObject(shortcut);
                ReleaseComObject(shell);
            }
        }

        private static void ReleaseComObject(object value)
        {
            if (value != null && System.Runtime.InteropServices.Marshal.IsComObject(value))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(value);
            }
        }
    }
}
