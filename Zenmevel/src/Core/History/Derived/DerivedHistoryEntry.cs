/*
 * A mutable pair of a path and its last access time, stored as a long tick count.
 */
namespace Zenmevel.Core.History.Derived
{
    internal struct DerivedHistoryEntry
    {
        public string Path;
        public long LastAccessTicks;
    }
}
