/*
 * Puts file paths on the Windows clipboard, either as a file-drop list that Explorer can paste as
 * a copy or a cut, or as plain text with one path per line. Each public method follows the same
 * steps: reject an empty input, refuse or confirm a large selection, collect paths, and split them
 * with PathPartitioner into existing and missing ones. Missing paths go to the optional onInvalid
 * callback. If nothing valid remains, a message box is shown and the clipboard is left alone. All
 * methods show message boxes and touch the clipboard, so they need the UI thread.
 */
namespace Zenmevel.Core.Commands.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Zenmevel.Core.FileSearchWindow;
    using Zenmevel.Core.HookedWindows;
    using Zenmevel.Core.Utils;
    using Zenmevel.Localization;
    using NLog;

    internal class FileClipboardActions
    {
        private static readonly ILogger Logger = LogManager
            .GetCurrentClassLogger();

        /// <summary>
        /// Copies or cuts the single path returned by the provider; a null or empty result does
        /// nothing and shows no message.
        /// </summary>
        public static async Task CopyPathAsync(
            WindowTitleProvider selectionProvider,
            Action<IReadOnlyCollection<string>>? onInvalid,
            bool cut)
        {
            string selections = await selectionProvider();
            if (!string.IsNullOrEmpty(selections))
            {
                // Wrapping the one string in an array means the partition holds at most one path,
                // either valid or missing.
                var result = PathPartitioner.PartitionPaths(new[] { selections });
                if (result.Valid.Count == 0)
                {
                    // Unlike the selection methods, onInvalid is called here only when no valid
                    // path is left, just before the message box.
                    onInvalid?.Invoke(result.Invalid);
                    MessageBox.Show(
                        Loc.Get(
                            cut
                                ? LocKey.nExplorerCutEmpty
                                : LocKey.nExplorerCopyEmpty),
                        StringResources.GetString(65504),
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                    return;
                }

                // Clipboard errors are logged at Info level and swallowed, so the caller's task
                // completes normally even when nothing was copied.
                try
                {
                    SetFileDropClipboard(result.Valid, cut);
                }
                catch (Exception e)
                {
                    Logger.Info(e);
                }
            }
        }

        /// <summary>
        /// Copies or cuts the paths of a file selection as a file-drop list, after the size check
        /// and a check that the selected files still resolve to entries.
        /// </summary>
        public static async Task CopySelectedFilesAsync(
            ISelectedFileSet selection,
            Action<IReadOnlyCollection<string>>? onInvalid,
            bool cut)
        {
            // A null or empty selection returns quietly, with no message box.
            if (selection == null || selection.Count == 0)
            {
                return;
            }

            // The same limit of 10000 is passed as both thresholds to the size check, with the
            // operation text chosen by the cut flag.
            if (!ConfirmSelectionSize(
                selection.Count,
                10000,
                10000,
                Loc.Get(
                    cut
                        ? LocKey.nFileSelectionLargeCut
                        : LocKey.nFileSelectionLargeCopy)))
            {
                return;
            }

            // ConfigureAwait(true) resumes on the captured context, which the message boxes and
            // clipboard calls that follow depend on.
            var materialized = await selection
                .MaterializeAsync(10000, CancellationToken.None)
                .ConfigureAwait(true);
            if (materialized.Count == 0)
            {
                MessageBox.Show(
                    Loc.Get(
                        cut
                            ? LocKey.nSelectionFileMissingCut
                            : LocKey.nSelectionFileMissingCopy),
                    StringResources.GetString(84260),
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                return;
            }

            var paths = new List<string>(materialized.Count);
            foreach (var entry in materialized)
            {
                paths.Add(entry.Path);
            }

            // Missing paths are reported even when some valid ones remain; the clipboard then
            // receives only the valid paths.
            var result = PathPartitioner.PartitionPaths(paths);
            if (result.Invalid.Count > 0)
            {
                onInvalid?.Invoke(result.Invalid);
            }

            if (result.Valid.Count == 0)
            {
                MessageBox.Show(
                    Loc.Get(
                        cut
                            ? LocKey.nSelectionFileMissingCut
                            : LocKey.nSelectionFileMissingCopy),
                    StringResources.GetString(84260),
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                return;
            }

            try
            {
                SetFileDropClipboard(result.Valid, cut);
            }
            catch (Exception e)
            {
                Logger.Info(e);
            }
        }

        /// <summary>
        /// Copies the selection's paths as newline-separated text instead of a file-drop list; it
        /// runs the same size check but has no cut mode.
        /// </summary>
        public static async Task CopySelectedPathsAsTextAsync(
            ISelectedFileSet selection,
            Action<IReadOnlyCollection<string>>? onInvalid)
        {
            if (selection == null || selection.Count == 0)
            {
                return;
            }

            if (!ConfirmSelectionSize(
                selection.Count,
                10000,
                10000,
                Loc.Get(LocKey.nExplorerOpenLarge)))
            {
                return;
            }

            var files = new List<string>();
            // Every entry is read from the async stream, with no count limit passed, unlike
            // MaterializeAsync in the file-drop method.
            await foreach (var entry in selection
                .EnumerateAsync(CancellationToken.None)
                .ConfigureAwait(true))
            {
                files.Add(entry.Path);
            }

            if (files.Count == 0)
            {
                MessageBox.Show(
                    Loc.Get(LocKey.nSelectionFileMissing),
                    StringResources.GetString(63719),
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                return;
            }

            var result = PathPartitioner.PartitionPaths(files);
            if (result.Invalid.Count > 0)
            {
                onInvalid?.Invoke(result.Invalid);
            }

            if (result.Valid.Count == 0)
            {
                MessageBox.Show(
                    Loc.Get(LocKey.nSelectionFileMissing),
                    StringResources.GetString(63719),
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                return;
            }

            // Paths are joined with a single "\n", so for valid paths a and b the text is "a\nb"
            // with no trailing newline.
            ClipboardHelper.SetText(string.Join("\n", result.Valid));
        }

        /// <summary>
        /// Returns whether the operation may go on, based only on the Kind that PlacementCalculator
        /// returns for the count and the two thresholds.
        /// </summary>
        private static bool ConfirmSelectionSize(
            int selectedCount,
            int startup,
            int exit,
            string operation)
        {
            var decision = PlacementCalculator.Place(selectedCount, startup, exit);
            // Extended blocks the operation: a warning names the operation, the count and the exit
            // limit, and the user gets no choice.
            if (decision.Kind ==
                SearchDisplayMode.Extended)
            {
                MessageBox.Show(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Loc.Get(LocKey.nFileSelectionBlocked),
                        operation,
                        selectedCount,
                        exit),
                    StringResources.GetString(65249),
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return false;
            }

            // Compact asks a Yes/No question, and any answer other than Yes cancels; the
            // MessageBox call runs only when the kind is Compact.
            if (decision.Kind ==
                    SearchDisplayMode.Compact &&
                MessageBox.Show(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            Loc.Get(LocKey.nFileSelectionLarge),
                            operation,
                            selectedCount),
                        StringResources.GetString(65249),
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question) !=
                    MessageBoxResult.Yes)
            {
                return false;
            }

            // Any other kind proceeds without a prompt.
            return true;
        }

        private static void SetFileDropClipboard(
            IReadOnlyList<string> paths,
            bool cut)
        {
            // The stream holds the 4-byte integer for the Windows "Preferred DropEffect" format: 2
            // (move) when cut, 1 (copy) otherwise, so a paste in Explorer moves or copies the
            // files.
            using (var stream = new MemoryStream(
                BitConverter.GetBytes(cut ? 2 : 1)))
            {
                var fileList = new StringCollection();
                foreach (var path in paths)
                {
                    fileList.Add(path);
                }

                var dataObject = new DataObject();
                dataObject.SetFileDropList(fileList);
                dataObject.SetData("Preferred DropEffect", stream);
                // Clearing first drops any earlier clipboard contents; passing true to
                // SetDataObject keeps the data on the clipboard after the application exits.
                Clipboard.Clear();
                Clipboard.SetDataObject(dataObject, true);
            }
        }
    }
}
