/*
 * Resolves the executable path of a process, or of the process that owns a window, through Win32
 * calls. It also derives display names and parent folders from path strings, and creates folders.
 * GetParentFolder first trims trailing separators with the private NormalizePath. It then uses
 * GetRootLength to tell drive paths such as "C:\x" from unrooted or network paths. It picks the
 * cut point from where the last separator falls.
 */
using System;
using System.IO;
using System.Text;
using Zenmevel.Interop;

namespace Zenmevel.Core.Utils;

public class PathUtils
{
    public static string GetPathFromProcessID(int processID)
    {
        // QueryFullProcessImageName gets the 1024-character capacity through size and sets size to
        // the length it wrote. When the process cannot be opened or the query fails, an empty
        // string is returned.
        var item = new StringBuilder(1024);
        var apphwnd = Win32.OpenProcess(Win32.ProcessAccessFlags.QueryLimitedInformation, false, processID);
        if (apphwnd != IntPtr.Zero)
        {
            var size = item.Capacity;
            try
            {
                if (Win32.QueryFullProcessImageName(apphwnd, 0, item, ref size))
                    return item.ToString();
            }
            finally
            {
                // The handle is closed in finally, so it is released even on the early return
                // above.
                Win32.CloseHandle(apphwnd);
            }
        }

        return string.Empty;
    }

    public static string GetPathFromHwnd(IntPtr hwnd)
    {
        Win32.GetWindowThreadProcessId(hwnd, out var processId);
        return GetPathFromProcessID((int) processId);
    }

    public static string GetDisplayFileName(string path)
    {
        if (string.IsNullOrEmpty(path)) return "";

        var fileName = Path.GetFileName(path);
        if (!string.IsNullOrEmpty(fileName))
        {
            // file
            return fileName;
        }

        // Example: "C:\Users\" has no file name and is longer than 3, so it recurses on "C:\Users"
        // and yields "Users". "C:\" falls through and is returned as the drive.
        if (path[path.Length - 1] == Path.DirectorySeparatorChar && path.Length > 3)
        {
            // folder. remove the '/' at the end
            return GetDisplayFileName(path.Substring(0, path.Length - 1));
        }

        // drive
        return path;
    }

    public static string GetParentFolder(string path)
    {
        path = NormalizePath(path);

        // Example with rootLength 1: "C:\foo\bar" cuts at its last separator, giving "C:\foo".
        // "C:\foo" has its separator at index 2 and keeps "C:\". Network "\\server" has its
        // separator at 1 and is left as it is.
        var rootLength = GetRootLength(path);
        var lastIndex = path.LastIndexOf(Path.DirectorySeparatorChar);
        if (lastIndex == -1)
        {
            path = path.Substring(0, rootLength + 1);
        }
        else if (lastIndex == rootLength + 1)
        {
            path = path.Substring(0, rootLength + 2);
        }
        else if (lastIndex == rootLength + 2 && path[rootLength + 1] == Path.DirectorySeparatorChar)
        {
            // network folder
            // do nothing
        }
        else
        {
            if (lastIndex != 0)
                path = path.Substring(0, lastIndex);
        }

        return NormalizePath(path);
    }

    /// <summary>
    /// CreateDirectory also succeeds when the folder already exists. Any exception, such as a bad
    /// path or denied access, yields false.
    /// </summary>
    public static bool EnsureFolderExists(string folder)
    {
        try
        {
            var dir = Directory.CreateDirectory(folder);
            return dir.Exists;
        }
        catch (Exception)
        {
            // Ignored
            return false;
        }
    }

    /// <summary>
    /// Returns 1, the index of the colon, for a drive-letter path, and -1 otherwise. Callers add 1
    /// or 2 to reach the separator after the root.
    /// </summary>
    private static int GetRootLength(string path)
    {
        if (path.Length >= 2 && path[1] == ':' &&
            (path[0] >= 'A' && path[0] <= 'Z' || path[0] >= 'a' && path[0] <= 'z'))
            return 1;

        return -1;
    }

    private static string NormalizePath(string path)
    {
        // Strips trailing separators of either kind but keeps at least rootLength+2 characters. So
        // "C:\\" stops at "C:\", and an unrooted "\" is kept.
        for (var rootLength = GetRootLength(path); path.Length > rootLength + 2 && IsDirectorySeparator(path[path.Length - 1]); path = path.Substring(0, path.Length - 1)) { }

        return path;
    }

    private static bool IsDirectorySeparator(char c)
    {
        return c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar;
    }
}
