/*
 * Opens the options window through the injected presenter and completes synchronously with an
 * already finished task.
 */
using System.Threading.Tasks;
using Zenmevel.Core.OptionsWindow;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Commands.Implementations {
    internal class OptionsCommand : ClipboardCommandBase {
        private readonly IOptionsWindowPresenter m_optionsWindowPresenter;

        public OptionsCommand(IOptionsWindowPresenter optionsWindowPresenter)
            : base(
                BuiltinCommandType.Options,
                Loc.Get(LocKey.MenuItem_Settings),
                PackIconKind.SettingsButton) {
            m_optionsWindowPresenter = optionsWindowPresenter;
        }

        /// <summary>
        /// Ignores both commandArgs and argString; the presenter call is the whole action.
        /// </summary>
        protected override Task ExecuteAsync(CommandContext commandArgs, string argString) {
            m_optionsWindowPresenter.ShowOptionsWindow(false, true);
            return Task.CompletedTask;
        }
    }
}
