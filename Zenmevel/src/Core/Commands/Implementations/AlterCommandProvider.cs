/*
 * Builds the command that opens the options window on the integration settings for the active
 * application. ConfigureAppCommand takes a plugin id from the context's Parameters and an
 * executable path from Keyword. It looks the id up in the hooked window manager's plugin catalog
 * to choose a display name, then hands id, path and name to an IntegrationOptionsCommand. When
 * run, that command shows the options window and navigates it to IntegrationOptionsViewModel with
 * the id and path as the target.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Zenmevel.Core.Commands.Builtin;
using Zenmevel.Core.HookedWindows;
using Zenmevel.Core.OptionsWindow;
using Zenmevel.Core.Plugins.FileAppPlugin;
using Zenmevel.Core.Utils;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Commands.Implementations
{
    internal class ConfigureAppCommand : IBuiltinCommandHandler
    {
        /// <summary>
        /// Lazy, so the manager is only resolved when a context with a non-empty plugin id is
        /// handled.
        /// </summary>
        private Lazy<HookedWindowManager> _hookedWindowManager;
        private IOptionsWindowPresenter _optionsWindowPresenter;
        public ConfigureAppCommand(Lazy<HookedWindowManager> hookedWindowManager, IOptionsWindowPresenter optionsWindowPresenter)
        {
            _hookedWindowManager = hookedWindowManager;
            _optionsWindowPresenter = optionsWindowPresenter;
        }

        public BuiltinCommandType Type => BuiltinCommandType.ConfigureZenmevelForApp;
        public string DisplayName => Loc.Get(LocKey.Cmd_ConfigZenmevelForApp);

        public PackIconKind Icon => PackIconKind.SettingsButton;

        public ICommandViewModel CreateViewModel(CommandContext activeAppInfo, string arg)
        {
            // Parameters is compared against plugin manifest ids, while Keyword is treated as the
            // executable's full path.
            var targetAppId = activeAppInfo.Parameters;
            var targetExeFullName = activeAppInfo.Keyword;

            string appDisplayName = null;
            if (!string.IsNullOrEmpty(targetAppId))
            {
                var targetPlugin = _hookedWindowManager.Value.PluginCatalog.Plugins.FirstOrDefault(p => p.Manifest.Id == activeAppInfo.Parameters);
                if (targetPlugin != null)
                {
                    // A shared plugin is not tied to this application, so its id is dropped. The
                    // target then falls back to the executable path, and the name comes from its
                    // file name.
                    if (targetPlugin.Plugin.IsSharedAcrossApplications)
                    {
                        targetAppId = null;
                    }
                    else
                    {
                        appDisplayName = targetPlugin.Manifest.DisplayName;
                    }
                }
            }

            // This also covers an id that matches no plugin. For example, an unknown id with path
            // "C:\x\app.exe" keeps the id and takes its name from the path.
            if (appDisplayName == null && targetExeFullName != null)
            {
                appDisplayName = PathUtils.GetDisplayFileName(targetExeFullName);
            }

            // An unknown id with no path still passes this check, leaving appDisplayName null,
            // which string.Format renders as empty text in the title.
            if (string.IsNullOrEmpty(targetAppId) && string.IsNullOrEmpty(targetExeFullName))
                return null;

            return new IntegrationOptionsCommand(appDisplayName, targetAppId, targetExeFullName, _optionsWindowPresenter);
        }
    }

    /// <summary>
    /// Carries the resolved target; the title is formatted once at construction and does not change
    /// afterwards.
    /// </summary>
    internal class IntegrationOptionsCommand : CommandViewModelBase
    {
        private string _typeInternalName;
        private string _targetExeFullName;
        private IOptionsWindowPresenter _presenter;
        private readonly string _title;

        public IntegrationOptionsCommand(string appDisplayName, string targetType, string targetExeFullName, IOptionsWindowPresenter presenter) : base(PackIconKind.SettingsButton)
        {
            _typeInternalName = targetType;
            _targetExeFullName = targetExeFullName;
            _presenter = presenter;

            _title = string.Format(Loc.Get(LocKey.Cmd_ConfigZenmevelForApp_WithName), appDisplayName);
        }

        public override string Title => _title;

        public override Task Execute()
        {
            var optionsWindow = _presenter.ShowOptionsWindow(false, false);
            // Navigation runs after the window is shown, with path and id as the target; Execute
            // finishes synchronously.
            optionsWindow.Navigate(typeof(IntegrationOptionsViewModel), new IntegrationOptionsViewModel.NavigationTarget
            {
                Path = _targetExeFullName,
                TypeInternalName = _typeInternalName,
            });

            return Task.CompletedTask;
        }
    }
}
