/*
 * Ignores the bound value and returns a list pairing each web search suggestion provider type with
 * its name, so a view can offer every provider as a choice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Zenmevel.Core.WebSearch;

namespace Zenmevel.Main.Options
{
    public class WebSearchSuggestionProviderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = new List<ValueDescription>();
            // Enum.GetValues yields the members sorted by underlying value, so the list follows
            // that order rather than declaration order.
            foreach (WebSearchSuggestionProviderType enumValue in Enum.GetValues(
                typeof(WebSearchSuggestionProviderType)))
                result.Add(new ValueDescription
                {
                    Value = enumValue,
                    Description = enumValue.ToString()
                });
            return result.ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
