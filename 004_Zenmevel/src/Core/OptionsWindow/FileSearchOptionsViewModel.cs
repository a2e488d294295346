using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Zenmevel.Core.FileSearch;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>
    /// The "FileSearch" section (<see cref="FileSearchSettings"/>): the search filters, edited as
    /// copies (added and removed filters are staged until Apply), and the low priority of system
    /// and hidden files.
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
        }

        public ObservableCollection<SearchFilter> Filters { get; }

        public SearchFilter SelectedFilter { get; set; }

        public bool LowPriorityForSystemAndHiddenFiles { get; set; }

        public ICommand AddFilterCommand { get; }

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
        }
    }
}
