/*
 * Defines the two command-prompt commands, which pass false as the second ShellCommandBase
 * argument and differ only in the third.
 */
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Commands.Implementations {
    internal class OpenCommandPromptAsAdminCommand : ShellCommandBase {
        public OpenCommandPromptAsAdminCommand()
            : base(BuiltinCommandType.OpenCommandPromptAsAdmin, false, true) {}
    }

    internal class OpenCommandPromptCommand : ShellCommandBase {
        public OpenCommandPromptCommand()
            : base(BuiltinCommandType.OpenCommandPrompt, false, false) {}
    }
}
