// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog (the package is not served):
// the folder picker, handed on to WinForms' FolderBrowserDialog.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog : IDisposable
    {
        private readonly List<string> _fileNames = new();

        public bool IsFolderPicker { get; set; }

        public IEnumerable<string> FileNames => _fileNames;

        public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle)
        {
            if (!IsFolderPicker)
            {
                throw new NotSupportedException("Only the folder picker is available.");
            }

            _fileNames.Clear();
            using var dialog = new FolderBrowserDialog { ShowNewFolderButton = true };
            DialogResult result = dialog.ShowDialog(new OwnerWindow(ownerWindowHandle));
            if (result != DialogResult.OK)
            {
                return CommonFileDialogResult.Cancel;
            }

            _fileNames.Add(dialog.SelectedPath);
            return CommonFileDialogResult.Ok;
        }

        public void Dispose()
        {
        }

        private sealed class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle) => Handle = handle;

            public IntPtr Handle { get; }
        }
    }
}
