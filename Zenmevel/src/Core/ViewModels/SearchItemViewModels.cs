/*
 * Search item view-model types. They are an inline action with a tooltip, an icon, a uint hotkey
 * and an async execute whose result can ask for the item's removal, the search modes, and the
 * three states of a shell preview.
 */
using System.Threading.Tasks;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.ViewModels
{
    public interface ISearchItemInlineAction
    {
        string Tooltip { get; }
        IIcon Icon { get; }
        uint Hotkey { get; }
        Task<SearchItemInlineActionResult> Execute();
    }

    public enum SearchModeKind
    {
        /// <summary>
        /// Explicit values keep each mode's number fixed even if members are reordered.
        /// </summary>
        Default = 0,
        Launcher = 1,
        RecentFiles = 2,
        WebSearch = 3,
        Action = 4,
        Gety = 5,
    }

    public enum SearchItemInlineActionResult
    {
        None,
        RemoveSearchItem
    }

    public enum ShellPreviewState
    {
        Pending,
        Loaded,
        Failed
    }
}
