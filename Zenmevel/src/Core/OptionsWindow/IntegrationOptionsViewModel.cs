using System.Collections.ObjectModel;
using System.Linq;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.Utils;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.OptionsWindow
{
    /// <summary>
    /// The "Integration" section (<see cref="AppConfigSettings"/>): what the program does in each
    /// file manager it hooks, by plug-in (type configs, keyed by the plug-in's id) and by program
    /// path (path configs, keyed by the lower-case path). Edited as copies until Apply.
    /// </summary>
    public class IntegrationOptionsViewModel : TopLevelOptionsPageViewModel
    {
        private readonly AppConfigSettings _settings;

        internal IntegrationOptionsViewModel(AppConfigSettings settings, PluginLoader plugins)
            : base(Loc.Get(LocKey.OptionsIntegration), new PackIcon(PackIconKind.WindowsExplorer))
        {
            _settings = settings;
            Apps = new ObservableCollection<AppItem>(plugins.Plugins.Select(p => TypeItem(p.Manifest.Id, p.Manifest.DisplayName)));
            foreach (var type in settings.TypeConfigs.Data.Keys.Where(k => Apps.All(a => a.TypeInternalName != k)))
                Apps.Add(TypeItem(type, type));
            foreach (var pair in settings.PathConfigs.Data)
                Apps.Add(new AppItem { Name = PathUtils.GetDisplayFileName(pair.Key), Path = pair.Key, Config = pair.Value.Copy() });
            SelectedApp = Apps.FirstOrDefault();
        }

        public ObservableCollection<AppItem> Apps { get; }

        public AppItem SelectedApp { get; set; }

        private AppItem TypeItem(string type, string name) => new AppItem
        {
            Name = name,
            TypeInternalName = type,
            Config = _settings.TypeConfigs.Data.TryGetValue(type, out var config) ? config.Copy() : new AppConfig(),
        };

        /// <summary>Selects the program a <see cref="NavigationTarget"/> names: its path's entry, made from its plug-in's settings when it has none yet, else its plug-in's.</summary>
        public override void NavigateTo(object target)
        {
            if (!(target is NavigationTarget navigation)) return;
            AppItem app;
            if (!string.IsNullOrEmpty(navigation.Path))
            {
                var path = navigation.Path.ToLowerInvariant();
                app = Apps.FirstOrDefault(a => a.Path == path);
                if (app == null)
                {
                    var typeApp = Apps.FirstOrDefault(a => a.Path == null && a.TypeInternalName == navigation.TypeInternalName);
                    app = new AppItem
                    {
                        Name = PathUtils.GetDisplayFileName(navigation.Path),
                        Path = path,
                        Config = typeApp?.Config.Copy() ?? new AppConfig(),
                    };
                    Apps.Add(app);
                }
            }
            else
            {
                app = Apps.FirstOrDefault(a => a.Path == null && a.TypeInternalName == navigation.TypeInternalName);
                if (app == null) return;
            }
            SelectedApp = app;
        }

        public override void Apply(bool closeOptionsWindow)
        {
            foreach (var app in Apps)
            {
                if (app.Path != null)
                    _settings.PathConfigs.Data[app.Path] = app.Config.Copy();
                else
                    _settings.TypeConfigs.Data[app.TypeInternalName] = app.Config.Copy();
            }
        }

        /// <summary>A hooked program's settings: by plug-in when Path is null, else by program path.</summary>
        public class AppItem
        {
            public string Name { get; set; }

            public string TypeInternalName { get; set; }

            public string Path { get; set; }

            public AppConfig Config { get; set; }
        }

        /// <summary>The program the page opens at (AlterCommandProvider): a program path and/or a plug-in id.</summary>
        public class NavigationTarget
        {
            public string Path { get; set; }

            public string TypeInternalName { get; set; }
        }
    }
}
