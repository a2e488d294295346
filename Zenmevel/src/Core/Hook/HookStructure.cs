/*
 * Native layouts for a rectangle and an input event. The event carries a 65,536-byte inline fixed
 * buffer, so every by-value copy moves more than 64 KB, and the struct must be declared unsafe.
 */
namespace Zenmevel.Core.Hook
{
    internal struct NativeRect
    {
        public uint Left;
        public uint Top;
        public int Right;
        public int Bottom;
    }

    internal unsafe struct NativeInputEvent
    {
        public uint EventType;
        public uint EventCode;
        public uint EventFlags;
        public int Timeout;
        public NativeRect Bounds;
        public uint ExtraInfo;
        public fixed byte Buffer[65536];
    }
}
