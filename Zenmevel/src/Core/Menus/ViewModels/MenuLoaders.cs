using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zenmevel.Core.History;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.FileAppPlugin;
using Zenmevel.Views.ViewModels;

namespace Zenmevel.Core.Menus.ViewModels
{
    /// <summary>Lists the folders open in the hooked file-manager windows, each once.</summary>
    internal class LoadOpenedFoldersMenuItemViewModel : PopupMenuLoadingItem
    {
        private readonly IEnumerable<HookedWindowBase> windows;
        private readonly IOpenFolder openFolder;
        private readonly IOpenFile openFile;

        public LoadOpenedFoldersMenuItemViewModel(PopupMenuItemViewModel parent, IEnumerable<HookedWindowBase> windows,
            IOpenFolder openFolder, IOpenFile openFile) : base(parent, false)
        {
            this.windows = windows.ToList();
            this.openFolder = openFolder;
            this.openFile = openFile;
        }

        protected override async Task<IList<IPopupMenuItemViewModel>> LoadItems()
        {
            var paths = new List<string>();
            foreach (var window in windows)
            {
                var getFolder = window.GetFolderProvider();
                if (getFolder == null)
                {
                    continue;
                }

                string path = null;
                try
                {
                    path = await getFolder.GetCurrentFolder();
                }
                catch (Exception)
                {
                }

                if (!string.IsNullOrEmpty(path) && !paths.Contains(path, StringComparer.OrdinalIgnoreCase))
                {
                    paths.Add(path);
                }
            }

            return MenuLoaders.FolderItems(paths, openFolder, openFile);
        }
    }

    /// <summary>The recent folders of the history, for a file dialog's toolbar menu (files open in the dialog).</summary>
    internal class LoadFileDialogHistoryMenuItemViewModel : PopupMenuLoadingItem
    {
        private readonly IHistoryPathDatabase history;
        private readonly IOpenFolder openFolder;
        private readonly IOpenFile openFile;

        public LoadFileDialogHistoryMenuItemViewModel(PopupMenuItemViewModel parent, string keyword,
            IHistoryPathDatabase history, IOpenFolder openFolder, IOpenFile openFile) : base(parent, false)
        {
            this.history = history;
            this.openFolder = openFolder;
            this.openFile = openFile;
        }

        protected override Task<IList<IPopupMenuItemViewModel>> LoadItems()
        {
            return Task.Run(() => MenuLoaders.FolderItems(history.GetRecentNames(MenuLoaders.HistoryItemCount), openFolder, openFile));
        }
    }

    /// <summary>The recent folders of the history, for the popup menu.</summary>
    internal class LoadPopupHistoryMenuItemViewModel : PopupMenuLoadingItem
    {
        private readonly IHistoryPathDatabase history;
        private readonly IOpenFolder openFolder;

        public LoadPopupHistoryMenuItemViewModel(PopupMenuItemViewModel parent, IHistoryPathDatabase history,
            IOpenFolder openFolder) : base(parent, false)
        {
            this.history = history;
            this.openFolder = openFolder;
        }

        protected override Task<IList<IPopupMenuItemViewModel>> LoadItems()
        {
            return Task.Run(() => MenuLoaders.FolderItems(history.GetRecentNames(MenuLoaders.HistoryItemCount), openFolder, null));
        }
    }

    internal static class MenuLoaders
    {
        public const int HistoryItemCount = 15;

        public static IList<IPopupMenuItemViewModel> FolderItems(IEnumerable<string> paths, IOpenFolder openFolder, IOpenFile openFile)
        {
            return paths
                .Select(path => (IPopupMenuItemViewModel)new ExpandableFolderMenuItemViewModel(FolderName(path), path, openFolder, openFile))
                .ToList();
        }

        private static string FolderName(string path)
        {
            var trimmed = path.TrimEnd('\\');
            var slash = trimmed.LastIndexOf('\\');
            return slash < 0 ? path : trimmed.Substring(slash + 1);
        }
    }
}
