namespace Zenmevel.Core.Launcher
{
    /// <summary>
    /// The launcher's footer and its upgrade prompt, as CoreServicesModule registers them. Nothing
    /// in the program reads them yet, so they hold no behaviour.
    /// </summary>
    public class LauncherFooterViewModel
    {
    }

    public class LauncherFooterUpgradeViewModel
    {
    }
}
