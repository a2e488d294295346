/*
 * Opens a file, folder or program through the shell, starting in its parent folder. Windows shows
 * its own error dialog over the foreground window. Exceptions are logged at Info level and not
 * rethrown.
 */
using System;
using System.Diagnostics;
using Zenmevel.Interop;
using NLog;

namespace Zenmevel.Core.Utils;

internal class ShellLauncher
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    public static void OpenPath(string src)
    {
        try
        {
            var psi = new ProcessStartInfo(src)
            {
                WorkingDirectory = PathUtils.GetParentFolder(src),
                UseShellExecute = true,
                ErrorDialog = true,
                ErrorDialogParentHandle = Win32.GetForegroundWindow()
            };
            Process.Start(psi);
        }
        catch (Exception e)
        {
            Logger.Info($"Failed to start process {src}. {e}");
        }
    }
}
