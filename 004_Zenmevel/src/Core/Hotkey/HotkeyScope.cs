namespace Zenmevel.Core.Hotkey
{
    /// <summary>
    /// Where a command's hotkey works: everywhere (registered with the system), in a hooked file
    /// manager window, or in one search box.
    /// </summary>
    public enum HotkeyScope
    {
        Global,
        FileManager,
        Local
    }
}
