/*
 * Builds the child entries of a popup menu from a shell folder's contents. The work runs as a task
 * on TaskSchedulers.ShellScheduler. That task enumerates both folders and non-folders and reads
 * each child's name and attributes. Children that are folders are bound to their own IShellFolder,
 * which goes into LazyFolderMenuItemViewModel together with the parent and child ID lists.
 */
using Zenmevel.FileAppPlugin;
using Zenmevel.Interop;
using static Zenmevel.Interop.Shell;
using Zenmevel.Core.Utils;
using Zenmevel.Views.ViewModels;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;

namespace Zenmevel.Core.Menus.ViewModels
{
    class ShellFolderMenuLoader : PopupMenuLoadingItem
    {
        private readonly IOpenFolder openFolder;
        private readonly IShellFolder shellFolder;

        public ShellFolderMenuLoader(PopupMenuItemViewModel parent, IShellFolder folder, IOpenFolder owner) : base(parent, false)
        {
            shellFolder = folder;
            openFolder = owner;
        }

        /// <summary>
        /// Returns an empty list, not an error, when the folder yields no ID list or no enumerator.
        /// </summary>
        protected override async Task<IList<IPopupMenuItemViewModel>> LoadItems()
        {
            var loaded =  await Task.Factory.StartNew(() =>
                    {
                        var items = new List<IPopupMenuItemViewModel>();
                        Win32.SHGetIDListFromObject(shellFolder, out var pidlFromFolder);
                        if (pidlFromFolder == IntPtr.Zero)
                        {
                            return items;
                        }
                        // The parent ID list is resolved once before the loop and shared by every
                        // item created below.
                        var folderPidl = new FolderSource(pidlFromFolder);

                        shellFolder.EnumObjects(IntPtr.Zero, SHCONT.SHCONTF_FOLDERS | SHCONT.SHCONTF_NONFOLDERS, out var enumIDList);
                        if (enumIDList == null) return items;
                        // Fetches one child per call, and the loop stops as soon as Next returns
                        // anything other than S_OK.
                        for (; enumIDList.Next(1, out var pidlPtr, out _) == Shell.S_OK; )
                        {
                            try
                            {
                                if (pidlPtr == IntPtr.Zero) continue;
                                var pidl = new FolderSource(pidlPtr);
                                var name = PidlHelpers.GetName(shellFolder, pidl, 1u);
                                // Children whose name comes back null or empty get no menu item.
                                if (string.IsNullOrEmpty(name)) continue;

                                // Passed by reference, so GetAttributesOf reports only these two
                                // bits. If the call fails, the child is skipped.
                                var flags = SFGAO.SFGAO_FILESYSTEM | SFGAO.SFGAO_FOLDER;
                                if (shellFolder.GetAttributesOf(1, new[] { pidl.Head() }, ref flags) != Shell.S_OK)
                                {
                                    continue;
                                }

                                // Stays null for non-folders, so their items receive a null
                                // IShellFolder.
                                object folderObj = null;
                                if (flags.HasFlag(SFGAO.SFGAO_FOLDER))
                                {
                                    var childPidl = pidl.Head();
                                    var iid = typeof(IShellFolder).GUID;
                                    shellFolder.BindToObject(childPidl, null, ref iid, out folderObj);
                                }

                                items.Add(new LazyFolderMenuItemViewModel(folderPidl,
                                            pidl,
                                            name,
                                            flags.HasFlag(SFGAO.SFGAO_FILESYSTEM),
                                            folderObj as IShellFolder,
                                            openFolder));
                            }
                            catch (Exception)
                            {
                            }
                        }
                        return items;
                    }
                , System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskSchedulers.ShellScheduler); 
            return loaded;
        }
    }
}
