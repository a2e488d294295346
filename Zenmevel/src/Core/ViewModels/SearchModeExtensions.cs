/*
 * Lets a search mode register hotkeys for a set of command items by forwarding its hotkey table to
 * the registrar, with the command context supplied as a delegate rather than a value.
 */
using System;
using System.Collections.Generic;
using Zenmevel.Core.Commands;

namespace Zenmevel.Core.ViewModels
{
    internal static class SearchModeExtensions
    {
        public static void RegisterCommandHotkeys(this SearchMode searchMode, IEnumerable<ICommandItem> commands,
            Func<CommandContext> getContext, CommandCatalog commandCatalog)
        {
            HotkeyRegistrar.RegisterHotkeys(searchMode.Hotkeys, commands, getContext, commandCatalog);
        }
    }
}
