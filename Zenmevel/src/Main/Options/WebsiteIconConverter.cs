/*
 * Maps a bound saved image to a LazyNotifyTask of an icon: null or non-image values get one built
 * from the shared geography default, and a saved image is loaded on a thread-pool task whose null
 * result also falls back to that default.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Data;
using Zenmevel.Common;
using Zenmevel.Core.SavedImage;
using Zenmevel.Views.Icons;

namespace Zenmevel.Main.Options
{
    public class WebsiteIconConverter : IValueConverter
    {
        /// <summary>
        /// Static, so every conversion shares one icon instance.
        /// </summary>
        private static readonly IIcon DEFAULT_ICON = new PackIcon(PackIconKind.Geography);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return new LazyNotifyTask<IIcon>(DEFAULT_ICON);

            var savedImage = value as ISavedImage;
            if (savedImage == null) return new LazyNotifyTask<IIcon>(DEFAULT_ICON);

            return new LazyNotifyTask<IIcon>(Task.Run(() => savedImage.Load() ?? DEFAULT_ICON),
                DEFAULT_ICON);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
