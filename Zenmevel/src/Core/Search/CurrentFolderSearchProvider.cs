/*
 * Produces at most one search result: the folder shown in the active hooked window, offered under
 * the quick-switch hotkey. The query text is never read, so the result depends only on the hotkey
 * setting and the shared window state. The folder path is fetched asynchronously from the window's
 * folder provider. Its display name is then resolved on the shell scheduler, and the two are
 * combined into a single file-system item.
 */
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.Settings;
using Zenmevel.Core.Utils;
using Zenmevel.FileAppPlugin;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Search
{
    internal class CurrentFolderSearchProvider : ISearchProvider
    {
        private readonly ZenmevelSettings settings;
        private readonly SharedWindowState windowState;

        public CurrentFolderSearchProvider(ZenmevelSettings settings, SharedWindowState windowState)
        {
            this.settings = settings;
            this.windowState = windowState;
        }

        public async Task<List<ISearchItem>> Search(SearchQuery query, CancellationToken _, ISearchSession session)
        {
            List<ISearchItem> searchItems = new();

            // When the hotkey setting is zero, the empty list is returned before the active window
            // is even looked at.
            if (settings.QuickSwitchHotkey == 0)
                return searchItems;

            HookedWindowBase? activeWindow = windowState.CurrentWindow;
            // A missing window and a window without a folder provider both fall through to the
            // empty result.
            IGetFolder? folderApp = activeWindow == null ? null : FileAppExtensions.GetFolderProvider(activeWindow);

            if (folderApp != null)
            {
                // An empty or null folder string also yields no item.
                string folder = await folderApp.GetCurrentFolder();
                if (!string.IsNullOrEmpty(folder))
                {
                    // The display-name lookup is queued on the shell scheduler instead of the
                    // caller's context, and with CancellationToken.None it is never cancelled
                    // before it starts.
                    string name = await Task.Factory.StartNew(
                        () => PidlHelpers.GetName(folder, Interop.Win32.SIGDN.SIGDN_NORMALDISPLAY),
                        CancellationToken.None,
                        TaskCreationOptions.None,
                        TaskSchedulers.ShellScheduler);

                    if (!string.IsNullOrEmpty(name))
                    {
                        // The null-forgiving operator holds here because folderApp can only be
                        // non-null when activeWindow was non-null; the title wraps the plugin's
                        // display name in two resource strings after the folder name.
                        string title = name + StringResources.GetString(2302) +
                                       activeWindow!.FilePlugin.Manifest.DisplayName + StringResources.GetString(2267);

                        FileSystemSearchItem searchResult = new FileSystemSearchItem(
                            folder,
                            true,
                            title,
                            null)
                        {
                            PreferredHotkey = settings.QuickSwitchHotkey,
                            CustomAnalyticsInfo = new Dictionary<string, object>
                            {
                                { StringResources.GetString(2251), StringResources.GetString(2241) }
                            }
                        };
                        searchItems.Add(searchResult);
                    }
                }
            }

            return searchItems;
        }
    }
}
