/*
 * Builds the view model for one file-system search result, then gives it the selection state.
 * Recommendation items get their own view model; other results get the normal open actions, unless
 * their indexer type is pro-only and the badge view model reports a non-pro user.
 */
namespace Zenmevel.Core.ViewModels;

using System.Windows.Threading;
using Zenmevel.Common;
using Zenmevel.Core.FileSearchWindow;
using Zenmevel.Core.History;
using Zenmevel.Core.Recommendations;
using Zenmevel.Core.Search;
using Zenmevel.FileAppPlugin;
using Zenmevel.Views.ViewModels;

internal class PathSearchItemFactory(IProBadgeViewModel proBadgeViewModel)
{
    public PathSearchItemViewModel Create(
        FileSystemSearchItem   result,
        IOpenFolder       openFolder,
        IOpenFile         openFile,
        IDeadPathReporter deadPathReporter,
        SelectionModel?   selectionModel        = null,
        int               selectionIndexInLayer = -1
    )
    {
        PathSearchItemViewModel viewModel;
        switch (result)
        {
            case RecommendationItem recommendation:
                viewModel = new RecommendationItemViewModel(recommendation, openFolder, openFile, deadPathReporter);
                break;
            default:
                // Results keep their open actions when no badge view model was given, the user is
                // pro, or the indexer type is not pro-only.
                if (proBadgeViewModel is null || proBadgeViewModel.IsPro || !IndexerTypeExtensions.IsPro(result.IndexerType))
                {
                    viewModel = new PathSearchItemViewModel(result, openFolder, openFile, deadPathReporter);
                }
                else
                {
                    // One instance serves as both folder and file opener, so either open action
                    // goes through it.
                    var restrictedAction = new ProUpgradeOpener(proBadgeViewModel);
                    viewModel = new PathSearchItemViewModel(result, restrictedAction, restrictedAction, deadPathReporter)
                    {
                        IsProResult = true
                    };
                }
                break;
        }
        viewModel.PropertyUpdate(selectionModel, selectionIndexInLayer);
        return viewModel;
    }
}
