using System;
using System.Collections.Generic;
using Zenmevel.Core.Settings;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>One hotkey of the page: (modifiers &lt;&lt; 8) | virtual key, 0 for none.</summary>
    public class HotkeyOptionItem
    {
        internal HotkeyOptionItem(string title, uint hotkey, Action<uint> apply)
        {
            Title = title;
            Hotkey = hotkey;
            ApplyTo = apply;
        }

        public string Title { get; }

        public uint Hotkey { get; set; }

        internal Action<uint> ApplyTo { get; }
    }

    /// <summary>The hotkeys of the "General" section (<see cref="ZenmevelSettings"/>).</summary>
    public class HotkeyOptionsViewModel : TopLevelOptionsPageViewModel
    {
        private readonly ZenmevelSettings _settings;

        internal HotkeyOptionsViewModel(ZenmevelSettings settings)
            : base(Loc.Get(LocKey.CommonHotkey), new PackIcon(PackIconKind.Ctrl))
        {
            _settings = settings;
            Hotkeys = new List<HotkeyOptionItem>
            {
                new HotkeyOptionItem(Loc.Get(LocKey.OptionsHotkeyShowZenmevel), settings.ShowZenmevelHotkey, v => settings.ShowZenmevelHotkey = v),
                new HotkeyOptionItem(Loc.Get(LocKey.OptionsFileSearch), settings.ShowFileSearchWindowHotkey, v => settings.ShowFileSearchWindowHotkey = v),
                new HotkeyOptionItem(Loc.Get(LocKey.OptionsHotkeyShowPopupMenu), settings.ShowPopupMenuHotkey, v => settings.ShowPopupMenuHotkey = v),
                new HotkeyOptionItem(Loc.Get(LocKey.OptionsHotkeyQuickSwitch), settings.QuickSwitchHotkey, v => settings.QuickSwitchHotkey = v),
                new HotkeyOptionItem(Loc.Get(LocKey.CommonActions), settings.OpenActionsHotkey, v => settings.OpenActionsHotkey = v),
                new HotkeyOptionItem(Loc.Get(LocKey.OptionsHotkeyNextItem), settings.NextItemHotkey, v => settings.NextItemHotkey = v),
                new HotkeyOptionItem(Loc.Get(LocKey.OptionsHotkeyPreviousItem), settings.PreviousItemHotkey, v => settings.PreviousItemHotkey = v),
            };
            DisableHotkeyForFullScreenApps = settings.DisableHotkeyForFullScreenApps;
        }

        public IReadOnlyList<HotkeyOptionItem> Hotkeys { get; }

        public bool DisableHotkeyForFullScreenApps { get; set; }

        public override void Apply(bool closeOptionsWindow)
        {
            foreach (var item in Hotkeys)
                item.ApplyTo(item.Hotkey);
            _settings.DisableHotkeyForFullScreenApps = DisableHotkeyForFullScreenApps;
        }
    }
}
