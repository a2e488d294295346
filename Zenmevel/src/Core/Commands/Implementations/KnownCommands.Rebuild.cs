/*
 * Restarts the search engine on request, showing a notification before and after the restart. The
 * notification service is lazy, so it is first resolved when the command first runs.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Zenmevel.Core.FileSearch;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Commands.Implementations {
    internal class RebuildIndexCommand : ClipboardCommandBase {
        private readonly FileSearchEngine m_indexers;
        private readonly System.Lazy<IShowNotification> m_showNotification;

        public RebuildIndexCommand(FileSearchEngine indexers, System.Lazy<IShowNotification> showNotification)
            : base(
                BuiltinCommandType.RebuildIndex,
                Loc.Get(LocKey.KnownCommand_RebuildIndex),
                PackIconKind.Restore) {
            m_indexers = indexers;
            m_showNotification = showNotification;
        }

        [SuppressMessage("ReSharper", "AsyncVoidLambda", Justification = "Event handler")]
        protected override async Task ExecuteAsync(CommandContext commandArgs, string argString) {
            m_showNotification.Value.ShowNotification(null, Loc.Get(LocKey.RebuildIndex_BuildStart), NotificationIconType.None);
            // The finish notice waits for RestartEngine to complete. If the restart throws, the
            // exception leaves ExecuteAsync and no finish notice appears.
            await m_indexers.RestartEngine();
            m_showNotification.Value.ShowNotification(null, Loc.Get(LocKey.RebuildIndex_BuildFinished), NotificationIconType.None);
        }
    }
}
