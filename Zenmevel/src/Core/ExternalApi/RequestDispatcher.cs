using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;

namespace Zenmevel.Core.ExternalApi;

/// <summary>
/// 本地接口的 TCP 服务器：只监听 127.0.0.1，每个连接读一个请求（请求行、请求头、按 Content-Length 的主体，
/// 不支持 chunked 与 keep-alive），交给处理函数，经 <see cref="ResponseWriter"/> 写回后关闭连接。
/// 超出 <see cref="HttpApiLimits.MaxRequestSize"/> 答 413，同时处理的请求超过工作数答 429，停止时被中断的请求答 503。
/// </summary>
internal class RequestDispatcher
{
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    private static readonly byte[] HeaderEnd = { 13, 10, 13, 10 };

    private readonly Func<HttpRequest, CancellationToken, Task<HttpApiResult>> _handler;
    private readonly int _workerCount;
    private readonly ResponseWriter _writer = new ResponseWriter();
    private readonly HashSet<Task> _connections = new HashSet<Task>();

    private TcpListener? _listener;
    private CancellationTokenSource? _stop;
    private Task? _acceptLoop;
    private int _activeRequests;

    public RequestDispatcher(Func<HttpRequest, CancellationToken, Task<HttpApiResult>> handler, int workerCount)
    {
        _handler     = handler;
        _workerCount = workerCount;
    }

    public bool IsRunning => _listener != null;

    /// <summary>正在处理的请求数。</summary>
    public int RequestCount => Volatile.Read(ref _activeRequests);

    /// <summary>在环路地址的端口上开始监听；端口被占用时抛出 <see cref="SocketException"/>。</summary>
    public Task StartAsync(int port)
    {
        if (_listener != null)
            throw new InvalidOperationException("The HTTP API server is already running.");

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();

        _stop       = new CancellationTokenSource();
        _listener   = listener;
        _acceptLoop = AcceptLoopAsync(listener, _stop.Token);
        return Task.CompletedTask;
    }

    /// <summary>停止监听，取消处理中的请求并等它们答完。</summary>
    public async Task StopAsync()
    {
        TcpListener? listener = _listener;
        if (listener == null)
            return;

        _stop!.Cancel();
        listener.Stop();
        await _acceptLoop!;

        Task[] connections;
        lock (_connections)
            connections = _connections.ToArray();
        await Task.WhenAll(connections);

        _stop.Dispose();
        _stop     = null;
        _listener = null;
    }

