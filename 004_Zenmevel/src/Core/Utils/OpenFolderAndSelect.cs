using System;
using System.Runtime.InteropServices;
using Zenmevel.Interop;

namespace Zenmevel.Core.Utils;

/// <summary>Opens the folder that holds a file or folder in Explorer with that item selected.</summary>
internal static class OpenFolderAndSelect
{
    private const uint OFASI_EDIT = 0x0001;

    [DllImport("shell32.dll")]
    private static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl, IntPtr[] apidl, uint dwFlags);

    /// <param name="edit">true puts the selected item's name in rename mode.</param>
    public static void FileOrFolder(string path, bool edit)
    {
        var hr = Win32.SHParseDisplayName(path, IntPtr.Zero, out var pidl, 0u, out _);
        if (hr != 0 || pidl == IntPtr.Zero)
            throw new ArgumentException("Not a shell path: " + path, nameof(path));

        try
        {
            Marshal.ThrowExceptionForHR(SHOpenFolderAndSelectItems(pidl, 0, null, edit ? OFASI_EDIT : 0));
        }
        finally
        {
            Marshal.FreeCoTaskMem(pidl);
        }
    }
}
