/*
 * Three display modes, with two aliases. ConfirmLarge shares Compact's value and RefuseTooLarge
 * shares Extended's value, so each pair compares equal.
 */
namespace Zenmevel.Core.FileSearchWindow
{
    internal enum SearchDisplayMode
    {
        Standard,
        Compact,
        Extended,

        ConfirmLarge = Compact,
        RefuseTooLarge = Extended
    }
}
