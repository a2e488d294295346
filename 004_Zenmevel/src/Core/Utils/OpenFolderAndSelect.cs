using System;
using System.Runtime.InteropServices;
using Zenmevel.Interop;

namespace Zenmevel.Core.Utils
{
    /// <summary>Opens the folder that holds a path in the shell's file manager with that item selected.</summary>
    internal static class OpenFolderAndSelect
    {
        private const uint OFASI_EDIT = 0x0001;

        /// <param name="edit">true puts the selected item's name in rename mode.</param>
        public static void FileOrFolder(string path, bool edit)
        {
            Marshal.ThrowExceptionForHR(Win32.SHParseDisplayName(path, IntPtr.Zero, out IntPtr pidl, 0u, out _));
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
}
