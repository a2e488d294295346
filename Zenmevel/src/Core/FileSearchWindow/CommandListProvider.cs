/*
 * Supplies the command lists for search results. There are five built-in actions, each with a
 * local hotkey, and the enabled custom commands from the action registry follow them. GetCommands
 * builds a new list on every call, with the built-ins first. GetEditCommands returns a shared
 * static subset that leaves out the open-containing-folder action.
 */
using System;
using System.Collections.Generic;
using Zenmevel.Core.Actions;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Hotkey;

namespace Zenmevel.Core.FileSearchWindow;

internal sealed class CommandListProvider
{
    /// <summary>
    /// Order matters here, because BuiltinOpenActionsSnapshot picks entries by index. Reordering
    /// this array would silently change which commands that subset holds.
    /// </summary>
    private static readonly IReadOnlyList<ICommandItem> BuiltinActionsSnapshot = new ICommandItem[]
    {
        new BuiltinCommand
        {
            Id = Guid.Parse("F259E06C-076F-4351-84ED-51EDD84C12AA"),
            Type = BuiltinCommandType.OpenContainingFolderAction,
            Hotkey = Common.HotkeyUtils.MakeHotkey(System.Windows.Input.Key.Return, System.Windows.Input.ModifierKeys.Control),
            HotkeyScope = HotkeyScope.Local
        },
        new BuiltinCommand
        {
            Id = Guid.Parse("3D88FB1B-BFD2-4C53-B873-C08369713D10"),
            Type = BuiltinCommandType.CopyAction,
            Hotkey = Common.HotkeyUtils.MakeHotkey(System.Windows.Input.Key.C, System.Windows.Input.ModifierKeys.Control),
            HotkeyScope = HotkeyScope.Local
        },
        new BuiltinCommand
        {
            Id = Guid.Parse("833ADC77-8CDE-4740-AA40-F02881805757"),
            Type = BuiltinCommandType.CutAction,
            Hotkey = Common.HotkeyUtils.MakeHotkey(System.Windows.Input.Key.X, System.Windows.Input.ModifierKeys.Control),
            HotkeyScope = HotkeyScope.Local
        },
        new BuiltinCommand
        {
            Id = Guid.Parse("F0B516F3-A717-4D29-B0C0-101D72C965DC"),
            Type = BuiltinCommandType.CopyPathAction,
            Hotkey = Common.HotkeyUtils.MakeHotkey(System.Windows.Input.Key.C, System.Windows.Input.ModifierKeys.Control | System.Windows.Input.ModifierKeys.Shift),
            HotkeyScope = HotkeyScope.Local
        },
        new BuiltinCommand
        {
            Id = Guid.Parse("E8D85AF7-A2F7-465C-8F42-2505F78F8C5A"),
            Type = BuiltinCommandType.DeleteAction,
            Hotkey = Common.HotkeyUtils.MakeHotkey(System.Windows.Input.Key.Delete, System.Windows.Input.ModifierKeys.None),
            HotkeyScope = HotkeyScope.Local
        }
    };

    /// <summary>
    /// Holds the same instances found at indexes 1 to 4 of the full snapshot, which is every
    /// built-in except OpenContainingFolderAction at index 0.
    /// </summary>
    private static readonly IReadOnlyList<ICommandItem> BuiltinOpenActionsSnapshot = new ICommandItem[]
    {
        BuiltinActionsSnapshot[1], // CopyAction
        BuiltinActionsSnapshot[2], // CutAction
        BuiltinActionsSnapshot[3], // CopyPathAction
        BuiltinActionsSnapshot[4]  // DeleteAction
    };

    private readonly ActionRegistry _actionService;

    public CommandListProvider(ActionRegistry actionService)
    {
        _actionService = actionService ?? throw new ArgumentNullException(nameof(actionService));
    }

    public IReadOnlyList<ICommandItem> GetCommands()
    {
        // The capacity leaves room for four custom commands beyond the five built-ins. The list
        // still grows if the registry has more.
        var result = new List<ICommandItem>(BuiltinActionsSnapshot.Count + 4);
        result.AddRange(BuiltinActionsSnapshot);

        // Only CustomCommand items with Enabled true are appended, in registry order. Disabled
        // commands and other action types are skipped.
        foreach (var action in _actionService.Actions)
            if (action is CustomCommand { Enabled: true } custom)
                result.Add(custom);

        return result;
    }

    public IReadOnlyList<ICommandItem> GetEditCommands()
    {
        // Returns the shared static list itself, not a copy, so every caller sees the same
        // instance.
        return BuiltinOpenActionsSnapshot;
    }
}
