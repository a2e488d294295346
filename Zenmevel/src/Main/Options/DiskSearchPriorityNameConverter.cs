/*
 * One-way WPF binding converter that turns a DiskSearchPriority value into localized display text
 * for the options UI.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Zenmevel.Common;
using Zenmevel.Localization;

namespace Zenmevel.Main.Options
{
	public class DiskSearchPriorityNameConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is DiskSearchPriority priority)
				switch (priority)
				{
					// Ignored is shown with the "disabled" text, and Normal further down uses the
					// "medium" key.
					case DiskSearchPriority.Ignored:
						return Loc.Get(LocKey.options_options_options_component_diskSearchPriorityDisabled);
					case DiskSearchPriority.Low:
						return Loc.Get(LocKey.options_options_options_component_diskSearchPriorityLow);
					case DiskSearchPriority.Normal:
						return Loc.Get(LocKey.options_options_options_component_diskSearchPriorityMedium);
					case DiskSearchPriority.High:
						return Loc.Get(LocKey.options_options_options_component_diskSearchPriorityHigh);
				}

			// A value that is not a DiskSearchPriority, including null, or an enum value outside
			// these four cases gives null.
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Converting text back to a priority is not implemented and throws.
			throw new NotImplementedException();
		}
	}
}
