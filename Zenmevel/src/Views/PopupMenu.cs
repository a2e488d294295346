using System.Windows.Controls;
using System.Windows.Data;

namespace Zenmevel.Views
{
    /// <summary>
    /// The popup menu of a PopupMenuItemViewModel tree, in its plainest form: the root's children as
    /// menu items, each with its title, command and submenu of its own children.
    /// </summary>
    public class PopupMenu : ContextMenu
    {
        public PopupMenu()
        {
            SetBinding(ItemsSourceProperty, new Binding("Children"));
            var item = new System.Windows.Style(typeof(MenuItem));
            item.Setters.Add(new System.Windows.Setter(HeaderedItemsControl.HeaderProperty, new Binding("Title")));
            item.Setters.Add(new System.Windows.Setter(ItemsControl.ItemsSourceProperty, new Binding("Children")));
            item.Setters.Add(new System.Windows.Setter(MenuItem.CommandProperty, new Binding("Command")));
            ItemContainerStyle = item;
        }
    }
}
