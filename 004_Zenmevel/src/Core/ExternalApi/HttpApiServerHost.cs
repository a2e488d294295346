#nullable enable
using System.Threading.Tasks;

namespace Zenmevel.Core.ExternalApi;

internal class HttpApiServerHost : IExternalHttpApi
{
    private readonly RequestDispatcher _dispatcher;

    public HttpApiServerHost(SearchHandler searchHandler)
    {
        var handler = new SearchHttpHandler(searchHandler);
        _dispatcher = new RequestDispatcher(handler.HandleSearchAsync, 8);
    }

    public bool IsRunning => _dispatcher.IsRunning;

    public int RequestCount => _dispatcher.RequestCount;

    public Task StartAsync(int port) => _dispatcher.StartAsync(port);

    public Task StopAsync() => _dispatcher.StopAsync();
}
