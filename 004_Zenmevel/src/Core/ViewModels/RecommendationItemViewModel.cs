using Zenmevel.Core.History;
using Zenmevel.Core.Recommendations;
using Zenmevel.FileAppPlugin;

namespace Zenmevel.Core.ViewModels
{
    /// <summary>A recommended file or folder row; it opens like any other path row.</summary>
    public class RecommendationItemViewModel : PathSearchItemViewModel
    {
        internal RecommendationItemViewModel(RecommendationItem item, IOpenFolder openFolder, IOpenFile openFile,
            IDeadPathReporter deadPathReporter) : base(item, openFolder, openFile, deadPathReporter)
        {
        }
    }
}
