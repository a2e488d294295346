/*
 * Four result states for GetyCli calls, from Ok to Failed.
 */
namespace Zenmevel.Core.Gety
{
    public enum GetyCliStatus
    {
        Ok,
        NotRunning,
        QuotaExceeded,
        Failed
    }
}
