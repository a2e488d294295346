/*
 * Shows a button with the Open icon. A click opens a folder-picker dialog owned by the containing
 * window and stores the chosen folder in FolderPath, which binds two-way by default and pushes
 * each change to its source at once.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Zenmevel.Views
{
    public class FolderPickerButton : PackIconButton
    {
        public static readonly DependencyProperty FolderPathProperty = DependencyProperty.Register(
            nameof(FolderPath), typeof(string), typeof(FolderPickerButton), new FrameworkPropertyMetadata
            {
                BindsTwoWayByDefault = true,
                DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

        public string FolderPath
        {
            get => (string) GetValue(FolderPathProperty);
            set => SetValue(FolderPathProperty, value);
        }

        public FolderPickerButton()
        {
            PackIcon = Icons.PackIconKind.Open;
        }

        protected override void OnClick()
        {
            base.OnClick();

            var owner = new WindowInteropHelper(Window.GetWindow(this)).Handle;
            using (var dialog = new CommonOpenFileDialog
            {
                IsFolderPicker = true
            })
            if (dialog.ShowDialog(owner) == CommonFileDialogResult.Ok)
            {
                var path = dialog.FileNames.FirstOrDefault();
                // Cancelling the dialog or getting an empty path leaves FolderPath unchanged, and
                // the using block disposes the dialog after it closes.
                if (!string.IsNullOrEmpty(path))
                {
                    FolderPath = path;
                }
            }
        }
    }
}
