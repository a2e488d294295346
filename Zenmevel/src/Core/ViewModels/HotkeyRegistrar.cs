/*
 * Turns each enabled command that has a nonzero hotkey into a closure stored in the caller's
 * dictionary, keyed by that hotkey. The closure does no work at registration; on a keypress it
 * fetches the current context and builds a view model through the catalog's dispatcher. It runs
 * the command only if that view model exists and can execute.
 */
using System;
using System.Collections.Generic;
using Zenmevel.Core.Commands;

namespace Zenmevel.Core.ViewModels
{
    internal class HotkeyRegistrar
    {
        public static void RegisterHotkeys(Dictionary<uint, Func<SearchBarHotkeyExecutionResult>> hotkeys,
            IEnumerable<ICommandItem> commands, Func<CommandContext> getContext,
            CommandCatalog commandCatalog)
        {
            foreach (var command in commands)
            {
                if (command.Enabled && command.Hotkey != 0)
                {
                    // The indexer overwrites, so a later command with the same hotkey replaces an
                    // earlier one, and entries for other keys are left in place.
                    hotkeys[command.Hotkey] = () =>
                    {
                        // The context is read at keypress time, not at registration, so each press
                        // sees the current state.
                        var context = getContext();
                        if (context == null)
                        {
                            return SearchBarHotkeyExecutionResult.DoNothing;
                        }

                        var commandVM = commandCatalog.CreateViewModelDispatcher(context).Create(command, null);
                        if (commandVM == null || !commandVM.CanExecute())
                        {
                            return SearchBarHotkeyExecutionResult.DoNothing;
                        }

                        commandVM.Execute();
                        // Only a successful execution resets the search bar, and every other path
                        // returns DoNothing.
                        return SearchBarHotkeyExecutionResult.ResetSearchBar;
                    };
                }
            }
        }
    }
}
