/*
 * Base for menu items that open a shell item. The item's file system path is resolved on the shell
 * scheduler, and subclass flags choose between opening a folder, starting a process or
 * shell-executing the item's PIDL. Icons load from the shell item when one exists.
 */
using System.Threading.Tasks;
using Zenmevel.FileAppPlugin;
using Zenmevel.Interop;
using Zenmevel.Core.Utils;
using Zenmevel.Views.Icons;
using NLog;
using Process = System.Diagnostics.Process;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Zenmevel.Core.Menus.ViewModels
{
    internal abstract class FolderMenuItemViewModelBase : DynamicIconSizeMenuItemViewModelBase
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IOpenFolder openFolder;

        protected FolderMenuItemViewModelBase(IOpenFolder openFolder)
        {
            this.openFolder = openFolder;
        }

        public override async Task Execute()
        {
            try
            {
                // A null ShellItem ends execution silently before any path is resolved.
                var pathOpener = new PathOpener();

                if (ShellItem == null)
                {
                    return;
                }

                // The path is resolved on TaskSchedulers.ShellScheduler rather than the thread
                // pool.
                pathOpener.Path = await Task.Factory.StartNew(
                    GetShellItemPath, CancellationToken.None, TaskCreationOptions.None,
                    TaskSchedulers.ShellScheduler);

                // An existing directory opens through openFolder, and any other non-empty path is
                // passed to Process.Start on the thread pool.
                if (CheckDirectoryFirst && !string.IsNullOrEmpty(pathOpener.Path))
                {
                    if (await Task.Run(pathOpener.IsExistingDirectory))
                    {
                        await openFolder.OpenFolder(pathOpener.Path);
                    }
                    else
                    {
                        await Task.Run(pathOpener.StartProcess);
                    }
                }
                else
                {
                    // This branch also runs when CheckDirectoryFirst is set but the path is null
                    // or empty. OpenFolder may then receive that empty path.
                    if (UseOpenFolderFallback)
                    {
                        await openFolder.OpenFolder(pathOpener.Path);
                    }
                    else
                    {
                        await Task.Run(ShellExecuteItem);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure from path lookup, opening or process start is logged at Info level,
                // never rethrown.
                Logger.Info(
                    string.Format(StringResources.GetString(15007),
                        ex));
            }
        }

        private string GetShellItemPath()
        {
            return PidlHelpers.GetFileSystemPath(ShellItem.PIDL());
        }

        private void ShellExecuteItem()
        {
            var info = default(Win32.SHELLEXECUTEINFO);
            info.fMask = 4u;
            // cbSize is taken from the struct's marshalled size, as ShellExecuteEx requires. The
            // item is identified by lpIDList rather than by a path.
            info.cbSize = Marshal.SizeOf(info);
            info.nShow = 1;
            info.lpIDList = ShellItem.PIDL();

            Win32.ShellExecuteEx(ref info);
        }

        protected override async Task<IIcon> LoadIcon()
        {
            if (ShellItem != null)
            {
                // Loads a square icon of IconSize on each side, falling back to the base icon when
                // there is no shell item.
                var source = await ImageLoader.Default.GetIcon(ShellItem, IconSize, IconSize,
                    ImageLoader.ImageKind.pwu);

                return new ImageIcon(source);
            }

            return await base.LoadIcon();
        }

        /// <summary>
        /// Together, these flags pick the Execute branch: CheckDirectoryFirst tests the path first,
        /// and UseOpenFolderFallback otherwise forces openFolder over ShellExecuteEx.
        /// </summary>
        protected abstract bool CheckDirectoryFirst { get; }
        protected abstract bool UseOpenFolderFallback { get; }
        protected abstract ShellItem ShellItem { get; }

        private sealed class PathOpener
        {
            public string Path;

            internal bool IsExistingDirectory()
            {
                return Directory.Exists(Path);
            }

            internal Process StartProcess()
            {
                return Process.Start(Path);
            }
        }
    }
}
