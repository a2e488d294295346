/*
 * Clipboard commands on ClipboardCommandBase that copy the selected items, the current file's
 * name, its folder path, or its full path. Each pulls its data by awaiting delegates on the
 * command context. Only the copy and full-path commands accept several selected files. A path that
 * fails validation goes to FileSelectionCallback instead of the clipboard.
 */
using System.Threading.Tasks;
using Zenmevel.Core.Commands.Builtin;
using Zenmevel.Core.Utils;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Commands.Implementations
{
    internal class CopyActionCommand : ClipboardCommandBase
    {
        public CopyActionCommand() : base(BuiltinCommandType.CopyAction, Loc.Get(LocKey.Cmd_CopyItem), PackIconKind.ContentCopy)
        {
        }

        protected override bool SupportsMultipleItems => true;

        protected override bool CanHandle(CommandContext activeAppInfo, string arg)
        {
            // Either source enables the command, but ExecuteAsync picks between them by
            // UsesSelectedFiles, not by which one is non-null.
            return activeAppInfo.SelectedFiles != null || activeAppInfo.WindowSwitcher != null;
        }

        protected override Task ExecuteAsync(CommandContext activeAppInfo, string arg)
        {
            if (activeAppInfo.UsesSelectedFiles)
                return FileClipboardActions.CopySelectedFilesAsync(activeAppInfo.SelectedFiles, activeAppInfo.FileSelectionCallback, false);

            return FileClipboardActions.CopyPathAsync(activeAppInfo.WindowSwitcher, activeAppInfo.FileSelectionCallback, false);
        }
    }

    internal class CopyFileNameCommand : ClipboardCommandBase
    {
        public CopyFileNameCommand() : base(BuiltinCommandType.CopyFileNameAction, Loc.Get(LocKey.Cmd_CopyFileName), PackIconKind.ContentCopy)
        {
        }

        protected override bool CanHandle(CommandContext activeAppInfo, string arg)
        {
            return activeAppInfo.WindowSwitcher != null;
        }

        protected override async Task ExecuteAsync(CommandContext activeAppInfo, string arg)
        {
            // WindowSwitcher is awaited to get the current file's full name; null or empty copies
            // nothing.
            var fileFullName = await activeAppInfo.WindowSwitcher();
            // 确保文件名没有问题
            if (!string.IsNullOrEmpty(fileFullName))
            {
                try
                {
                    // For "C:\docs\report.txt" this yields "report.txt"; if GetFileName throws,
                    // the unchanged full string is copied instead.
                    fileFullName = System.IO.Path.GetFileName(fileFullName);
                }
                catch (System.Exception)
                {
                }
                ClipboardHelper.SetText(fileFullName);
            }
        }
    }

    internal class CopyFolderPathCommand : ClipboardCommandBase
    {
        public CopyFolderPathCommand() : base(BuiltinCommandType.CopyFolderPath, Loc.Get(LocKey.Cmd_CopyFolder), PackIconKind.Clipboard)
        {
        }

        protected override bool CanHandle(CommandContext activeAppInfo, string arg)
        {
            return activeAppInfo.Environment != null;
        }

        protected override async Task ExecuteAsync(CommandContext activeAppInfo, string arg)
        {
            // Environment yields the folder path; an empty or null result leaves the clipboard
            // untouched.
            var folderFullName = await activeAppInfo.Environment();
            // 确保文件夹名没有问题
            if (string.IsNullOrEmpty(folderFullName))
                return;

            ClipboardHelper.SetText(folderFullName);
        }
    }

    internal class CopyPathCommand : ClipboardCommandBase
    {
        public CopyPathCommand() : base(BuiltinCommandType.CopyPathAction, Loc.Get(LocKey.Cmd_CopyFullPath), PackIconKind.ContentCopy)
        {
        }

        protected override bool SupportsMultipleItems => true;

        protected override bool CanHandle(CommandContext activeAppInfo, string arg)
        {
            return activeAppInfo.SelectedFiles != null || activeAppInfo.WindowSwitcher != null;
        }

        protected override async Task ExecuteAsync(CommandContext activeAppInfo, string arg)
        {
            // 多选的时候直接拷贝多个文件的路径
            if (activeAppInfo.UsesSelectedFiles)
            {
                // Returning here keeps a multi-selection from also falling through to the
                // single-file branch below.
                await FileClipboardActions.CopySelectedPathsAsTextAsync(activeAppInfo.SelectedFiles, activeAppInfo.FileSelectionCallback);
                return;
            }

            var fileFullName = await activeAppInfo.WindowSwitcher();
            if (!string.IsNullOrEmpty(fileFullName))
            {
                // The single path goes through the same partitioning as a selection. If it comes
                // back invalid, the Invalid list is reported through the optional callback and
                // nothing is copied.
                var result = PathPartitioner.PartitionPaths(new[] {fileFullName}, null);
                if (result.Valid.Count == 0)
                {
                    activeAppInfo.FileSelectionCallback?.Invoke(result.Invalid);
                    return;
                }
                ClipboardHelper.SetText(result.Valid[0]);
            }
        }
    }
}
