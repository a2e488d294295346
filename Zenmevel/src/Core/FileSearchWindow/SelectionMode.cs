/*
 * Two enums: how a selection set is held, and what kind of change occurred.
 */
namespace Zenmevel.Core.FileSearchWindow
{
    public enum SelectionMode
    {
        ExplicitSet,

        InvertedSet
    }

    public enum SelectionChangeKind
    {
        Delta,

        Bulk,
    }
}
