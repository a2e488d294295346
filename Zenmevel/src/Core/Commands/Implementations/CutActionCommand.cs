/*
 * Offers a cut command that sends either the selected files or the window switcher's path to the
 * shared clipboard helpers, with true as the last argument.
 */
using System.Threading.Tasks;
using Zenmevel.Core.Commands.Builtin;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Commands.Implementations
{
    internal class CutActionCommand : ClipboardCommandBase
    {
        public CutActionCommand() : base(BuiltinCommandType.CutAction, Loc.Get(LocKey.Cmd_CutItem), PackIconKind.Cut)
        {
        }

        protected override bool SupportsMultipleItems => true;

        /// <summary>
        /// Accepts the context when either source is non-null and refuses it only when both are
        /// null.
        /// </summary>
        protected override bool CanHandle(CommandContext activeAppInfo, string arg)
        {
            return activeAppInfo.SelectedFiles != null || activeAppInfo.WindowSwitcher != null;
        }

        protected override Task ExecuteAsync(CommandContext activeAppInfo, string arg)
        {
            // UsesSelectedFiles picks the branch, not the null checks in CanHandle, so whenever it
            // is false the window-switcher path is used.
            if (activeAppInfo.UsesSelectedFiles)
                return FileClipboardActions.CopySelectedFilesAsync(activeAppInfo.SelectedFiles, activeAppInfo.FileSelectionCallback, true);

            return FileClipboardActions.CopyPathAsync(activeAppInfo.WindowSwitcher, activeAppInfo.FileSelectionCallback, true);
        }
    }
}
