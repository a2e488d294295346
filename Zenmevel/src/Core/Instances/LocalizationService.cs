namespace Zenmevel.Core.Instances
{
    /// <summary>
    /// Keys of the program's texts read through LocalizationService. The table behind them is not
    /// in the repo.
    /// </summary>
    internal enum LocalizationKeys
    {
        crx,
    }

    /// <summary>
    /// Like StringResources, answers with a stable token made from the key alone.
    /// </summary>
    internal static class LocalizationService
    {
        public static string Get(LocalizationKeys key) => key.ToString();
    }
}
