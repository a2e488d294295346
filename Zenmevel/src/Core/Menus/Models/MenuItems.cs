using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Zenmevel.Core.Models;
using Zenmevel.Core.Settings;
using Zenmevel.Localization;

namespace Zenmevel.Core.Menus.Models
{
    /// <summary>A folder in the favourites; a default one shows its DefaultName until the user names it.</summary>
    [Serializable]
    [ExtraJsonInfo(TypeName = "FavoriteFolder")]
    public class FavoriteFolderMenuItem : IMenuItem
    {
        private string name;

        public Guid Id { get; set; } = Guid.NewGuid();

        [JsonIgnore]
        public LocKey? DefaultName { get; set; }

        public string Name
        {
            get => name ?? (DefaultName.HasValue ? Loc.Get(DefaultName.Value) : null);
            set => name = value;
        }

        public string Path { get; set; }

        public IMenuItem DeepCopy()
        {
            return (IMenuItem)MemberwiseClone();
        }
    }

    [Serializable]
    [ExtraJsonInfo(TypeName = "Submenu")]
    public class SubmenuItem : IMenuItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public IconModel Icon { get; set; }

        public List<IMenuItem> Children { get; set; } = new List<IMenuItem>();

        public IMenuItem DeepCopy()
        {
            var copy = (SubmenuItem)MemberwiseClone();
            copy.Children = Children.Select(child => child.DeepCopy()).ToList();
            return copy;
        }
    }

    /// <summary>Stands for all the items of another menu.</summary>
    public class ReferenceMenuItem : IMenuItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public MenuType MenuType { get; set; }

        public IMenuItem DeepCopy()
        {
            return (IMenuItem)MemberwiseClone();
        }
    }

    public enum SpecialMenuItemType
    {
        CurrentlyOpenedFolders,
        FileDialogHistory,
        PopupHistory
    }

    /// <summary>An entry whose items are found when the menu opens.</summary>
    public class SpecialMenuItem : IMenuItem
    {
        public SpecialMenuItem(SpecialMenuItemType type)
        {
            Type = type;
        }

        public Guid Id { get; set; } = Guid.NewGuid();

        public SpecialMenuItemType Type { get; }

        public IMenuItem DeepCopy()
        {
            return (IMenuItem)MemberwiseClone();
        }
    }
}
