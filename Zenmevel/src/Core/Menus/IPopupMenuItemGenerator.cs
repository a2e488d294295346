/*
 * Builds popup menu items by menu type through a factory that a provider supplies.
 */
using Zenmevel.Views.ViewModels;

namespace Zenmevel.Core.Menus
{
    interface IMenuItemFactory
    {
        PopupMenuItemViewModel CreateItem(MenuType type);
    }

    interface IMenuFactoryProvider
    {
        IMenuItemFactory GetFactory();
    }
}
