using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Zenmevel.Core.WebSearch;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>
    /// The "WebSearch" section (<see cref="WebSearchSettings"/>): the websites searched by
    /// keyword, edited as copies; added and removed websites are staged until Apply.
    /// </summary>
    public class WebSearchOptionsViewModel : TopLevelOptionsPageViewModel, IStagedOptionsItemRemover
    {
        private readonly WebSearchSettings _settings;

        internal WebSearchOptionsViewModel(WebSearchSettings settings)
            : base(Loc.Get(LocKey.OptionsWebSearch), new PackIcon(PackIconKind.Geography))
        {
            _settings = settings;
            Websites = new ObservableCollection<WebsiteItem>(settings.Websites.Select(Copy));
            AddWebsiteCommand = new RelayCommand(AddWebsite);
        }

        public ObservableCollection<WebsiteItem> Websites { get; }

        public WebsiteItem SelectedWebsite { get; set; }

        public ICommand AddWebsiteCommand { get; }

        private void AddWebsite()
        {
            var website = new WebsiteItem();
            Websites.Add(website);
            SelectedWebsite = website;
        }

        public void RemoveSelectedItem()
        {
            if (SelectedWebsite == null) return;
            Websites.Remove(SelectedWebsite);
            SelectedWebsite = null;
        }

        public override void Apply(bool closeOptionsWindow)
        {
            _settings.Websites.Clear();
            _settings.Websites.AddRange(Websites.Select(Copy));
        }

        private static WebsiteItem Copy(WebsiteItem w) => new WebsiteItem
        {
            Id = w.Id, Enabled = w.Enabled, Keyword = w.Keyword, Title = w.Title, Url = w.Url,
            SuggestionProvider = w.SuggestionProvider, SuggestionUrl = w.SuggestionUrl, Icon = w.Icon,
        };
    }
}
