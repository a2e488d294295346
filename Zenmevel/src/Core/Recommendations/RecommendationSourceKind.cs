/*
 * Four kinds of origin that a recommendation can come from.
 */
namespace Zenmevel.Core.Recommendations
{
    internal enum RecommendationSourceKind
    {
        DirectoryRecent,
        DialogHistory,
        ZenmevelHistory,
        WindowsRecent
    }
}
