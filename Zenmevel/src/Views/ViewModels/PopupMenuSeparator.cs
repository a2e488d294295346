/*
 * Adds no members; its type alone marks a separator entry.
 */
namespace Zenmevel.Views.ViewModels
{
    public class PopupMenuSeparator : PopupMenuItemViewModelBase
    {
    }
}
