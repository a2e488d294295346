/*
 * Returns a new AddFavoriteWindow each time an add-favorite dialog is requested.
 */
using Zenmevel.Core.Menus.ViewModels;

namespace Zenmevel.Main.Views;

public class AddFavoriteDialogFactory : IAddFavoriteDialogFactory
{
    public IAddFavoriteDialog CreateDialog()
    {
        return new AddFavoriteWindow();
    }
}
