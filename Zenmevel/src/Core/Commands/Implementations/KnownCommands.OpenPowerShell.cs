/*
 * Defines the two PowerShell commands. They pass true as the second ShellCommandBase argument
 * where the command-prompt commands pass false, and differ only in the third.
 */
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Commands.Implementations {
    internal class OpenPowerShellAsAdminCommand : ShellCommandBase {
        public OpenPowerShellAsAdminCommand()
            : base(BuiltinCommandType.OpenPowerShellAsAdmin, true, true) {}
    }

    internal class OpenPowerShellCommand : ShellCommandBase {
        public OpenPowerShellCommand()
            : base(BuiltinCommandType.OpenPowerShell, true, false) {}
    }
}
