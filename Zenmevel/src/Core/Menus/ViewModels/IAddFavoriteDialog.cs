namespace Zenmevel.Core.Menus.ViewModels
{
    /// <summary>Asks the user for the name of a new favorite folder; Main/ implements it.</summary>
    public interface IAddFavoriteDialog
    {
        /// <returns>The name entered, or null when the user cancels.</returns>
        string GetFavoriteName(string path);
    }

    public interface IAddFavoriteDialogFactory
    {
        IAddFavoriteDialog CreateDialog();
    }
}
