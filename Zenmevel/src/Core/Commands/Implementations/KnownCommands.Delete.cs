/*
 * Implements the delete command. It takes paths either from a selected-file set or from the single
 * path the window switcher returns, and splits them into existing and missing paths. It then asks
 * for confirmation and sends the existing ones to the recycle bin. The paths that should leave the
 * caller's list are reported through FileSelectionCallback. A static flag shared by all instances
 * lets only one delete run at a time; it is set on entry and cleared in the finally block or by
 * ResetDeleteGuard.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Zenmevel.Core.FileSearchWindow;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;
using Microsoft.VisualBasic.FileIO;
using NLog;
using Path = System.IO.Path;

namespace Zenmevel.Core.Commands.Implementations {
    internal class DeleteActionCommand : ClipboardCommandBase {
        private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Reentrancy guard shared by every instance: 0 means idle and 1 means a delete is running.
        /// It is changed only through Interlocked.Exchange, so two concurrent calls cannot both
        /// read 0.
        /// </summary>
        private static int s_deleteOperationInProgress = 0;
        /// <summary>
        /// Upper bound on the selection size. Larger selections are refused with a warning before
        /// any entries are loaded, and the same number caps MaterializeAsync.
        /// </summary>
        private const int MaxSelectedFiles = 100000;

        public DeleteActionCommand()
            : base(
                BuiltinCommandType.DeleteAction,
                Loc.Get(LocKey.ContextMenu_Delete),
                PackIconKind.Delete) {}

        protected override bool SupportsMultipleItems => true;

        protected override bool CanHandle(CommandContext commandArgs, string argString) {
            // Accepts either input source, but GetSelectedFilesAsync chooses between them from
            // UsesSelectedFiles, not from which of these is non-null.
            return commandArgs.SelectedFiles != null || commandArgs.WindowSwitcher != null;
        }

        [SuppressMessage("ReSharper", "AsyncVoidLambda", Justification = "Used as event handler.")]
        protected override async Task ExecuteAsync(CommandContext commandArgs, string argString) {
            // Exchange writes 1 and returns the old value, so a nonzero result means another
            // delete holds the guard. Returning here, outside the try, leaves that holder's flag
            // untouched.
            if (Interlocked.Exchange(ref s_deleteOperationInProgress, 1) != 0) {
                s_logger.Debug(StringResources.GetString(37934));
                return;
            }

            try {
                s_logger.Debug(
                    string.Format(StringResources.GetString(37962), commandArgs.SelectedFiles?.Count ?? 0) +
                    string.Format(StringResources.GetString(38301), commandArgs.WindowSwitcher != null));

                // ConfigureAwait(true) resumes on the captured context, so the message boxes and
                // callbacks below run there. A null result means the user was already told why
                // nothing happens, or that no path was chosen.
                List<string> selectedFiles = await GetSelectedFilesAsync(commandArgs).ConfigureAwait(true);
                if (selectedFiles == null || selectedFiles.Count == 0) {
                    s_logger.Debug(StringResources.GetString(40215));
                    return;
                }

                // CanDeletePath is passed as the test that sorts the paths into Valid and Invalid.
                var pathClassification = PathPartitioner.PartitionPaths(selectedFiles, CanDeletePath);
                s_logger.Debug(
                    string.Format(StringResources.GetString(40453), selectedFiles.Count) +
                    string.Format(StringResources.GetString(85868), pathClassification.Valid.Count, pathClassification.Invalid.Count));

                // With nothing left to delete, any missing paths are still handed to the callback
                // so the caller can drop them, and the user is told they are gone; no confirmation
                // is asked.
                if (pathClassification.Valid.Count == 0) {
                    if (pathClassification.Invalid.Count > 0) {
                        s_logger.Debug(StringResources.GetString(84145));
                        commandArgs.FileSelectionCallback?.Invoke(pathClassification.Invalid);
                        ShowMessageBox(
                            GetMissingFilesMessage(pathClassification.Invalid.Count),
                            StringResources.GetString(84206),
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                    }

                    return;
                }

                // The confirmation counts both groups. For example, 3 existing and 1 missing paths
                // give the plural "will be deleted" text with 3, followed by the single "no longer
                // exists" text.
                MessageBoxResult msgBoxResult = ShowMessageBox(
                    GetDeleteConfirmationMessage(pathClassification.Valid.Count, pathClassification.Invalid.Count),
                    StringResources.GetString(84206),
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);
                s_logger.Debug(string.Format(StringResources.GetString(84198), msgBoxResult));

                // Anything but Yes returns before any callback, so the missing paths also stay in
                // the caller's list.
                if (msgBoxResult != MessageBoxResult.Yes) {
                    s_logger.Debug(StringResources.GetString(93132));
                    return;
                }

                if (TryDeletePaths(pathClassification.Valid)) {
                    s_logger.Debug(string.Format(StringResources.GetString(96635), pathClassification.Valid.Count));
                    if (pathClassification.Invalid.Count == 0) {
                        commandArgs.FileSelectionCallback?.Invoke(pathClassification.Valid);
                    } else {
                        // Missing paths come first, then the deleted ones; the capacity is exact,
                        // so the list never has to grow.
                        var filesToRemoveFromList = new List<string>(
                            pathClassification.Invalid.Count + pathClassification.Valid.Count);

                        filesToRemoveFromList.AddRange(pathClassification.Invalid);
                        filesToRemoveFromList.AddRange(pathClassification.Valid);

                        commandArgs.FileSelectionCallback?.Invoke(filesToRemoveFromList);
                    }
                } else {
                    // The default TryDeletePaths stops at the first failing path, so earlier paths
                    // may already be gone, and each valid path is checked again. With valid paths
                    // A, B and C where C fails, A and B no longer exist and join the missing paths
                    // in the callback, while C stays listed.
                    var filesToRemoveFromList = new List<string>(pathClassification.Invalid);
                    foreach (string validPath in pathClassification.Valid) {
                        if (!CanDeletePath(validPath)) {
                            filesToRemoveFromList.Add(validPath);
                        }
                    }

                    if (filesToRemoveFromList.Count > 0) {
                        s_logger.Debug(StringResources.GetString(96576));
                        commandArgs.FileSelectionCallback?.Invoke(filesToRemoveFromList);
                    }
                }
            } catch (Exception ex) {
                // Failures are logged and not rethrown. The finally block releases the guard on
                // every exit path, including the early returns above.
                s_logger.Info(ex, StringResources.GetString(97020));
            } finally {
                s_logger.Debug(StringResources.GetString(66186));
                Interlocked.Exchange(ref s_deleteOperationInProgress, 0);
            }
        }

        /// <summary>
        /// Returns paths from the selected-file set when UsesSelectedFiles is set, otherwise the
        /// one path the WindowSwitcher delegate yields. Null tells the caller to stop.
        /// </summary>
        private async Task<List<string>> GetSelectedFilesAsync(CommandContext commandArgs) {
            if (commandArgs.UsesSelectedFiles) {
                ISelectedFileSet selectedFiles = commandArgs.SelectedFiles;
                // Checked before materializing, so an oversized set is refused without loading
                // entries. For example, 100001 selected files give a warning naming both 100001
                // and the 100000 limit.
                if (selectedFiles.Count > MaxSelectedFiles) {
                    s_logger.Debug(string.Format(StringResources.GetString(72153), selectedFiles.Count));
                    ShowMessageBox(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            Loc.Get(LocKey.KnownCommand_DeleteAction_TooManyFilesSelected),
                            Loc.Get(LocKey.ContextMenu_Delete),
                            selectedFiles.Count,
                            MaxSelectedFiles),
                        StringResources.GetString(75584),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return null;
                }

                IReadOnlyList<SelectedFileEntry> entries = await selectedFiles
                    .MaterializeAsync(MaxSelectedFiles, CancellationToken.None)
                    .ConfigureAwait(true);

                // An empty result after materializing gets its own information box; the caller's
                // own empty check stays silent.
                if (entries.Count == 0) {
                    s_logger.Debug(StringResources.GetString(122856));
                    ShowMessageBox(
                        Loc.Get(LocKey.KnownCommand_DeleteAction_NoFilesSelected),
                        StringResources.GetString(75584),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    return null;
                }

                var paths = new List<string>(entries.Count);
                foreach (SelectedFileEntry entry in entries) {
                    paths.Add(entry.Path);
                }

                s_logger.Debug(string.Format(StringResources.GetString(122683), paths.Count));
                return paths;
            }

            // The delegate is awaited for a single path. A null or empty result returns null
            // without any dialog.
            string selectedFile = await commandArgs.WindowSwitcher().ConfigureAwait(true);
            if (string.IsNullOrEmpty(selectedFile)) {
                s_logger.Debug(StringResources.GetString(122697));
                return null;
            }

            s_logger.Debug(StringResources.GetString(120982) + selectedFile + StringResources.GetString(126600));
            return new List<string> { selectedFile };
        }

        /// <summary>
        /// Picks singular or plural resources. The missing-files part is appended after a separator
        /// resource only when missingFilesCount is positive, so a count of 0 or below yields only
        /// the delete sentence.
        /// </summary>
        private static string GetDeleteConfirmationMessage(int existingFilesCount, int missingFilesCount) {
            string deleteDescription = existingFilesCount == 1
                ? Loc.Get(LocKey.KnownCommand_DeleteAction_OneFileWillBeDeleted)
                : string.Format(CultureInfo.CurrentCulture, Loc.Get(LocKey.KnownCommand_DeleteAction_FilesWillBeDeleted), existingFilesCount);

            if (missingFilesCount <= 0)
                return deleteDescription;

            string missingDescription = missingFilesCount == 1
                ? Loc.Get(LocKey.KnownCommand_DeleteAction_OneFileNoLongerExists)
                : string.Format(CultureInfo.CurrentCulture, Loc.Get(LocKey.KnownCommand_DeleteAction_FilesNoLongerExist), missingFilesCount);

            return deleteDescription + StringResources.GetString(63534) + missingDescription;
        }

        /// <summary>
        /// Only the wording switches between one and many; the count itself is not inserted into
        /// the text.
        /// </summary>
        private static string GetMissingFilesMessage(int missingFilesCount) {
            return missingFilesCount == 1
                ? Loc.Get(LocKey.KnownCommand_DeleteAction_OneMissingFile)
                : Loc.Get(LocKey.KnownCommand_DeleteAction_MissingFiles);
        }

        /// <summary>
        /// Every dialog of this command goes through this virtual method, so a subclass can replace
        /// the dialogs and decide the returned result.
        /// </summary>
        protected virtual MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton buttons, MessageBoxImage icon) {
            s_logger.Debug(string.Format(StringResources.GetString(63488), caption, buttons, icon, message));
            return MessageBox.Show(message, caption, buttons, icon);
        }

        /// <summary>
        /// Existence is the only test. It is used both to split the selection and to recheck paths
        /// after a failed delete.
        /// </summary>
        protected virtual bool CanDeletePath(string filePath) {
            bool exists = PathPartitioner.PathExists(filePath);
            s_logger.Debug(string.Format(StringResources.GetString(63929), filePath, exists));
            return exists;
        }

        /// <summary>
        /// Virtual hook around the recycle-bin deletion. The caller treats false as a failed or
        /// partial delete and rechecks the paths.
        /// </summary>
        protected virtual bool TryDeletePaths(IReadOnlyList<string> filesToDeletePaths) {
            return TryDeleteFilesToRecycleBinStatic(filesToDeletePaths);
        }

        /// <summary>
        /// Clears the guard unconditionally, whether or not a delete is running, so the next
        /// ExecuteAsync can proceed.
        /// </summary>
        internal static void ResetDeleteGuard() {
            Interlocked.Exchange(ref s_deleteOperationInProgress, 0);
        }

        private static bool TryDeleteFilesToRecycleBinStatic(IReadOnlyList<string> filesToDeletePaths) {
            // A null or empty list counts as failure, which the caller handles like a failed
            // delete.
            if (filesToDeletePaths == null || filesToDeletePaths.Count == 0) {
                s_logger.Debug(StringResources.GetString(63992));
                return false;
            }

            foreach (string fileToDeletePath in filesToDeletePaths) {
                // Each path has its own try, but both catches return false at once. The paths
                // after a failing one are not attempted, and earlier ones stay in the recycle bin.
                try {
                    s_logger.Debug(StringResources.GetString(35709) + fileToDeletePath + StringResources.GetString(38069));
                    // Directories are tested before files. A path that is neither is skipped and
                    // does not make the result false. Only error dialogs are shown, and items go
                    // to the recycle bin.
                    if (System.IO.Directory.Exists(fileToDeletePath)) {
                        // delete folder
                        FileSystem.DeleteDirectory(
                            fileToDeletePath,
                            UIOption.OnlyErrorDialogs,
                            RecycleOption.SendToRecycleBin,
                            UICancelOption.DoNothing);
                    } else if (System.IO.File.Exists(fileToDeletePath)) {
                        // delete file
                        FileSystem.DeleteFile(
                            fileToDeletePath,
                            UIOption.OnlyErrorDialogs,
                            RecycleOption.SendToRecycleBin,
                            UICancelOption.DoNothing);
                    }
                } catch (OperationCanceledException) {
                    s_logger.Info(StringResources.GetString(38059) + fileToDeletePath + StringResources.GetString(38143));
                    return false;
                } catch (Exception ex) {
                    s_logger.Info(ex, StringResources.GetString(38140) + fileToDeletePath + StringResources.GetString(38143));
                    return false;
                }
            }

            // Reached only when no path threw.
            return true;
        }
    }
}
