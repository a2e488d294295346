/*
 * Source name strings for search origins. FileDialogPrefix ends with a colon so that text can
 * follow it, and UnknownId is -1.
 */
namespace Zenmevel.Core.Search
{
    internal static class SearchSourceNames
    {
        public const string Launcher = "launcher";
        public const string FileSearchWindowSource = "fsw";
        public const string HookedSource = "hooked";
        public const string FileDialogPrefix = "file_dialog:";
        public const int UnknownId = -1;
    }
}
