using System;
using Zenmevel.Views.ViewModels;

namespace Zenmevel.Core.Menus
{
    /// <summary>
    /// One entry of a saved menu.
    /// </summary>
    public interface IMenuItem
    {
        Guid Id { get; }

        IMenuItem DeepCopy();
    }

    public enum MenuType
    {
        Toolbar,
        Popup,
        Favorites,
        Commands,
        TrayIcon
    }

    /// <summary>
    /// Shows a popup menu built by <see cref="PopupMenuBuilder"/> (Main/PopupMenuPresenter).
    /// </summary>
    public interface IPopupMenuPresenter
    {
        void ShowMenu(PopupMenuItemViewModel root);
    }
}
