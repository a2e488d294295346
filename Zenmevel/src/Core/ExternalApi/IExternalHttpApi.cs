/*
 * Contract for starting the external HTTP API on a given port and later stopping it, both
 * asynchronously.
 */
namespace Zenmevel.Core.ExternalApi
{
    using System.Threading.Tasks;

    interface IExternalHttpApi
    {
        bool IsRunning { get; }
        int Port { get; }
        Task StartAsync(int port);
        Task StopAsync();
    }
}
