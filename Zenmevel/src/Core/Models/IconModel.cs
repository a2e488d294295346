/*
 * Describes an icon; the only constructor marks it as a packed icon and stores the given kind.
 */
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Models
{
    public class IconModel
    {
        public IconModel(PackIconKind packIcon)
        {
            Type = IconType.PackedIcon;
            PackIcon = packIcon;
        }

        public IconType Type { get; set; }
        public PackIconKind PackIcon { get; set; }
    }
}
