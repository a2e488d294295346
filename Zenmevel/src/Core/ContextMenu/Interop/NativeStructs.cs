/*
 * Declares enums for the context-menu interop layer. The flag values are single bits meant to be
 * combined with bitwise OR, while the action values are plain sequential codes stored as unsigned
 * 32-bit integers.
 */
using System;

namespace Zenmevel.Core.ContextMenu.Interop
{
    [Flags]
    internal enum ContextMenuFlags : int
    {
        /// <summary>
        /// Normal is zero, so it sets no bit, and HasFlag(Normal) is true for any value.
        /// </summary>
        Normal = 0x00000000,
        DefaultOnly = 0x00000001,
        VerbsOnly = 0x00000002,
        Explore = 0x00000004,
        NoVerbs = 0x00000008,
        CanRename = 0x00000010,
        NoDefault = 0x00000020,
        IncludeStatic = 0x00000040,
        ItemMenu = 0x00000080,
        ExtendedVerbs = 0x00000100,
        DisabledVerbs = 0x00000200,
        AsyncVerbState = 0x00000400,
        OptimizeForInvoke = 0x00000800,
        SyncCascadeMenu = 0x00001000,
        DoNotPickDefault = 0x00002000,
        ReservedLow = 0x00008000,
        ReservedMid = 0x00010000,
        ReservedHigh = 0x00020000,
    }

    internal enum ContextMenuAction : UInt32
    {
        Unspecified = 0,
        Opened = 1,
        Closed = 2,
        Hidden = 3,
        Shown = 4,
        Selected = 5,
        Pending = 6,
    }
}
