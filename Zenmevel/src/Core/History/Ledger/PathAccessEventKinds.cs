/*
 * Groups lowercase string constants for a ledger into three sets: four operation names, two states
 * and two entry kinds. Changing one value changes the text that every user of that constant reads
 * or writes.
 */
namespace Zenmevel.Core.History.Ledger
{
    internal static class LedgerOperations
    {
        public const string Select = "select";
        public const string PathAccess = "path_access";
        public const string DeadMark = "dead_mark";
        public const string DeadClear = "dead_clear";
    }

    internal static class LedgerStates
    {
        public const string Live = "live";
        public const string Migrated = "migrated";
    }

    internal static class LedgerEntryKinds
    {
        public const string File = "file";
        public const string Folder = "folder";
    }
}
