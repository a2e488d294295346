using System.Reflection;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>The "About" page: the program's version; it edits no settings.</summary>
    public class AboutOptionsViewModel : TopLevelOptionsPageViewModel
    {
        public AboutOptionsViewModel()
            : base(Loc.Get(LocKey.CommonAbout), new PackIcon(PackIconKind.OptionsInfo))
        {
        }

        public string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }
}
