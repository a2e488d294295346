/*
 * Opens the folder that holds the path chosen through the window switcher. When a
 * folder-and-select handler is present it receives the full path; otherwise the parent directory
 * is computed and passed to the plain folder opener.
 */
using System.Threading.Tasks;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;
using Path = System.IO.Path;

namespace Zenmevel.Core.Commands.Implementations {
    internal class OpenContainingFolderCommand : ClipboardCommandBase {
        public OpenContainingFolderCommand()
            : base(
                BuiltinCommandType.OpenContainingFolderAction,
                Loc.Get(LocKey.KnownCommand_OpenContainingFolderAction),
                PackIconKind.Open) {}

        protected override bool CanHandle(CommandContext commandArgs, string argString) {
            // Needs the switcher plus at least one of the two openers, and ExecuteAsync picks
            // between them.
            return commandArgs.WindowSwitcher != null &&
                   (commandArgs.OpenFolderAndSelectFile != null || commandArgs.OpenFolder != null);
        }

        protected override async Task ExecuteAsync(CommandContext commandArgs, string argString) {
            string selected = await commandArgs.WindowSwitcher();
            if (string.IsNullOrEmpty(selected))
                return;

            if (commandArgs.OpenFolderAndSelectFile != null) {
                await commandArgs.OpenFolderAndSelectFile.OpenFolderAndSelectFile(selected);
            } else {
                var folderName = "";
                try {
                    // GetDirectoryName can throw on a malformed path, which is treated as nothing
                    // to open. A root path gives null, which also returns early below.
                    folderName = Path.GetDirectoryName(selected);
                } catch (System.Exception) {
                    // Invalid path, do nothing.
                    return;
                }
                if (string.IsNullOrEmpty(folderName))
                    return;
                await commandArgs.OpenFolder.OpenFolder(folderName);
            }
        }
    }
}
