/*
 * Integer limits for multi-selection actions; the clipboard confirm threshold and the clipboard
 * hard cap are both 10,000.
 */
namespace Zenmevel.Core.FileSearchWindow
{
    public static class MultiSelectionLimits
    {
        public const int ClipboardConfirmThreshold = 10_000;
        public const int DeleteConfirmThreshold = 100;

        public const int HardCap = 100_000;

        public const int ClipboardHardCap = 10_000;
    }
}
