/*
 * Sends folder and file requests through a file window's current tab and turns any failure into a
 * logged null or false result. Each call fetches the current tab again, casts it to the interface
 * that request needs, and passes the argument through unchanged.
 */
using Zenmevel.FileAppPlugin;
using NLog;
using System.Threading.Tasks;

namespace Zenmevel.Core.Plugins.FileAppPlugin
{
    internal class FileWindowAdapter : IFileTab, IGetFolder, IOpenFolder, IOpenFolderAndSelectFile, IOpenFile
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private IFileWindow window;

        public FileWindowAdapter(IFileWindow window)
        {
            this.window = window;
        }

        public async Task<string> GetCurrentFolder()
        {
            try
            {
                // The cast throws when the tab lacks the interface, and a null tab makes the call
                // throw. Both cases land in the catch below, so callers get null instead of an
                // exception.
                return await ((IGetFolder)await window.GetCurrentTab()).GetCurrentFolder();
            }
            catch (System.Exception e)
            {
                // Returning null keeps the failure contract the same as a tab that simply has no
                // folder to report.
                logger.Error(e, StringResources.GetString(16241));
                return null;
            }
        }

        public async Task<bool> OpenFolder(string targetFolder)
        {
            try
            {
                return await ((IOpenFolder)await window.GetCurrentTab()).OpenFolder(targetFolder);
            }
            catch (System.Exception e)
            {
                // The target path is appended to the logged message so the failing folder can be
                // identified from the log alone.
                logger.Error(e, $"{StringResources.GetString(8342)}{targetFolder}");
                return false;
            }
        }

        public async Task<bool> OpenFolderAndSelectFile(string targetFolder)
        {
            try
            {
                return await ((IOpenFolderAndSelectFile)await window.GetCurrentTab()).OpenFolderAndSelectFile(targetFolder);
            }
            catch (System.Exception e)
            {
                logger.Error(e, $"{StringResources.GetString(8238)}{targetFolder}");
                return false;
            }
        }

        public async Task<bool> OpenFile(string targetFile)
        {
            try
            {
                return await ((IOpenFile)await window.GetCurrentTab()).OpenFile(targetFile);
            }
            catch (System.Exception e)
            {
                // Same pattern as the folder methods: log with the target path appended, then
                // report false.
                logger.Error(e, StringResources.GetString(52599) + targetFile);
                return false;
            }
        }
    }
}
