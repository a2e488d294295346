using NLog;
using Zenmevel.Core.Settings;
using Zenmevel.Views.ViewModels;

namespace Zenmevel.Core.Pro
{
    /// <summary>
    /// The Pro state: Pro while the licence in the settings passes LicenseChecker.
    /// </summary>
    internal class ProService : IProBadgeViewModel
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly ZenmevelSettings settings;

        internal ProService(ZenmevelSettings settings)
        {
            this.settings = settings;
        }

        public bool IsPro => !string.IsNullOrEmpty(settings.Zenmevel5LicenseKey)
                             && !string.IsNullOrEmpty(settings.Zenmevel5LicenseEmail)
                             && LicenseChecker.CheckLicense(settings.Zenmevel5LicenseKey, settings.Zenmevel5LicenseEmail);

        /// <summary>
        /// The upgrade (purchase) dialog is a billing surface that is not rebuilt: the request is
        /// logged with the place it came from.
        /// </summary>
        public void ShowUpgradeDialog(string source, bool force)
        {
            if (IsPro && !force)
            {
                return;
            }
            Logger.Info("Upgrade dialog requested from " + source);
        }
    }
}
