namespace Zenmevel.Core.AutoUpdate
{
    /// <summary>
    /// Registered by CoreServicesModule; no file calls a member of it, so it holds none.
    /// </summary>
    internal class AutoUpdater
    {
    }
}
