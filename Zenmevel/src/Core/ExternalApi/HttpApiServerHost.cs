/*
 * Adapts a RequestDispatcher to IExternalHttpApi. The SearchHandler is wrapped in a
 * SearchHttpHandler, whose HandleSearchAsync is passed to the dispatcher along with 8. Running
 * state and request count are read straight from the dispatcher.
 */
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

    public int Port { get; private set; }

    public async Task StartAsync(int port)
    {
        await _dispatcher.StartAsync(port);
        // Port is recorded only after the dispatcher has started, and StopAsync leaves it at its
        // last value.
        Port = port;
    }

    public Task StopAsync() => _dispatcher.StopAsync();
}
