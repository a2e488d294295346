using System;
using System.IO;
using System.Runtime.InteropServices;
using Zenmevel.Interop;

namespace Zenmevel.Core.Utils;

/// <summary>
/// Opens the folder that holds a file or folder in the shell's file manager, with the item selected
/// (and its name in edit mode when asked).
/// </summary>
internal static class OpenFolderAndSelect
{
    private const uint OFASI_EDIT = 0x0001;

    public static void FileOrFolder(string path, bool edit)
    {
        Marshal.ThrowExceptionForHR(Win32.SHParseDisplayName(path, IntPtr.Zero, out var pidl, 0u, out _));
        if (pidl == IntPtr.Zero)
            throw new FileNotFoundException(path);
        try
        {
            Marshal.ThrowExceptionForHR(Win32.SHOpenFolderAndSelectItems(pidl, 0, null, edit ? OFASI_EDIT : 0));
        }
        finally
        {
            Marshal.FreeCoTaskMem(pidl);
        }
    }
}
