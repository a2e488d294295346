/*
 * Reads the current folder of the window tracked by the shared window state and opens it through
 * the context's folder opener. Each step can end the command quietly: no current window, no folder
 * provider for that window, or an empty folder path.
 */
using System.Threading.Tasks;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.FileAppPlugin;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Commands.Implementations {
    internal class QuickSwitchCommand : ClipboardCommandBase {
        /// <summary>
        /// Shared window state supplied at construction; CurrentWindow is read again on every
        /// execution.
        /// </summary>
        private HookedWindows.SharedWindowState m_windowWatcher;

        public QuickSwitchCommand(HookedWindows.SharedWindowState windowWatcher)
            : base(
                BuiltinCommandType.QuickSwitch,
                Loc.Get(LocKey.KnownCommand_QuickSwitch),
                PackIconKind.OpenInBrowser) {
            m_windowWatcher = windowWatcher;
        }

        protected override bool CanHandle(CommandContext commandArgs, string argString) {
            // Only the folder opener is required here. A missing window or folder provider is
            // handled at run time instead.
            return commandArgs.OpenFolder != null;
        }

        protected override async Task ExecuteAsync(CommandContext commandArgs, string argString) {
            HookedWindows.HookedWindowBase currentWindow = m_windowWatcher.CurrentWindow;
            IGetFolder getFolder = currentWindow == null ? null : FileAppExtensions.GetFolderProvider(currentWindow);
            if (getFolder == null)
                return;

            string currentFolder = await getFolder.GetCurrentFolder();
            if (string.IsNullOrEmpty(currentFolder))
                return;

            await commandArgs.OpenFolder.OpenFolder(currentFolder);
        }
    }
}
