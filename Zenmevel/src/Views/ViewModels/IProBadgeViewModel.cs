namespace Zenmevel.Views.ViewModels
{
    /// <summary>
    /// Whether this copy is Pro, and the upgrade dialog that Pro-only results and features open.
    /// </summary>
    public interface IProBadgeViewModel
    {
        bool IsPro { get; }

        void ShowUpgradeDialog(string source, bool force);
    }
}
