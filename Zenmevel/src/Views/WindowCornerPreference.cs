/*
 * Four corner styles a window may request.
 */
namespace Zenmevel.Views
{
    public enum WindowCornerPreference
    {
        Default,
        DoNotRound,
        Round,
        RoundSmall
    }
}