    private async Task AcceptLoopAsync(TcpListener listener, CancellationToken stopToken)
    {
        while (!stopToken.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync();
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is SocketException || ex is InvalidOperationException)
            {
                if (!stopToken.IsCancellationRequested)
                    _logger.Warn(ex, "External HTTP API stopped accepting connections.");
                return;
            }

            Task connection = ServeConnectionAsync(client, stopToken);
            lock (_connections)
                _connections.Add(connection);
            _ = connection.ContinueWith(t =>
            {
                lock (_connections)
                    _connections.Remove(t);
            }, TaskScheduler.Default);
        }
    }

    private async Task ServeConnectionAsync(TcpClient client, CancellationToken stopToken)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                HttpApiResult result;
                HttpRequest? request;

                // 读请求时的阻塞读不认取消令牌，停止时直接关连接。
                using (stopToken.Register(client.Close))
                    (request, result) = await ReadRequestAsync(stream);

                if (request == null && result == null)
                    return;

                if (request != null)
                    result = await HandleAsync(request, stopToken);

                await _writer.WriteResponseAsync(stream, result!, CancellationToken.None);

                if (result!.StatusCode == HttpApiErrorCode.REQUEST_TOO_LARGE.ToHttpStatusCode())
                {
                    // 把客户端仍在发送的主体读掉，使其能收到 413 而不是连接被重置。
                    client.Client.Shutdown(SocketShutdown.Send);
                    using (stopToken.Register(client.Close))
                        await DrainAsync(stream);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
            {
                // 客户端断开或服务停止。
            }
            catch (Exception ex)
            {
                _logger.Warn(ex, "External HTTP API connection failed.");
            }
        }
    }

    private async Task<HttpApiResult> HandleAsync(HttpRequest request, CancellationToken stopToken)
    {
        if (stopToken.IsCancellationRequested)
            return ShuttingDown();

        if (Interlocked.Increment(ref _activeRequests) > _workerCount)
        {
            Interlocked.Decrement(ref _activeRequests);
            return Error(HttpApiErrorCode.TOO_MANY_REQUESTS, "Too many concurrent API requests.");
        }

        try
        {
            HttpApiResult result = await _handler(request, stopToken);
            return stopToken.IsCancellationRequested ? ShuttingDown() : result;
        }
        catch (Exception) when (stopToken.IsCancellationRequested)
        {
            return ShuttingDown();
        }
        catch (Exception ex)
        {
            _logger.Warn(ex, "External HTTP API handler failed.");
            return Error(HttpApiErrorCode.INTERNAL_ERROR, "An unexpected error occurred.");
        }
        finally
        {
            Interlocked.Decrement(ref _activeRequests);
        }
    }

    /// <summary>
    /// 读一个请求。连接在请求读完前关闭时两者皆为 null；请求有误时只返回错误结果。
    /// </summary>
    private static async Task<(HttpRequest? Request, HttpApiResult? Error)> ReadRequestAsync(Stream stream)
    {
        var buffer   = new byte[HttpApiLimits.ReadBufferSize];
        var received = new MemoryStream();
        int headerLength;
        while ((headerLength = IndexOf(received.GetBuffer(), (int)received.Length, HeaderEnd)) < 0)
        {
            if (received.Length > HttpApiLimits.MaxRequestSize)
                return (null, TooLarge());

            int read = await stream.ReadAsync(buffer, 0, buffer.Length);
            if (read == 0)
                return (null, null);
            received.Write(buffer, 0, read);
        }

        string[] lines = Encoding.ASCII.GetString(received.GetBuffer(), 0, headerLength).Split(new[] { "\r\n" }, StringSplitOptions.None);
        string[] requestLine = lines[0].Split(' ');
        if (requestLine.Length != 3 || requestLine[0].Length == 0 || requestLine[1].Length == 0)
            return (null, BadRequest("Malformed request line."));

        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (string line in lines.Skip(1))
        {
            int colon = line.IndexOf(':');
            if (colon <= 0)
                return (null, BadRequest("Malformed request header."));
            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
        }

        long contentLength = 0;
        if (headers.TryGetValue("Content-Length", out string? lengthText)
            && !long.TryParse(lengthText, NumberStyles.None, CultureInfo.InvariantCulture, out contentLength))
            return (null, BadRequest("Invalid Content-Length."));
        if (contentLength > HttpApiLimits.MaxRequestSize)
            return (null, TooLarge());

        var body = new byte[contentLength];
        int bodyStart = headerLength + HeaderEnd.Length;
        int filled = (int)Math.Min(contentLength, received.Length - bodyStart);
        Array.Copy(received.GetBuffer(), bodyStart, body, 0, filled);
        while (filled < body.Length)
        {
            int read = await stream.ReadAsync(body, filled, body.Length - filled);
            if (read == 0)
                return (null, null);
            filled += read;
        }

        string target = requestLine[1];
        int query = target.IndexOf('?');
        string path = query < 0 ? target : target.Substring(0, query);
        return (new HttpRequest(requestLine[0], path, headers, body), null);
    }

    private static async Task DrainAsync(Stream stream)
    {
        var buffer = new byte[HttpApiLimits.ReadBufferSize];
        while (await stream.ReadAsync(buffer, 0, buffer.Length) > 0)
        {
        }
    }

    private static int IndexOf(byte[] data, int length, byte[] pattern)
    {
        for (int i = 0; i + pattern.Length <= length; i++)
        {
            int j = 0;
            while (j < pattern.Length && data[i + j] == pattern[j])
                j++;
            if (j == pattern.Length)
                return i;
        }
        return -1;
    }

    private static HttpApiResult TooLarge() =>
        Error(HttpApiErrorCode.REQUEST_TOO_LARGE, "The request body is too large.");

    private static HttpApiResult BadRequest(string message) =>
        Error(HttpApiErrorCode.REQUEST_VALIDATION_FAILED, message);

    private static HttpApiResult ShuttingDown() =>
        Error(HttpApiErrorCode.SEARCH_UNAVAILABLE, "The API is shutting down.");

    private static HttpApiResult Error(HttpApiErrorCode code, string message) =>
        new HttpApiResult(code.ToHttpStatusCode(), JsonConvert.SerializeObject(HttpApiResponse<object>.Fail(code, message)));
}
