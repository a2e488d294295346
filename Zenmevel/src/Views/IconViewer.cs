using System.Windows.Controls;

namespace Zenmevel.Views
{
    /// <summary>
    /// Shows an icon (an IIcon) as its Content; the icon's look comes from the DataTemplates for
    /// the icon types in Views/Themes/Controls.xaml.
    /// </summary>
    public class IconViewer : ContentControl
    {
    }
}
