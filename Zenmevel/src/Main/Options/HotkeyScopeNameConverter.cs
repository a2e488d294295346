/*
 * One-way binding converter that looks a HotkeyScope up in a scope list and returns that entry's
 * Name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Zenmevel.Core.Hotkey;

namespace Zenmevel.Main.Options
{
	public class HotkeyScopeNameConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A value that is not a HotkeyScope, including null, gives an empty string.
			if (!(value is HotkeyScope scopeValue))
				return string.Empty;
			// A parameter of "action" in any case picks the action list and anything else the
			// command list; with no match the enum name is returned.
			return (string.Equals(parameter as string, "action", StringComparison.OrdinalIgnoreCase)
					? HotkeyScopeValues.ActionScopes
					: HotkeyScopeValues.CommandScopes)
				.FirstOrDefault(x => x.Scope == scopeValue)?.Name ?? scopeValue.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
