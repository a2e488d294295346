using System;
using System.Runtime.InteropServices;
using Zenmevel.Interop;

namespace Zenmevel.Core.Utils
{
    /// <summary>Opens the folder of a file or folder in Explorer with the item selected (or its name in edit).</summary>
    internal static class OpenFolderAndSelect
    {
        private const uint OFASI_EDIT = 0x1;

        [DllImport("shell32.dll")]
        private static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint count, IntPtr[] children, uint flags);

        public static void FileOrFolder(string path, bool edit)
        {
            Win32.SHParseDisplayName(path, IntPtr.Zero, out var pidl, 0u, out _);
            if (pidl == IntPtr.Zero)
                throw new ArgumentException("No shell item for " + path, nameof(path));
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
}
