/*
 * The six ways a selection can move through a result list.
 */
namespace Zenmevel.Core.FileSearchWindow
{
    public enum FileSearchWindowSelectionNavigation
    {
        Previous,
        Next,
        PageUp,
        PageDown,
        First,
        Last
    }
}
