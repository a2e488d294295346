using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Zenmevel.Core.Menus;
using Zenmevel.Core.Menus.Models;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>
    /// The favourites of the "Menu" section (<see cref="MenuSettings"/>): folders, submenus and
    /// separators, edited as copies; added and removed items are staged until Apply.
    /// </summary>
    public class FavoritesOptionsViewModel : TopLevelOptionsPageViewModel, IStagedOptionsItemRemover
    {
        private readonly MenuSettings _settings;

        internal FavoritesOptionsViewModel(MenuSettings settings)
            : base(Loc.Get(LocKey.Favorites), new PackIcon(PackIconKind.StarOutline))
        {
            _settings = settings;
            Favorites = new ObservableCollection<IMenuItem>(settings.FavoriteItems.Items.Select(item => item.DeepCopy()));
            AddFolderCommand = new RelayCommand(() => Add(new FavoriteFolderMenuItem()));
            AddSeparatorCommand = new RelayCommand(() => Add(new SeparatorMenuItem { Id = System.Guid.NewGuid() }));
        }

        public ObservableCollection<IMenuItem> Favorites { get; }

        public IMenuItem SelectedItem { get; set; }

        public ICommand AddFolderCommand { get; }

        public ICommand AddSeparatorCommand { get; }

        private void Add(IMenuItem item)
        {
            Favorites.Add(item);
            SelectedItem = item;
        }

        public void RemoveSelectedItem()
        {
            if (SelectedItem == null) return;
            Favorites.Remove(SelectedItem);
            SelectedItem = null;
        }

        public override void Apply(bool closeOptionsWindow)
        {
            _settings.FavoriteItems.Items.Clear();
            _settings.FavoriteItems.Items.AddRange(Favorites.Select(item => item.DeepCopy()));
            _settings.RaiseChanged();
        }
    }
}
