/*
 * Supplies two display strings: the file description of a file under the Windows folder, and the
 * Desktop's display name. Each is recomputed on every property access. Either lookup falls back to
 * a resource string when the file or folder is missing, when the result is blank, or when any
 * exception is thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using Zenmevel.Core.Utils;
using Zenmevel.Interop;

namespace Zenmevel.Core.HookedWindows.Implementations;

internal static class SystemNames
{
    public static string WindowsFileDescription =>
        GetFileDescription(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows),
            StringResources.GetString(52867)), StringResources.GetString(52155));
    
    public static string DesktopName => GetFolderDisplayName(Environment.SpecialFolder.Desktop, StringResources.GetString(51983));
    
    private static string GetFileDescription(string filePath, string fallback)
    {
        try {
            if (!File.Exists(filePath))
                return fallback;
            var fileDescription = FileVersionInfo.GetVersionInfo(filePath).FileDescription;
            return string.IsNullOrWhiteSpace(fileDescription) ? fallback : fileDescription;
        }
        catch {
            return fallback;
        }
    }
    
    private static string GetFolderDisplayName(Environment.SpecialFolder folder, string fallback)
    {
        try {
            var folderPath = Environment.GetFolderPath(folder);
            if (string.IsNullOrWhiteSpace(folderPath))
                return fallback;
            // Asks the shell for the folder's normal display name, which can differ from the last
            // segment of its path.
            var name = PidlHelpers.GetName(folderPath, Win32.SIGDN.NORMALDISPLAY);
            return string.IsNullOrWhiteSpace(name) ? fallback : name;
        }
        catch {
            return fallback;
        }
    }
}
