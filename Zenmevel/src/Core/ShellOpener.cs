/*
 * Opens folders, files, and a folder with a file selected, each on a thread-pool task. When both
 * OpenFolderPath and OpenFolderParam are set, folders go to that custom program; otherwise the
 * shell handles them. Every method returns Task<bool>, but the methods differ in when they report
 * true and which errors become false.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Zenmevel.Core.Settings;
using Zenmevel.FileAppPlugin;
using Zenmevel.Interop;
using NLog;
using System.Threading.Tasks;
using Zenmevel.Core.Utils;

namespace Zenmevel.Core
{
    class ShellOpener : IOpenFolder, IOpenFile, IOpenFolderAndSelectFile
    {
        private readonly ZenmevelSettings settings;

        public ShellOpener(ZenmevelSettings settings)
        {
            this.settings = settings;
        }

        public Task<bool> OpenFolder(string path)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (!string.IsNullOrEmpty(settings.OpenFolderPath) && !string.IsNullOrEmpty(settings.OpenFolderParam))
                    {
                        // Every "{0}" becomes the path, e.g. OpenFolderParam "-n {0}" with C:\Data
                        // gives "-n C:\Data".
                        string parameters = settings.OpenFolderParam.Replace("{0}", path);
                        return Process.Start(new ProcessStartInfo(settings.OpenFolderPath, parameters)) != null;
                    }

                    return Process.Start(path) != null;
                }
                catch (Win32Exception e)
                {
                    _logger.Info($"Could not open folder {path}, error: {e}");
                    return false;
                }
            });
        }

        public Task<bool> OpenFolderAndSelectFile(string path)
        {
            return Task.Run(() =>
            {
                try
                {
                    if (!string.IsNullOrEmpty(settings.OpenFolderPath) && !string.IsNullOrEmpty(settings.OpenFolderParam))
                    {
                        // The custom program receives the parent folder, not the file, so nothing
                        // tells it which file to select.
                        string parent = PathUtils.GetParentFolder(path);
                        string parameters = settings.OpenFolderParam.Replace("{0}", parent);

                        Process.Start(new ProcessStartInfo(settings.OpenFolderPath, parameters) { UseShellExecute = true });
                    }
                    else
                    {
                        OpenFolderAndSelect.FileOrFolder(path, false);
                    }

                    // Reports true whenever no exception was thrown, even if Process.Start
                    // returned null.
                    return true;
                }
                catch (Exception e)
                {
                    _logger.Info($"Could not open folder, error: {e}");
                    return false;
                }
            });
        }

        public Task<bool> OpenFile(string file)
        {
            return Task.Run(() =>
            {
                // Always reports true; an exception from ShellLauncher faults the task instead of
                // returning false.
                ShellLauncher.OpenPath(file);
                return true;
            });
        }

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    }
}
