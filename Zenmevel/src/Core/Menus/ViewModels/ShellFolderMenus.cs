/*
 * Builds shell folder menu items from paths of the form "shell:::{guid}" or "::{guid}". When the
 * path yields a GUID, the constructor starts a background step on the shell scheduler that
 * resolves the shell item, its display name, its folder interface and whether it is a file-system
 * folder. Execute and LoadIcon await that step first so they see the resolved state. If a folder
 * interface is obtained, a loader child is added to list its contents. The favorites header
 * provides a star command that gets a path, asks a dialog for a name, appends a favorite item and
 * raises a settings change.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenmevel.FileAppPlugin;
using static Zenmevel.Interop.Shell;
using static Zenmevel.Interop.Win32;
using Zenmevel.Localization;
using Zenmevel.Views.ViewModels;
using Zenmevel.Views.Icons;
using Zenmevel.Views.Utils;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Menus.Models;
using Zenmevel.Core.Utils;

namespace Zenmevel.Core.Menus.ViewModels
{
    sealed class ShellFolderMenuItemViewModel : FolderMenuItemViewModelBase
    {
        /// <summary>
        /// This prefix is stripped from incoming paths and also used to rebuild the canonical path
        /// when the shell item is resolved.
        /// </summary>
        private const string KnownFolderPrefix = "shell:::";

        /// <summary>
        /// This stays null when the path holds no GUID. In that case pidl and shellFolder stay null
        /// and the title remains the escaped display name or path.
        /// </summary>
        private readonly Task initializeTask;
        private ShellItem pidl;
        private IShellFolder shellFolder;
        private IOpenFolder openFolder;
        /// <summary>
        /// This holds the SFGAO.FILESYSTEM result and drives CheckDirectoryFirst.
        /// </summary>
        private bool exports;

        public ShellFolderMenuItemViewModel(string path, string displayName, IOpenFolder openFolder)
            : base(openFolder)
        {
            this.openFolder = openFolder;
            Title = MenuUtils.Escape(displayName ?? path);

            Guid? guid = GetGuidFromPath(path);
            if (guid.HasValue)
            {
                // Initialization starts here, and the stored task is awaited later by Execute and
                // LoadIcon.
                initializeTask = InitializeAsync(guid.Value);
            }
        }

        protected override bool CheckDirectoryFirst => exports;

        /// <summary>
        /// The open-folder fallback is enabled only after a shell folder interface was obtained.
        /// </summary>
        protected override bool UseOpenFolderFallback => shellFolder != null;

        protected override ShellItem ShellItem => pidl;

        public override async Task Execute()
        {
            if (initializeTask != null)
            {
                await initializeTask;
            }

            await base.Execute();
        }

        private Guid? GetGuidFromPath(string path)
        {
            // For "shell:::{x}" the first 8 characters are removed, and for "::{x}" the first 2.
            // Any other text is parsed unchanged, so an ordinary file path fails TryParse and
            // yields null.
            if (path.StartsWith(KnownFolderPrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                path = path.Substring(KnownFolderPrefix.Length);
            }
            else if (path.StartsWith("::", StringComparison.InvariantCultureIgnoreCase))
            {
                path = path.Substring(2);
            }

            return Guid.TryParse(path, out var guid) ? guid : (Guid?)null;
        }

        private async Task InitializeAsync(Guid guid)
        {
            var info = await Task.Factory.StartNew(() =>
            {
                // The lookup path is rebuilt with the braced "B" GUID format whatever form the
                // input used.
                var item = PidlHelpers.GetPidlFromPath(KnownFolderPrefix + guid.ToString("B"));
                string name = null;
                IShellFolder folder = null;
                bool isFileSystem = false;

                if (item != null)
                {
                    name = PidlHelpers.GetName(item.PIDL(), Zenmevel.Interop.Win32.SIGDN.NORMALDISPLAY);

                    // Both flags are queried. If GetAttributes fails, folder stays null and
                    // isFileSystem stays false.
                    var attributes = SFGAO.FOLDER | SFGAO.FILESYSTEM;
                    if (PidlHelpers.GetAttributes(item, ref attributes))
                    {
                        if (attributes.HasFlag(SFGAO.FOLDER))
                        {
                            folder = PidlHelpers.GetShellFolder(item);
                        }

                        isFileSystem = attributes.HasFlag(SFGAO.FILESYSTEM);
                    }
                }

                return Tuple.Create(item, name, folder, isFileSystem);
            }, CancellationToken.None, TaskCreationOptions.None, TaskSchedulers.ShellScheduler);

            // The shell's display name replaces the constructor title only when one was found.
            if (info.Item2 != null)
            {
                Title = info.Item2;
            }

            if (info.Item1 != null)
            {
                pidl = info.Item1;
            }

            exports = info.Item4;
            shellFolder = info.Item3;

            // A child loader is added only for items that resolved to a shell folder, so other
            // items get no submenu.
            if (shellFolder != null)
            {
                Children.Add(new ShellFolderMenuLoader(this, shellFolder, openFolder));
            }
        }

        protected override async Task<IIcon> LoadIcon()
        {
            // The icon comes from the base implementation, which reads ShellItem, so it must wait
            // until pidl is set.
            if (initializeTask != null)
            {
                await initializeTask;
            }

            return await base.LoadIcon();
        }
    }

    class FavoritesGroupHeaderViewModel : PopupMenuGroupHeader
    {
        /// <summary>
        /// This delegate is called by the command to obtain the folder path. When it is null, the
        /// header gets no icon or command.
        /// </summary>
        private readonly CommandEnvironment addToFavorites;
        private readonly IList<IMenuItem> favoriteFolders;
        private readonly IAddFavoriteDialogFactory addFavoriteDialogFactory;
        private readonly MenuSettings menuSettings;

        public FavoritesGroupHeaderViewModel(CommandEnvironment addToFavorites,
            IList<IMenuItem> favoriteFolders, IAddFavoriteDialogFactory addFavoriteDialogFactory,
            MenuSettings menuSettings)
        {
            this.addToFavorites = addToFavorites;
            this.favoriteFolders = favoriteFolders;
            this.addFavoriteDialogFactory = addFavoriteDialogFactory;
            this.menuSettings = menuSettings;

            Title = Loc.Get(LocKey.FAVORITE_FOLDERS);

            // This runs synchronously and returns a completed task, so the command and icon are
            // set before the constructor returns.
            InitializeAsync();
        }

        private Task InitializeAsync()
        {
            if (addToFavorites == null)
            {
                return Task.CompletedTask;
            }

            CommandIcon = new PackIcon(PackIconKind.StarOutline);
            Command = new RelayCommand(async _ =>
            {
                // A null or empty path cancels the add, and a null name from the dialog also
                // cancels it. An empty name falls back to the path, so a folder added as C:\Work
                // with a blank name is titled C:\Work.
                string path = await addToFavorites();
                if (!string.IsNullOrEmpty(path))
                {
                    string name = addFavoriteDialogFactory.CreateDialog().GetFavoriteName(path);
                    if (name != null)
                    {
                        if (name == "")
                        {
                            name = path;
                        }

                        FavoriteFolderMenuItem favMenuItem = new FavoriteFolderMenuItem
                        {
                            Name = name,
                            Path = path,
                        };

                        // The item is appended to the shared favorites list, and RaiseChanged then
                        // signals that the menu settings changed.
                        favoriteFolders.Add(favMenuItem);
                        menuSettings.RaiseChanged();
                    }
                }
            }, null);

            return Task.CompletedTask;
        }
    }
}
