using System.Runtime.InteropServices;

namespace Zenmevel.Core.Hook
{
    /// <summary>The kind of window a hook host attaches to (high and low word of the state block).</summary>
    internal enum WND_MAINTYPE : uint
    {
        WND_NONE,
        WND_EXPLORER,
        WND_DESKTOP,
        WND_FD_COMMON,
        WND_FD_FOLDER
    }

    internal enum WND_SUBTYPE : uint
    {
        WNDST_NONE
    }

    /// <summary>
    /// The payload of the WM_COPYDATA (18001) a hook host sends for a character or a modified key
    /// pressed in a hooked list; the reply 1 swallows the key.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ListHookMessage
    {
        public long Hwnd;
        public uint Msg;
        public uint WParam;
        public uint LParam;
        public uint KeyboardModifiers;
    }
}
