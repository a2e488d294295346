using System.ComponentModel;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>
    /// A page of the options window, listed on its left with its title and icon. A page copies
    /// the values of its settings section when it is made and writes them back in Apply, so
    /// closing the window without applying leaves the settings as they were.
    /// </summary>
    public abstract class TopLevelOptionsPageViewModel : INotifyPropertyChanged
    {
        protected TopLevelOptionsPageViewModel(string title, IIcon icon)
        {
            Title = title;
            Icon = icon;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get; }

        public IIcon Icon { get; }

        /// <summary>Writes the page's values into its settings section.</summary>
        public virtual void Apply(bool closeOptionsWindow)
        {
        }

        /// <summary>Shows the part of the page that <paramref name="target"/> names.</summary>
        public virtual void NavigateTo(object target)
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
