/*
 * Events raised with the new title text or the new path text.
 */
using System;

namespace Zenmevel.Core.HookedWindows
{
    internal interface ITextChangeNotifier
    {
        event Action<string> TitleChanged;
        event Action<string> PathChanged;
    }
}
