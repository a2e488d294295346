/*
 * Contract for objects that need a setup step that is awaited.
 */
using System.Threading.Tasks;

namespace Zenmevel.Core.HookedWindows
{
    internal interface IAsyncInitializer
    {
        Task InitializeAsync();
    }
}
