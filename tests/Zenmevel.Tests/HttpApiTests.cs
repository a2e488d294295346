using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenmevel.Core.ExternalApi;

namespace Zenmevel.Tests
{
    // ResponseWriter's status line and header templates are hidden-string tokens, so a response is
    // the token header followed by the JSON body: the tests read the answer from that JSON (its
    // "error" name maps to the status code through HttpApiErrorCodeExtensions) and never from an
    // HTTP status line. Every socket is on 127.0.0.1.
    public class RequestDispatcherTests
    {
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static async Task<string> SendAsync(int port, string head, byte[] body = null)
        {
            using (var client = new TcpClient())
            {
                await client.ConnectAsync(IPAddress.Loopback, port);
                NetworkStream stream = client.GetStream();
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                await stream.WriteAsync(headBytes, 0, headBytes.Length);
                if (body != null)
                    await stream.WriteAsync(body, 0, body.Length);
                var answer = new MemoryStream();
                await stream.CopyToAsync(answer);
                return Encoding.UTF8.GetString(answer.ToArray());
            }
        }

        private static string Post(string body, string extraHeaders = "") =>
            $"POST {ExternalHttpApiDefaults.SearchPath}?x=1 HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Type: application/json\r\n" +
            $"{extraHeaders}Content-Length: {Encoding.UTF8.GetByteCount(body)}\r\n\r\n{body}";

        private static JObject Json(string answer) => JObject.Parse(answer.Substring(answer.IndexOf('{')));

        private static Task<HttpApiResult> Echo(HttpRequest request, CancellationToken token) =>
            Task.FromResult(new HttpApiResult(200, new JObject
            {
                ["method"] = request.qnn,
                ["path"]   = request.Path,
                ["body"]   = Encoding.UTF8.GetString(request.Body),
                ["json"]   = request.mlp(),
                ["refuse"] = request.mlo()
            }.ToString()));

        [Fact]
        public async Task PostOverSocket_ReachesHandlerWithMethodPathBody_AndAnswerFollowsTokenHeaders()
        {
            int port = FreePort();
            var dispatcher = new RequestDispatcher(Echo, HttpApiLimits.WorkerCount);
            await dispatcher.StartAsync(port);
            try
            {
                string answer = await SendAsync(port, Post("{\"query\":\"invoice\"}"));

                Assert.StartsWith(StringResources.GetString(59874), answer);
                JObject json = Json(answer);
                Assert.Equal("POST", (string)json["method"]);
                Assert.Equal(ExternalHttpApiDefaults.SearchPath, (string)json["path"]);
                Assert.Equal("{\"query\":\"invoice\"}", (string)json["body"]);
                Assert.True((bool)json["json"]);
                Assert.False((bool)json["refuse"]);

                JObject browser = Json(await SendAsync(port, Post("{}", "Origin: http://example.invalid\r\nContent-Type: text/plain\r\n")));
                Assert.False((bool)browser["json"]);
                Assert.True((bool)browser["refuse"]);
            }
            finally
            {
                await dispatcher.StopAsync();
            }
        }

        [Fact]
        public async Task OverSizeBodyAndMalformedRequests_AnsweredFromTheDispatcher_ByErrorNameInJson()
        {
            int port = FreePort();
            int handled = 0;
            var dispatcher = new RequestDispatcher((r, t) => { Interlocked.Increment(ref handled); return Echo(r, t); }, 2);
            await dispatcher.StartAsync(port);
            try
            {
                var body = new byte[HttpApiLimits.MaxRequestSize + 1];
                string head = $"POST {ExternalHttpApiDefaults.SearchPath} HTTP/1.1\r\nContent-Type: application/json\r\nContent-Length: {body.Length}\r\n\r\n";
                JObject tooLarge = Json(await SendAsync(port, head, body));
                Assert.Equal(nameof(HttpApiErrorCode.REQUEST_TOO_LARGE), (string)tooLarge["error"]);
                Assert.Equal(413, HttpApiErrorCode.REQUEST_TOO_LARGE.ToHttpStatusCode());

                JObject badLength = Json(await SendAsync(port, "POST / HTTP/1.1\r\nContent-Length: ten\r\n\r\n"));
                Assert.Equal(nameof(HttpApiErrorCode.REQUEST_VALIDATION_FAILED), (string)badLength["error"]);
                JObject badLine = Json(await SendAsync(port, "GARBAGE\r\n\r\n"));
                Assert.Equal(nameof(HttpApiErrorCode.REQUEST_VALIDATION_FAILED), (string)badLine["error"]);
                Assert.Equal(0, handled);
            }
            finally
            {
                await dispatcher.StopAsync();
            }
        }

        [Fact]
        public async Task MoreRequestsThanWorkers_AnswerTooManyRequests_AndStopInterruptsWithUnavailable()
        {
            int port = FreePort();
            var entered = new TaskCompletionSource<bool>();
            var dispatcher = new RequestDispatcher(async (request, token) =>
            {
                entered.TrySetResult(true);
                await Task.Delay(Timeout.Infinite, token);
                return new HttpApiResult(200, "{}");
            }, 1);
            await dispatcher.StartAsync(port);

            Task<string> blocked = SendAsync(port, Post("{}"));
            await entered.Task;
            Assert.Equal(1, dispatcher.RequestCount);

            JObject busy = Json(await SendAsync(port, Post("{}")));
            Assert.Equal(nameof(HttpApiErrorCode.TOO_MANY_REQUESTS), (string)busy["error"]);

            await dispatcher.StopAsync();
            JObject interrupted = Json(await blocked);
            Assert.Equal(nameof(HttpApiErrorCode.SEARCH_UNAVAILABLE), (string)interrupted["error"]);
            Assert.False(dispatcher.IsRunning);
            Assert.Equal(0, dispatcher.RequestCount);
            await Assert.ThrowsAnyAsync<SocketException>(() => new TcpClient().ConnectAsync(IPAddress.Loopback, port));

            // The service restarts on a changed port by stop + start; a port in use fails the start.
            await dispatcher.StartAsync(port);
            var second = new RequestDispatcher(Echo, 1);
            await Assert.ThrowsAnyAsync<SocketException>(() => second.StartAsync(port));
            Assert.False(second.IsRunning);
            await dispatcher.StopAsync();
        }

        [Fact]
        public void DocumentationForOptionsDialog_NamesTheEndpointOnThePort()
        {
            string doc = HttpApiDocumentationBuilder.Build(40123);

            Assert.Contains(ExternalHttpApiDefaults.GetSearchEndpoint(40123), doc);
            Assert.DoesNotContain("{{", doc);
        }
    }
}
