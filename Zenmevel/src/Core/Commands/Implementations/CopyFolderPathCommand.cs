/*
 * Starts a shell process in the folder the command context reports, optionally with an alternate
 * shell and an extra start verb. The constructor fixes the display name and icon from the two
 * flags. ExecuteAsync awaits the environment delegate for the path, then starts the process on a
 * thread-pool thread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;
using NLog;

namespace Zenmevel.Core.Commands.Implementations;

/// <summary>
/// 在当前打开的文件夹中启动命令行
/// </summary>
internal class ShellCommandBase : ClipboardCommandBase
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    private bool useAlternateShell;
    private bool runElevated;

    /// <summary>
    /// The base name depends on useAlternateShell, a suffix is appended only when runElevated, and
    /// the icon also follows useAlternateShell.
    /// </summary>
    protected ShellCommandBase(BuiltinCommandType type, bool useAlternateShell, bool runElevated)
        : base(type,
            (useAlternateShell
                ? StringResources.GetString(63940)
                : Loc.Get(LocKey.CopyFolderPathCommand_BuiltinCommand_BuiltinCommand)) +
            (runElevated
                ? ", " + Loc.Get(LocKey.CopyFolderPathCommand_BuiltinCommand_BuiltinBackslashesChange) + StringResources.GetString(63759)
                : ""), useAlternateShell ? PackIconKind.TextLongPath : PackIconKind.TextShortPath)
    {
        this.useAlternateShell = useAlternateShell;
        this.runElevated = runElevated;
    }

    protected override Task ExecuteAsync(CommandContext context, string? extraArgs)
    {
        return LaunchAsync(context.Environment, useAlternateShell, runElevated);
    }

    private static async Task LaunchAsync(CommandEnvironment? pathProvider, bool useAlternateShell, bool runElevated)
    {
        // With no environment delegate the path is empty, and StartProcess replaces it with the
        // user profile.
        var folderPath = pathProvider != null ? await pathProvider() : "";
        // The process is started on the thread pool, so the caller is not blocked during launch.
        await Task.Run(() => StartProcess(folderPath, useAlternateShell, runElevated));
    }

    private static void StartProcess(string? folderPath, bool useAlternateShell, bool runElevated)
    {
        // A null or empty path falls back to the user profile, which also becomes the working
        // directory.
        if (string.IsNullOrEmpty(folderPath))
        {
            folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
        }

        var fileName = useAlternateShell ? StringResources.GetString(35020) : StringResources.GetString(35016);
        string arguments;
        if (useAlternateShell)
        {
            // For the alternate shell, one character sequence in the path is replaced before the
            // path is wrapped in the argument template.
            var escapedPath = folderPath!.Replace(StringResources.GetString(34873), StringResources.GetString(34869));
            arguments = StringResources.GetString(34855) + escapedPath + StringResources.GetString(35549);
        }
        else
        {
            arguments = StringResources.GetString(35538) + folderPath + StringResources.GetString(35344);
        }

        // UseShellExecute must be true for the Verb set below to take effect.
        var startInfo = new ProcessStartInfo(fileName, arguments)
        {
            UseShellExecute = true,
            WorkingDirectory = folderPath
        };
        if (runElevated)
        {
            startInfo.Verb = StringResources.GetString(35350);
        }

        try
        {
            Process.Start(startInfo);
        }
        catch (Win32Exception e)
        {
            Logger.Info(string.Format(StringResources.GetString(35336), e));
        }
    }
}

internal class EmptyCommandMarker
{
}
