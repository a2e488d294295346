/*
 * Works on shell item ID lists. Each is a raw block of length-prefixed items ending in a two-byte
 * zero terminator. The helpers measure, clone and concatenate these blocks. They also compare
 * them, parse paths into them and read names, attributes, folders and UI objects for them. Most
 * shell calls start from the desktop IShellFolder returned by SHGetDesktopFolder. New blocks are
 * allocated with CoTaskMem.
 */
using System;
using System.Runtime.InteropServices;
using Zenmevel.Interop;

namespace Zenmevel.Core.Utils;

internal class PidlHelpers
{
    public static int GetPidlSize(IntPtr pidl)
    {
        if (pidl == IntPtr.Zero) return 0;
        var size = 0;
        while (true)
        {
            // Each item begins with a 16-bit byte count that includes itself. Example: items of 20
            // and 14 bytes give 34, and the terminator adds 2, for 36.
            var cb = Marshal.ReadInt16(pidl, size);
            if (cb == 0) break;
            size += cb;
        }

        return size + 2;
    }

    public static bool ArePidlsEqual(ShellItem parent, ShellItem child)
    {
        Shell.SHGetDesktopFolder(out var desktopShellFolder);
        var r = desktopShellFolder.CompareIDs(IntPtr.Zero, parent.PIDL(), child.PIDL());
        // CompareIDs returns an HRESULT whose low 16 bits carry the ordering. A success code with
        // zero there means the lists name the same item.
        return r >= 0 && (r & 0xFFFF) == 0;
    }

    public static IntPtr ClonePidl(IntPtr pidl)
    {
        if (pidl == IntPtr.Zero) return IntPtr.Zero;

        var cbClone = GetPidlSize(pidl);
        // The copy includes the terminator and lives in CoTaskMem memory that the caller must
        // free.
        var dest = Marshal.AllocCoTaskMem(cbClone);
        Win32.CopyMemory(dest, pidl, (uint) cbClone);

        return dest;
    }

    public static string GetFileSystemPath(IntPtr pidl)
    {
        return GetName(pidl, Win32.SIGDN.SIGDN_FILESYSPATH);
    }

    public static ShellItem GetPidlFromPath(string name)
    {
        Shell.SHGetDesktopFolder(out var desktopShellFolder);
        if (desktopShellFolder == null) return null;
        var flags = 0u;
        // Parsing relative to the desktop folder accepts full file-system paths. Null is returned
        // when no list is produced.
        desktopShellFolder.ParseDisplayName(IntPtr.Zero, null, name, out _, out var pidl, ref flags);
        return pidl != IntPtr.Zero ? new ShellItem(pidl) : null;
    }

    public static ShellItem GetParentPidl(ShellItem a)
    {
        // The clone keeps ILRemoveLastID from changing the caller's list. Null is returned when
        // nothing could be removed.
        var pidl = new ShellItem(Shell.ILClone(a.PIDL()));
        return Shell.ILRemoveLastID(pidl.PIDL()) ? pidl : null;
    }

    public static bool GetAttributes(ShellItem exe, ref Shell.SFGAO flags)
    {
        Shell.SHGetDesktopFolder(out var desktopShellFolder);
        if (desktopShellFolder == null) return false;
        return desktopShellFolder.GetAttributesOf(1, new[] {exe.PIDL()}, ref flags) == Shell.S_OK;
    }

    public static ShellItem CombinePidls(ShellItem a, ShellItem b)
    {
        // The first list's terminator is dropped so that the second list, with its own terminator,
        // follows directly. Example: 36 + 16 bytes give a 50-byte block.
        var parentSize = GetPidlSize(a.PIDL()) - 2;
        var childSize = GetPidlSize(b.PIDL());
        var dest = Marshal.AllocCoTaskMem(parentSize + childSize);
        if (dest != IntPtr.Zero)
        {
            Win32.CopyMemory(dest, a.PIDL(), (uint) parentSize);
            Win32.CopyMemory(IntPtr.Add(dest, parentSize), b.PIDL(), (uint) childSize);
        }

        return new ShellItem(dest);
    }

    public static Shell.IShellFolder GetShellFolder(ShellItem a)
    {
        Shell.SHGetDesktopFolder(out var desktopShellFolder);
        if (desktopShellFolder == null) return null;
        // A list made only of the terminator names the desktop itself, so the desktop folder is
        // returned without binding.
        if (GetPidlSize(a.PIDL()) == 2) return desktopShellFolder;
        var iid = typeof(Shell.IShellFolder).GUID;
        desktopShellFolder.BindToObject(a.PIDL(), null, ref iid, out var obj);
        return obj as Shell.IShellFolder;
    }

    public static string GetName(Shell.IShellFolder desktopShellFolder, ShellItem child, uint flags)
    {
        try
        {
            desktopShellFolder.GetDisplayNameOf(child.PIDL(), flags, out var ret);
            // A COMException from either call is turned into a null name.
            Shell.StrRetToBSTR(ref ret, IntPtr.Zero, out var name);
            return name;
        }
        catch (COMException)
        {
            return null;
        }
    }

    public static string GetName(IntPtr pIDL, Win32.SIGDN type)
    {
        if (Win32.SHGetNameFromIDList(pIDL, type, out var pStr) == 0 && pStr != IntPtr.Zero)
        {
            // The shell allocates the string in CoTaskMem, so it is copied and then freed. A
            // failing HRESULT yields null.
            var result = Marshal.PtrToStringUni(pStr);
            Marshal.FreeCoTaskMem(pStr);
            return result;
        }

        return null;
    }

    public static string GetName(string path, Win32.SIGDN type)
    {
        var pidl = GetPidlFromPath(path);
        if (pidl == null) return null;

        return GetName(pidl.PIDL(), type);
    }

    public static void GetUiObjectForPath(string path, Guid riid, out object ppv)
    {
        ppv = null;
        Win32.SHParseDisplayName(path, IntPtr.Zero, out var pidl, 0u, out _);
        if (pidl == IntPtr.Zero) return;
        // childIDList points inside pidl, so pidl is freed only after GetUIObjectOf has used it.
        // ppv stays null when parsing or binding yields nothing.
        Shell.SHBindToParent(pidl, typeof(Shell.IShellFolder).GUID, out var desktopShellFolder,
            out var childIDList);
        if (desktopShellFolder != null)
        {
            var pidls = new[] {childIDList};
            desktopShellFolder.GetUIObjectOf(IntPtr.Zero, (uint) pidls.Length, pidls, riid, IntPtr.Zero,
                out ppv);
        }

        Marshal.FreeCoTaskMem(pidl);
    }
}
