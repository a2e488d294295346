/*
 * Doubles underscores so WPF menu headers show them literally instead of as access-key markers.
 */
namespace Zenmevel.Views.Utils
{
    public class MenuUtils
    {
        public static string Escape(string header)
        {
            return header.Replace("_", "__");
        }
    }
}
