/*
 * Builds popup-menu entries for the contents of a folder. Files become items that open through the
 * supplied file opener and load their icon from their path. Directories become expandable folder
 * items. The loading item reads the folder on a thread-pool thread and skips hidden and system
 * entries. It returns folders first and then files, with each group sorted in logical string
 * order. Any exception during enumeration produces an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Zenmevel.FileAppPlugin;
using Zenmevel.Views.ViewModels;
using Zenmevel.Views.Icons;
using Zenmevel.Views.Utils;

namespace Zenmevel.Core.Menus.ViewModels
{
    sealed class FileMenuItemViewModel : DynamicIconSizeMenuItemViewModelBase
    {
        private IOpenFile openFile;
        private string path;

        public FileMenuItemViewModel(string title, string path, IOpenFile openFile)
        {
            // The displayed title goes through MenuUtils.Escape, while Path keeps the raw value
            // that is later passed to the opener.
            Title = MenuUtils.Escape(title);
            Path = path;

            this.openFile = openFile;
        }

        public string Path
        {
            get => path;
            set
            {
                // The ordinal comparison means assigning the same string again is a no-op and
                // raises no notification.
                if (string.Equals(path, value, StringComparison.Ordinal))
                {
                    return;
                }

                path = value;
                RaisePropertyChanged(IndexerPropertyName.Path);
            }
        }

        public override Task Execute()
        {
            return openFile.OpenFile(Path);
        }

        protected override async Task<IIcon> LoadIcon()
        {
            // The icon is requested as a square of the current IconSize, using the filesystem
            // image kind for the item's path.
            var icon = await ImageLoader.Default.GetIconByPath(Path, IconSize, IconSize, ImageLoader.ImageKind.FilesystemImage);
            return new ImageIcon(icon);
        }
    }

    class FolderLoadingItemViewModel : PopupMenuLoadingItem
    {
        private readonly string path;
        private readonly IOpenFolder openFolder;
        private readonly IOpenFile openFile;

        public FolderLoadingItemViewModel(
            ExpandableFolderMenuItemViewModel folderViewModel, IOpenFolder openFolder, IOpenFile openFile)
            : base(folderViewModel, false)
        {
            this.openFolder = openFolder;
            this.openFile = openFile;
            // The folder path is copied once at construction, so later changes to the folder
            // item's Path do not affect what this loader enumerates.
            path = folderViewModel.Path;
        }

        protected override Task<IList<IPopupMenuItemViewModel>> LoadItems()
        {
            // Task.Run moves the directory enumeration off the calling thread.
            return Task.Run(LoadSubMenus);
        }

        private IList<IPopupMenuItemViewModel> LoadSubMenus()
        {
            try
            {
                List<FileMenuItemViewModel> files = new List<FileMenuItemViewModel>();
                List<ExpandableFolderMenuItemViewModel> subDirs =
                    new List<ExpandableFolderMenuItemViewModel>();

                {
                    DirectoryInfo dir = new DirectoryInfo(path);
                    foreach (FileSystemInfo fileInfo in dir.EnumerateFileSystemInfos())
                    {
                        // An entry is skipped if it has either the Hidden or the System flag.
                        if ((fileInfo.Attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0)
                        {
                            continue;
                        }

                        // Directories are listed regardless of the file opener, but files are
                        // added only when openFile is non-null, so a null opener gives a
                        // folders-only menu.
                        if ((fileInfo.Attributes & FileAttributes.Directory) != 0)
                        {
                            subDirs.Add(new ExpandableFolderMenuItemViewModel(fileInfo.Name, fileInfo.FullName,
                                openFolder, openFile));
                        }
                        else if (openFile != null)
                        {
                            files.Add(new FileMenuItemViewModel(fileInfo.Name, fileInfo.FullName,
                                openFile));
                        }
                    }
                }

                // Both groups are sorted on the escaped Title. The Cast gives both sequences a
                // common element type so Concat can join them.
                return subDirs.OrderBy(f => f.Title, new LogicalStringComparer())
                    .Cast<IPopupMenuItemViewModel>()
                    .Concat(
                        files.OrderBy(f => f.Title, new LogicalStringComparer())
                    )
                    .ToList();
            }
            catch (Exception)
            {
                // Failures such as a missing folder or denied access are swallowed, and the
                // submenu simply shows no entries.
                return new List<IPopupMenuItemViewModel>();
            }
        }
    }
}
