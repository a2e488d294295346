using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Zenmevel.Common;
using Zenmevel.Core;
using Zenmevel.Views.Icons;

namespace Zenmevel.Views.ViewModels
{
    /// <summary>An entry of a popup menu: a command, a submenu, a header, a separator or a placeholder that loads entries.</summary>
    public interface IPopupMenuItemViewModel : INotifyPropertyChanged
    {
    }

    public abstract class PopupMenuItemViewModelBase : IPopupMenuItemViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// A menu entry with a title and an icon that runs <see cref="Execute"/> when chosen, and a
    /// submenu when it has children; a submenu's loading entries start loading when it opens.
    /// </summary>
    public class PopupMenuItemViewModel : PopupMenuItemViewModelBase
    {
        private bool isSubmenuOpen;

        public PopupMenuItemViewModel()
        {
            Command = new RelayCommand(() => Execute());
        }

        public string Title { get; set; }

        public LazyNotifyTask<IIcon> Icon { get; set; }

        public ObservableCollection<IPopupMenuItemViewModel> Children { get; } = new ObservableCollection<IPopupMenuItemViewModel>();

        public ICommand Command { get; }

        public bool IsSubmenuOpen
        {
            get => isSubmenuOpen;
            set
            {
                isSubmenuOpen = value;
                if (value)
                {
                    foreach (var loading in Children.OfType<PopupMenuLoadingItem>().ToList())
                    {
                        loading.Load();
                    }
                }
            }
        }

        public virtual Task Execute()
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Stands in its parent's submenu until its items are loaded, then gives its place to them.
    /// </summary>
    public abstract class PopupMenuLoadingItem : PopupMenuItemViewModelBase
    {
        private readonly PopupMenuItemViewModel parent;
        private Task loading;

        protected PopupMenuLoadingItem(PopupMenuItemViewModel parent, bool loadNow)
        {
            this.parent = parent;
            if (loadNow)
            {
                Load();
            }
        }

        public Task Load()
        {
            return loading ??= LoadIntoParent();
        }

        protected abstract Task<IList<IPopupMenuItemViewModel>> LoadItems();

        private async Task LoadIntoParent()
        {
            var items = await LoadItems();
            var index = parent.Children.IndexOf(this);
            if (index < 0)
            {
                return;
            }

            parent.Children.RemoveAt(index);
            foreach (var item in items ?? new List<IPopupMenuItemViewModel>())
            {
                parent.Children.Insert(index++, item);
            }
        }
    }

    /// <summary>A group title with an optional button beside it.</summary>
    public class PopupMenuGroupHeader : PopupMenuItemViewModelBase
    {
        public string Title { get; set; }

        public IIcon CommandIcon { get; set; }

        public ICommand Command { get; set; }
    }
}
