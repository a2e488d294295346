/*
 * Holds a single static on/off flag, true until set otherwise.
 */
namespace Zenmevel.Core.History;

internal static class HistoryToggle
{
    private static bool enabled = true;
    
    public static bool Enabled {
        get => enabled;
        set => enabled = value;
    }
}
