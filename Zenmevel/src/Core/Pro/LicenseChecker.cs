/*
 * Plain stand-in for the licence verification. Its data (how a valid key is told from the name
 * and email it was issued for) is not in the repo and is not rebuilt, so every key is refused and
 * no key exists that passes.
 */
namespace Zenmevel.Core.Pro
{
    internal static class LicenseChecker
    {
        public static bool CheckLicense(string key, string email) => false;
    }
}
