using System.Collections.Generic;
using Zenmevel.Localization;

namespace Zenmevel.Core.Hotkey
{
    /// <summary>
    /// Where a command's hotkey works: everywhere (registered with the system), in a hooked file
    /// manager window, or in one search box.
    /// </summary>
    public enum HotkeyScope
    {
        Global,
        FileManager,
        Local
    }

    /// <summary>A scope with the name the options pages show for it.</summary>
    public class HotkeyScopeValue
    {
        public HotkeyScopeValue(HotkeyScope scope, string name)
        {
            Scope = scope;
            Name = name;
        }

        public HotkeyScope Scope { get; }

        public string Name { get; }
    }

    /// <summary>
    /// The scopes a hotkey can be given on the options pages: a command's hotkey works everywhere or
    /// in a file manager (HotkeyManager); an action's also in the search box that shows the result.
    /// </summary>
    public static class HotkeyScopeValues
    {
        public static IReadOnlyList<HotkeyScopeValue> CommandScopes => new[]
        {
            new HotkeyScopeValue(HotkeyScope.Global, Loc.Get(LocKey.OptionsCommandsHotkeyScopeAnyApp)),
            new HotkeyScopeValue(HotkeyScope.FileManager, Loc.Get(LocKey.CommonFileExplorer)),
        };

        public static IReadOnlyList<HotkeyScopeValue> ActionScopes => new[]
        {
            new HotkeyScopeValue(HotkeyScope.Local, nameof(HotkeyScope.Local)),
            new HotkeyScopeValue(HotkeyScope.Global, Loc.Get(LocKey.OptionsCommandsHotkeyScopeAnyApp)),
            new HotkeyScopeValue(HotkeyScope.FileManager, Loc.Get(LocKey.CommonFileExplorer)),
        };
    }
}
