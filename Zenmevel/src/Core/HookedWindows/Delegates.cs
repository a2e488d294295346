/*
 * Delegate that supplies a window title asynchronously.
 */
using System.Threading.Tasks;

namespace Zenmevel.Core.HookedWindows
{
    delegate Task<string> WindowTitleProvider();
}
