using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Zenmevel.Common.FolderIndex;
using Zenmevel.Core.FileSearch;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>
    /// The "FileSearch" section (<see cref="FileSearchSettings"/>): the search filters, edited as
    /// copies (added and removed filters are staged until Apply), the low priority of system
    /// and hidden files, the custom folder indexes, the drives left out of the index, and the
    /// folder and file-name priorities.
    /// </summary>
    public class FileSearchOptionsViewModel : TopLevelOptionsPageViewModel, IStagedOptionsItemRemover
    {
        private readonly FileSearchSettings _settings;

        internal FileSearchOptionsViewModel(FileSearchSettings settings)
            : base(Loc.Get(LocKey.OptionsFileSearch), new PackIcon(PackIconKind.SearchFolder))
        {
            _settings = settings;
            Filters = new ObservableCollection<SearchFilter>(settings.AllSearchFilters.Where(f => f != null).Select(f => f.Copy()));
            LowPriorityForSystemAndHiddenFiles = settings.LowPriorityForSystemAndHiddenFiles;
            AddFilterCommand = new RelayCommand(AddFilter);
            CustomFolderIndexes = new ObservableCollection<CustomFolderIndex>(settings.CustomFolderIndexes.Select(f => f.Copy()));
            ExcludedDrives = string.Join(";", settings.DisabledNtfsVolumes);
            FolderPriorities = new ObservableCollection<FolderPriority>(settings.FolderPriorities.Select(Copy));
            FileNamePriorities = new ObservableCollection<FileNamePriority>(settings.FileNamePriorities.Select(Copy));
            AddFolderIndexCommand = new RelayCommand(() => CustomFolderIndexes.Add(new CustomFolderIndex()));
            AddFolderPriorityCommand = new RelayCommand(() => FolderPriorities.Add(new FolderPriority()));
            AddFileNamePriorityCommand = new RelayCommand(() => FileNamePriorities.Add(new FileNamePriority()));
            RemoveItemCommand = new RelayCommand(RemoveItem);
        }

        public ObservableCollection<SearchFilter> Filters { get; }

        public SearchFilter SelectedFilter { get; set; }

        public bool LowPriorityForSystemAndHiddenFiles { get; set; }

        public ICommand AddFilterCommand { get; }

        public ObservableCollection<CustomFolderIndex> CustomFolderIndexes { get; }

        /// <summary>The NTFS volumes left out of the index, separated by ';'.</summary>
        public string ExcludedDrives { get; set; }

        public ObservableCollection<FolderPriority> FolderPriorities { get; }

        public ObservableCollection<FileNamePriority> FileNamePriorities { get; }

        public ICommand AddFolderIndexCommand { get; }

        public ICommand AddFolderPriorityCommand { get; }

        public ICommand AddFileNamePriorityCommand { get; }

        /// <summary>Removes its parameter (a folder index or a priority) from the staged lists.</summary>
        public ICommand RemoveItemCommand { get; }

        private void RemoveItem(object item)
        {
            switch (item)
            {
                case CustomFolderIndex index: CustomFolderIndexes.Remove(index); break;
                case FolderPriority folder: FolderPriorities.Remove(folder); break;
                case FileNamePriority fileName: FileNamePriorities.Remove(fileName); break;
            }
        }

        private void AddFilter()
        {
            var filter = new SearchFilter();
            Filters.Add(filter);
            SelectedFilter = filter;
        }

        /// <summary>Removes the selected filter from the staged list; built-in filters stay.</summary>
        public void RemoveSelectedItem()
        {
            if (SelectedFilter == null || SelectedFilter.IsBuiltIn) return;
            Filters.Remove(SelectedFilter);
            SelectedFilter = null;
        }

        public override void Apply(bool closeOptionsWindow)
        {
            _settings.AllSearchFilters = Filters.Select(f => f.Copy()).ToList();
            _settings.LowPriorityForSystemAndHiddenFiles = LowPriorityForSystemAndHiddenFiles;
            _settings.CustomFolderIndexes = CustomFolderIndexes.Where(f => !string.IsNullOrWhiteSpace(f.Path)).Select(f => f.Copy()).ToList();
            _settings.DisabledNtfsVolumes = (ExcludedDrives ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(d => d.Trim()).Where(d => d.Length > 0).ToList();
            _settings.FolderPriorities = FolderPriorities.Where(f => !string.IsNullOrWhiteSpace(f.Folder)).Select(Copy).ToList();
            _settings.FileNamePriorities = FileNamePriorities.Where(f => !string.IsNullOrWhiteSpace(f.Regex)).Select(Copy).ToList();
        }

        private static FolderPriority Copy(FolderPriority p) => new FolderPriority { Folder = p.Folder, Priority = p.Priority };

        private static FileNamePriority Copy(FileNamePriority p) => new FileNamePriority
        {
            Regex = p.Regex, Priority = p.Priority, ApplyToFolders = p.ApplyToFolders, ApplyToFiles = p.ApplyToFiles,
        };
    }
}
