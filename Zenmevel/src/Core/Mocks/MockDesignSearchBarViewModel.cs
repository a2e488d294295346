using System.IO;
using Zenmevel.Core.Search;
using Zenmevel.Core.ViewModels;

namespace Zenmevel.Core.Mocks
{
    /// <summary>Design-time data of a search bar: a bar whose mode shows the sample rows the designer adds.</summary>
    public class MockDesignSearchBarViewModel : SearchBarViewModel
    {
        public MockDesignSearchBarViewModel()
            : base(new SearchBarViewModelSettings(), () => new SearchMode(new PassThroughFilter(), null), null, null)
        {
        }

        protected void AddPathResult(string path)
        {
            var item = new FileSystemSearchItem(path, false, Path.GetFileName(path), null);
            ActiveMode.Results.Add(new PathSearchItemViewModel(item, null, null, null));
        }
    }
}
