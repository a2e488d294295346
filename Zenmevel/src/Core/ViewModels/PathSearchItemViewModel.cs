using System.IO;
using System.Threading.Tasks;
using Zenmevel.Core.FileSearchWindow;
using Zenmevel.Core.History;
using Zenmevel.Core.Search;
using Zenmevel.FileAppPlugin;
using Zenmevel.Localization;

namespace Zenmevel.Core.ViewModels
{
    /// <summary>A file or folder row: opens it through the window's openers and reports a path that is gone.</summary>
    public class PathSearchItemViewModel : DynamicIconSizeSearchItemViewModelBase
    {
        private readonly IOpenFolder openFolder;
        private readonly IOpenFile openFile;
        private readonly IDeadPathReporter deadPathReporter;

        internal PathSearchItemViewModel(FileSystemSearchItem item, IOpenFolder openFolder, IOpenFile openFile,
            IDeadPathReporter deadPathReporter) : base(item)
        {
            this.openFolder = openFolder;
            this.openFile = openFile;
            this.deadPathReporter = deadPathReporter;
        }

        internal new FileSystemSearchItem SearchItem => (FileSystemSearchItem)base.SearchItem;

        public string Path => SearchItem.Path;

        /// <summary>A hit of a Pro-only indexer shown to a user without Pro; opening it offers the upgrade.</summary>
        public bool IsProResult { get; set; }

        public bool IsDeleted => SearchItem.IsDeleted;

        /// <summary>The hit's size in bytes and date of change, as the engine returned them.</summary>
        public ulong? Size => SearchItem.Size;

        public System.DateTime DateModified => SearchItem.DateModified;

        /// <summary>Whether the row is selected in the file search window's selection.</summary>
        public bool IsSelected { get; private set; }

        public override string Title => SearchItem.DisplayName;

        public override string Subtitle => SearchItem.SecondaryText ?? System.IO.Path.GetDirectoryName(Path);

        public override string PrimaryVerb => ResolvePrimaryVerb(LocKey.SearchResultsButton_Open);

        public override bool CanExecute() => !IsDeleted;

        public override async Task Execute()
        {
            var path = Path;
            _ = SearchItem.IsFolder
                ? openFolder != null && await openFolder.OpenFolder(path)
                : openFile != null && await openFile.OpenFile(path);
            if (!(SearchItem.IsFolder ? Directory.Exists(path) : File.Exists(path)))
                deadPathReporter?.ReportDeadPath(path);
        }

        public override object GetPreviewViewModel()
        {
            return SearchItem.IsFolder ? null : new FilePreviewViewModel(Path, false);
        }

        internal void PropertyUpdate(SelectionModel selectionModel, int selectionIndex)
        {
            IsSelected = selectionModel != null && selectionIndex >= 0 && selectionModel.IsSelected(selectionIndex);
        }

        /// <summary>The same row for a path that no longer exists.</summary>
        internal PathSearchItemViewModel CloneAsDeleted()
        {
            return new PathSearchItemViewModel(SearchItem.CloneAsDeleted(), openFolder, openFile, deadPathReporter)
            {
                IsProResult = IsProResult
            };
        }
    }
}
