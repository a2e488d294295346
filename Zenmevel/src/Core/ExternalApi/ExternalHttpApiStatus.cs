/*
 * Lifecycle states of the external HTTP API, including a failure state.
 */
namespace Zenmevel.Core.ExternalApi
{
    enum ExternalHttpApiStatus
    {
        Disabled,
        Starting,
        Running,
        Stopping,
        Failed
    }
}
