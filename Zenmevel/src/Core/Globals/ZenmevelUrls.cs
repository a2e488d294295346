using System;

namespace Zenmevel.Core.Globals
{
    public static class ZenmevelUrls
    {
        public const string GetyLandingPage = "https://gety.ai/";

        // The landing page of the Gety hand-off; the source follows the deep links' "zenmevel_" convention.
        public static string GetGetyHandoffLandingUrl(string trigger, string variant)
        {
            var url = GetyLandingPage + "?source=zenmevel_" + Uri.EscapeDataString(trigger ?? string.Empty);
            return string.IsNullOrEmpty(variant) ? url : url + "&variant=" + Uri.EscapeDataString(variant);
        }
    }
}
