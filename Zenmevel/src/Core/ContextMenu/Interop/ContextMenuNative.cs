using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zenmevel.Core.ContextMenu.Interop
{
    [ComImport, Guid("000214e4-0000-0000-c000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IContextMenu
    {
        [PreserveSig]
        int QueryContextMenu(IntPtr hmenu, uint indexMenu, uint idCmdFirst, uint idCmdLast, ContextMenuFlags flags);

        [PreserveSig]
        int InvokeCommand(ref CMINVOKECOMMANDINFO info);

        [PreserveSig]
        int GetCommandString(UIntPtr idCmd, uint type, IntPtr reserved, StringBuilder name, int cchMax);
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct CMINVOKECOMMANDINFO
    {
        public int cbSize;
        public int fMask;
        public IntPtr hwnd;
        public IntPtr lpVerb;
        public string lpParameters;
        public string lpDirectory;
        public int nShow;
        public int dwHotKey;
        public IntPtr hIcon;
    }

    internal static class MenuNativeMethods
    {
        public const uint MF_BYPOSITION = 0x400;
        public const uint MF_GRAYED = 0x1;
        public const uint MF_DISABLED = 0x2;
        public const int SW_SHOWNORMAL = 1;

        [DllImport("user32.dll")]
        public static extern IntPtr CreatePopupMenu();

        [DllImport("user32.dll")]
        public static extern bool DestroyMenu(IntPtr hmenu);

        [DllImport("user32.dll")]
        public static extern int GetMenuItemCount(IntPtr hmenu);

        [DllImport("user32.dll")]
        public static extern uint GetMenuItemID(IntPtr hmenu, int pos);

        [DllImport("user32.dll")]
        public static extern uint GetMenuState(IntPtr hmenu, uint id, uint flags);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetMenuString(IntPtr hmenu, uint id, StringBuilder text, int max, uint flags);
    }
}
