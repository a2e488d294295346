/*
 * Turns a packed hotkey value into display text. The uint overloads unpack it through
 * HotkeyUtils.GetWpfHotkey into a WPF key and modifiers. FormatParts builds the modifier labels
 * followed by the key, and Format joins those parts with a separator taken from string resources.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Zenmevel.Common;

namespace Zenmevel.Views
{
	public static class HotkeyDisplayFormatter
	{
		public static string Format(uint hotkey)
		{
			Key key;
			ModifierKeys modifiers;
			HotkeyUtils.GetWpfHotkey(hotkey, out key, out modifiers);
			return Format(key, modifiers);
		}

		public static IReadOnlyList<string> FormatParts(uint hotkey)
		{
			Key key;
			ModifierKeys modifiers;
			HotkeyUtils.GetWpfHotkey(hotkey, out key, out modifiers);
			return FormatParts(key, modifiers);
		}

		public static string Format(Key key, ModifierKeys modifiers)
		{
			return string.Join(StringResources.GetString(0x1579F), FormatParts(key, modifiers));
		}

		public static IReadOnlyList<string> FormatParts(Key key, ModifierKeys modifiers)
		{
			// With Key.None no parts are produced, so Format returns an empty string even when
			// modifier flags are set.
			if (key == Key.None)
			{
				return new string[0];
			}
			List<string> list = new List<string>();
			// Labels always appear in the order Windows, Control, Alt, Shift, whatever order the
			// flags were combined in.
			if (modifiers.HasFlag(ModifierKeys.Windows))
			{
				list.Add(StringResources.GetString(0x15720));
			}
			if (modifiers.HasFlag(ModifierKeys.Control))
			{
				list.Add(StringResources.GetString(0x1570F));
			}
			if (modifiers.HasFlag(ModifierKeys.Alt))
			{
				list.Add(StringResources.GetString(0x15777));
			}
			if (modifiers.HasFlag(ModifierKeys.Shift))
			{
				list.Add(StringResources.GetString(0x17DFE));
			}
			list.Add(FormatKey(key));
			return list;
		}

		private static string FormatKey(Key key)
		{
			// Only D0 to D9 are rewritten, as an offset from D0, so Key.D7 shows as "7"; any other
			// key uses its enum name.
			if (key < Key.D0 || key > Key.D9)
			{
				return key.ToString();
			}
			return ((int)key - (int)Key.D0).ToString();
		}
	}
}
