/*
 * Keeps a cached list of launchable packaged apps from the shell's Apps folder and refreshes it
 * only when the write time of iconcache_256.db in the local Explorer folder changes.
 * GetInstalledAppsAsync compares that time on a pool thread and, when it differs, runs the
 * enumeration delegate on a single-threaded apartment background thread that it joins before
 * returning the list. A failed enumeration clears the stored time so that the next call tries
 * again, and the previous list is returned meanwhile. EnumAppsFolder walks the folder through COM
 * shell items and property stores, keeping only items that yield every field InstalledApp needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.Interop;
using NLog;

namespace Zenmevel.Core.Launcher
{
    using Shell = Zenmevel.Interop.Shell;
    using Win32 = Zenmevel.Interop.Win32;

    /// <summary>
    /// One launchable entry, holding its display name, shell ID list and the AUMID used for
    /// activation.
    /// </summary>
    internal class InstalledApp
    {
        public string Name { get; set; }
        public ShellItem IdList { get; set; }
        public string AppUserModelId { get; set; }

        /// <summary>
        /// Activation runs on a thread-pool thread, and the out value of ActivateApplication is
        /// discarded.
        /// </summary>
        public Task LaunchAsync()
        {
            return Task.Run(() =>
            {
                new Win32.ApplicationActivationManager().ActivateApplication(AppUserModelId, null,
                    Win32.ActivateOptions.None, out uint _);
            });
        }
    }
    internal class InstalledAppsProvider
    {
        /// <summary>
        /// Icon-cache write time seen at the last refresh; while null, the next call always
        /// enumerates, because null never equals a DateTime.
        /// </summary>
        DateTime? LastModifiedTime;
        private readonly Func<List<InstalledApp>> enumerateApps;

        public InstalledAppsProvider() : this(EnumAppsFolder)
        {
        }

        /// <param name="enumerateApps">Lists the apps (on Windows, the shell's AppsFolder).</param>
        internal InstalledAppsProvider(Func<List<InstalledApp>> enumerateApps)
        {
            // The enumerator is injectable, so the refresh logic can run without the shell.
            this.enumerateApps = enumerateApps;
        }

        /// <summary>
        /// 获取应用列表（异步）
        /// </summary>
        public Task<List<InstalledApp>> GetInstalledAppsAsync()
        {
            return Task.Run(() => {
                try
                {
                    var appsFolderLocation = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), @"Microsoft\Windows\Explorer");
                    // A missing file does not throw here; GetLastWriteTime returns a fixed
                    // placeholder time, so the list is enumerated once and then kept.
                    var modified = File.GetLastWriteTime(System.IO.Path.Combine(appsFolderLocation, "iconcache_256.db"));

                    if (LastModifiedTime != modified)
                    {
                        Logger.Trace("App file updated.");
                        LastModifiedTime = modified;

                        // Shell COM calls run on a dedicated STA thread, and Join blocks the pool
                        // thread so the returned list already reflects the refresh.
                        var thread = new Thread(() =>
                        {
                            try
                            {
                                UpdateGetApps();
                            }
                            catch (Exception ex)
                            {
                                Logger.Trace(ex);
                                // Resetting the time makes the next call retry instead of treating
                                // the failed refresh as current.
                                LastModifiedTime = null;
                            }
                        })
                        {
                            IsBackground = true
                        };
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.Start();
                        thread.Join();
                    }
                }
                catch (Exception e)
                {
                    // Errors while reading the time are logged, and the existing list is returned
                    // unchanged.
                    Logger.Trace(e);
                }
                // The cached instance itself is returned, so callers share it.
                return apps;
            });
        }
        /// <summary>
        /// Empty until the first successful enumeration, so earlier callers get an empty list.
        /// </summary>
        private List<InstalledApp> apps = new List<InstalledApp>();
        private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();
        private void UpdateGetApps()
        {
            // The whole reference is replaced, so callers holding the old list keep it intact.
            apps = enumerateApps();
        }
        /// <summary>
        /// 使用 IShellItem + IPropertyStore 枚举 shell:AppsFolder 中的应用。
        /// 仅返回具有 AppUserModel_PackageFamilyName 且可启动的 AUMID 项。
        /// </summary>
        private static List<InstalledApp> EnumAppsFolder()
        {
            var results = new List<InstalledApp>();
            Shell.IShellItem appsFolder;
            // 绑定到 Apps Folder 的 IShellItem
            Shell.SHGetKnownFolderItem(
                Shell.FOLDERID_AppsFolder,
                0u, IntPtr.Zero,
                typeof(Shell.IShellItem).GUID, out appsFolder);
            // Without the folder item, an empty list is returned.
            if (appsFolder == null)
                return results;
            try
            {
                // 使用 BHID_EnumItems 获取 IEnumShellItems
                object enumObj;
                appsFolder.BindToHandler(
                    IntPtr.Zero,
                    Shell.BHID_EnumItems,
                    typeof(Shell.IEnumShellItems).GUID,
                    out enumObj);
                if (enumObj == null)
                    return results;
                var enumerator = (Shell.IEnumShellItems)enumObj;
                try
                {
                    var item = new Shell.IShellItem[1];
                    // Fetches one item per call; any result other than S_OK, including the end of
                    // items, stops the loop.
                    while (enumerator.Next(1, item, out int fetched) == Shell.S_OK)
                    {
                        var currentItem = item[0];
                        try
                        {
                            // 绑定属性存储
                            object storeObj;
                            currentItem.BindToHandler(
                                IntPtr.Zero,
                                Shell.BHID_PropertyStore,
                                typeof(Shell.IPropertyStore).GUID,
                                out storeObj);
                            // Items without a property store are skipped.
                            var store = storeObj as Shell.IPropertyStore;
                            if (store == null)
                                continue;
                            try
                            {
                                // Items with no package family name are skipped, so only packaged
                                // apps remain.
                                if (string.IsNullOrEmpty(GetPropertyStringValue(store, Shell.PROPERTYKEY.AppUserModel_PackageFamilyName)))
                                    continue;
                                var app = new InstalledApp
                                {
                                    AppUserModelId = GetPropertyStringValue(store, Shell.PROPERTYKEY.AppUserModel_ID)
                                };
                                if (string.IsNullOrEmpty(app.AppUserModelId))
                                    continue;
                                // The display name is allocated by the callee; it is copied to a
                                // managed string and then freed.
                                currentItem.GetDisplayName(Shell.SIGDN.NORMALDISPLAY, out var namePtr);
                                app.Name = Marshal.PtrToStringUni(namePtr);
                                Marshal.FreeCoTaskMem(namePtr);
                                if (string.IsNullOrEmpty(app.Name))
                                    continue;

                                // The ID-list pointer is handed to ShellItem and not freed here; a
                                // zero pointer skips the item.
                                Win32.SHGetIDListFromObject(currentItem, out var pidlFullPath);
                                if (pidlFullPath == IntPtr.Zero)
                                    continue;

                                app.IdList = new ShellItem(pidlFullPath);
                                results.Add(app);
                            }
                            finally
                            {
                                // The finally blocks also run on every continue, so each store and
                                // item is released.
                                Marshal.FinalReleaseComObject(store);
                            }
                        }
                        finally
                        {
                            Marshal.FinalReleaseComObject(currentItem);
                        }
                    }
                }
                finally
                {
                    Marshal.FinalReleaseComObject(enumerator);
                }
            }
            finally
            {
                Marshal.FinalReleaseComObject(appsFolder);
            }
            Logger.Debug($"Enumerated {results.Count} AppsFolder applications via IShellItem+IPropertyStore");
            return results;
        }
        /// <summary>
        /// 从 IPropertyStore 读取字符串属性值
        /// </summary>
        private static string GetPropertyStringValue(Shell.IPropertyStore store, Shell.PROPERTYKEY key)
        {
            // The PROPVARIANT is disposed after reading, and a value that is not a string yields
            // null.
            store.GetValue(ref key, out var propVar);
            try
            {
                return propVar.GetValue() as string;
            }
            finally
            {
                propVar.Dispose();
            }
        }
    }
}
