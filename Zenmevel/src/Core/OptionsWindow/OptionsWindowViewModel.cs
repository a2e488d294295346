using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Zenmevel.Core.Settings;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>
    /// The options window: its pages, the selected one, and Apply/OK/Cancel. Apply has every page
    /// write its section and saves the settings file; Cancel closes without writing.
    /// </summary>
    public class OptionsWindowViewModel : INotifyPropertyChanged
    {
        private readonly SettingsFileManager _settingsFileManager;
        private TopLevelOptionsPageViewModel _selectedPage;

        internal OptionsWindowViewModel(IEnumerable<TopLevelOptionsPageViewModel> pages, SettingsFileManager settingsFileManager)
        {
            _settingsFileManager = settingsFileManager;
            Pages = pages.ToList();
            _selectedPage = Pages.FirstOrDefault();
            ApplyCommand = new RelayCommand(() => Apply(false));
            OkCommand = new RelayCommand(() => Apply(true));
            CancelCommand = new RelayCommand(Close);
        }

        /// <summary>Asks the view to close.</summary>
        public event Action CloseRequested;

        /// <summary>Asks the view to come to the front.</summary>
        public event Action ActivateRequested;

        /// <summary>Raised by the view once it has closed.</summary>
        public event Action Closed;

        public event PropertyChangedEventHandler PropertyChanged;

        public IReadOnlyList<TopLevelOptionsPageViewModel> Pages { get; }

        public TopLevelOptionsPageViewModel SelectedPage
        {
            get => _selectedPage;
            set
            {
                if (_selectedPage == value) return;
                _selectedPage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedPage)));
            }
        }

        public ICommand ApplyCommand { get; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        public void Apply(bool closeOptionsWindow)
        {
            foreach (var page in Pages)
                page.Apply(closeOptionsWindow);
            _settingsFileManager.Save();
            if (closeOptionsWindow)
                Close();
        }

        public void Close() => CloseRequested?.Invoke();

        public void Activate() => ActivateRequested?.Invoke();

        /// <summary>Selects the page of type <paramref name="pageType"/> and shows <paramref name="target"/> on it.</summary>
        public void Navigate(Type pageType, object target)
        {
            var page = Pages.FirstOrDefault(pageType.IsInstanceOfType);
            if (page == null) return;
            SelectedPage = page;
            page.NavigateTo(target);
        }

        public void OnClosed() => Closed?.Invoke();
    }
}
