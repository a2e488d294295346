/*
 * Wraps two hook-related calls and takes native-sized handles and parameters as nint.
 */
namespace Zenmevel.Core.Hook
{
    interface IWindowHookApi
    {
        nint CallNextHook(nint hhk, uint nCode, nint wParam, nint lParam);
        bool PostHookMessage(nint hWnd, uint msg, nint wParam, nint lParam);
    }
}
