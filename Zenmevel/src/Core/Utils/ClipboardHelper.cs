/*
 * Puts a string on the WPF clipboard through one static helper.
 */
using System.Windows;

namespace Zenmevel.Core.Utils;

internal class ClipboardHelper
{
    public static void SetText(string t)
    {
        Clipboard.SetDataObject(t);
    }
}
