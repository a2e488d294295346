using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenmevel.Common;
using Zenmevel.Core.ExternalApi;
using Zenmevel.Core.FileSearch;
using Zenmevel.Core.Search;
using Zenmevel.Core.Settings;

namespace Zenmevel.Tests
{
    // ResponseWriter's status line and header templates are hidden-string tokens, so a response is
    // the token header followed by the JSON body: the tests read the answer from that JSON (its
    // "error" name maps to the status code through HttpApiErrorCodeExtensions) and never from an
    // HTTP status line. Every socket is on 127.0.0.1.
    public class RequestDispatcherTests
    {
        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        internal static async Task<string> SendAsync(int port, string head, byte[] body = null)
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

        internal static JObject Json(string answer) => JObject.Parse(answer.Substring(answer.IndexOf('{')));

        private static Task<HttpApiResult> Echo(HttpRequest request, CancellationToken token) =>
            Task.FromResult(new HttpApiResult(200, new JObject
            {
                ["method"] = request.Method,
                ["path"]   = request.Path,
                ["body"]   = Encoding.UTF8.GetString(request.Body),
                ["json"]   = request.IsJsonContent(),
                ["refuse"] = request.IsCrossOrigin()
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

    // Through the program's own chain: HttpApiServerHost -> RequestDispatcher -> SearchHttpHandler ->
    // SearchHandler over a results source. The route and the type names are hidden-string tokens,
    // so the requests use those tokens (consistent with SearchHttpHandler/SearchHandler).
    public class HttpApiServerTests
    {
        private static readonly string Route  = StringResources.GetString(59405);
        private static readonly string Method = StringResources.GetString(59473);

        private class FakeResults : ISearchResultsSource
        {
            public PathDbSearchParam Param;
            public SearchSessionToken Token;
            public int Offset, Limit;
            public bool Fail;

            public Task<SearchResultsSummary> SearchAsync(PathDbSearchParam param, SearchSessionToken token)
            {
                if (Fail)
                    throw new InvalidOperationException("engine gone");
                Param = param;
                Token = token;
                return Task.FromResult(new SearchResultsSummary { TotalCount = 3 });
            }

            public Task<List<PathDbSearchResult>> GetSearchResults(SearchSessionToken token, int offset, int limit)
            {
                Offset = offset;
                Limit  = limit;
                return Task.FromResult(new List<PathDbSearchResult>
                {
                    new PathDbSearchResult { Path = "/work/invoice.pdf", FileName = "invoice.pdf", Size = 120, CombinedScore = 9, DateModified = new DateTime(2024, 5, 1) },
                    new PathDbSearchResult { Path = "/work/invoices", IsFolder = true, Size = 4096 },
                    new PathDbSearchResult { Path = "/work/old.pdf", IsDeleted = true }
                });
            }
        }

        private static async Task<(HttpApiServerHost Host, int Port)> StartAsync(FakeResults source)
        {
            var host = new HttpApiServerHost(new SearchHandler(source, new FileSearchSettings()));
            int port = RequestDispatcherTests.FreePort();
            await host.StartAsync(port);
            return (host, port);
        }

        private static string Request(string method, string path, string body, string contentType = "application/json", string extra = "") =>
            $"{method} {path} HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Type: {contentType}\r\n{extra}Content-Length: {Encoding.UTF8.GetByteCount(body)}\r\n\r\n{body}";

        [Fact]
        public async Task SearchOverTokenRoute_AnswersPagedResultsFromTheSource_WithoutDeletedItems()
        {
            var source = new FakeResults();
            var (host, port) = await StartAsync(source);
            try
            {
                string body = "{\"query\":\" invoice \",\"limit\":5,\"offset\":2,\"search_in\":[\"/work\"],\"types\":[\"" +
                              StringResources.GetString(40344) + "\"],\"extensions\":[\".PDF\",\"docx\"]}";
                JObject json = RequestDispatcherTests.Json(await RequestDispatcherTests.SendAsync(port, Request(Method, Route, body)));

                Assert.True((bool)json["ok"]);
                Assert.Equal("invoice", (string)json["data"]["query"]);
                Assert.Equal(3, (int)json["data"]["total"]);
                Assert.Equal(2, (int)json["data"]["count"]);
                JToken file = json["data"]["results"][0], folder = json["data"]["results"][1];
                Assert.Equal("invoice.pdf", (string)file["name"]);
                Assert.Equal(StringResources.GetString(39386), (string)file["type"]);
                Assert.Equal(120, (long)file["size_bytes"]);
                Assert.Equal(9, (long)file["score"]);
                Assert.Equal("invoices", (string)folder["name"]);
                Assert.Equal(StringResources.GetString(39381), (string)folder["type"]);
                Assert.Equal(JTokenType.Null, folder["size_bytes"].Type);

                Assert.Equal((2, 5), (source.Offset, source.Limit));
                Assert.Equal(-1, source.Param.MaxResults);
                Assert.Equal(new[] { Path.GetFullPath("/work") }, source.Param.PriorFolders);
                Assert.True(source.Param.OnlySearchInPriorFolders);
                Assert.True(source.Param.SearchFiles);
                Assert.False(source.Param.SearchFolders);
                Assert.Equal("pdf" + StringResources.GetString(39200) + "docx", source.Param.FileExtensions);
            }
            finally
            {
                await host.StopAsync();
            }
        }

        [Fact]
        public async Task SearchOverTokenRoute_AnswersFilesOfAFolderIndexedByFileSearchEngine_ThroughSearchApiAdapter()
        {
            using (var folder = new Engine.IndexedFolder())
            {
                var host = new HttpApiServerHost(new SearchHandler(new SearchApiAdapter(folder.Search), folder.Settings));
                int port = RequestDispatcherTests.FreePort();
                await host.StartAsync(port);
                try
                {
                    string body = "{\"query\":\"report\",\"limit\":2,\"offset\":1,\"search_in\":[" + JsonConvert.ToString(folder.Root) +
                                  "],\"types\":[\"" + StringResources.GetString(40344) + "\"],\"extensions\":[\"TXT\"]}";
                    JObject json = RequestDispatcherTests.Json(await RequestDispatcherTests.SendAsync(port, Request(Method, Route, body)));

                    Assert.True((bool)json["ok"]);
                    Assert.Equal(3, (int)json["data"]["total"]);
                    Assert.Equal(2, (int)json["data"]["count"]);
                    foreach (JToken hit in json["data"]["results"])
                    {
                        Assert.StartsWith(folder.Root, (string)hit["path"]);
                        Assert.Matches("^report[124]\\.txt$", (string)hit["name"]);
                        Assert.Equal(StringResources.GetString(39386), (string)hit["type"]);
                    }
                }
                finally
                {
                    await host.StopAsync();
                }
            }
        }

        [Fact]
        public async Task StartModule_ServesTheApiFromSettings_OverTheRegisteredEngine()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<Zenmevel.Core.Modules.CoreServicesModule>();
            builder.RegisterModule<Zenmevel.Main.MainModule>();
            using (var container = builder.Build())
            {
                Assert.Same(container.Resolve<FileSearchEngine>(), container.Resolve<IEngineTestService>());
                var settings = container.Resolve<ZenmevelSettings>();
                settings.HttpApiEnabled = true;
                settings.HttpApiPort = RequestDispatcherTests.FreePort();
                var service = container.Resolve<ExternalHttpApiService>();
                await service.ApplySettingsAsync();
                try
                {
                    JObject json = RequestDispatcherTests.Json(await RequestDispatcherTests.SendAsync(settings.HttpApiPort, Request(Method, Route, "{\"query\":\"report\"}")));
                    Assert.True((bool)json["ok"]);
                    Assert.Equal(0, (int)json["data"]["total"]); // the engine is not started here
                }
                finally
                {
                    await service.DisableServerAsync();
                }
            }
        }

        [Fact]
        public async Task RefusedWrongRouteMethodMediaBodyAndFailingSource_AnswerTheirErrorCodes_OverTokenRoute()
        {
            var source = new FakeResults();
            var (host, port) = await StartAsync(source);
            try
            {
                async Task<string> Error(string request) =>
                    (string)RequestDispatcherTests.Json(await RequestDispatcherTests.SendAsync(port, request))["error"];

                Assert.Equal("FORBIDDEN", await Error(Request(Method, Route, "{\"query\":\"a\"}", extra: "Origin: http://page.invalid\r\n")));
                Assert.Equal("RESOURCE_NOT_FOUND", await Error(Request(Method, ExternalHttpApiDefaults.SearchPath, "{\"query\":\"a\"}")));
                Assert.Equal("METHOD_NOT_ALLOWED", await Error(Request("GET", Route, "")));
                Assert.Equal("UNSUPPORTED_MEDIA_TYPE", await Error(Request(Method, Route, "{\"query\":\"a\"}", "text/plain")));
                Assert.Equal("REQUEST_VALIDATION_FAILED", await Error(Request(Method, Route, "{\"query\":")));
                Assert.Equal("REQUEST_VALIDATION_FAILED", await Error(Request(Method, Route, "{\"query\":\"a\",\"limit\":101}")));
                Assert.Null(source.Param);

                source.Fail = true;
                Assert.Equal("INTERNAL_ERROR", await Error(Request(Method, Route, "{\"query\":\"a\"}")));
            }
            finally
            {
                await host.StopAsync();
            }
        }

        [Fact]
        public async Task Service_StartsFromSettings_RestartsOnPortChange_StopsWhenDisabled_FailsOnBusyPort()
        {
            var settings = new ZenmevelSettings { HttpApiEnabled = true, HttpApiPort = RequestDispatcherTests.FreePort() };
            var host = new HttpApiServerHost(new SearchHandler(new FakeResults(), new FileSearchSettings()));
            var service = new ExternalHttpApiService(host, settings);

            await service.ApplySettingsAsync();
            Assert.Equal(ExternalHttpApiStatus.Running, service.Status);
            Assert.Equal(settings.HttpApiPort, service.Port);

            int newPort = RequestDispatcherTests.FreePort();
            settings.HttpApiPort = newPort;
            for (int i = 0; i < 100 && service.Port != newPort; i++)
                await Task.Delay(20);
            Assert.Equal(newPort, service.Port);
            Assert.Equal(newPort, host.Port);

            settings.HttpApiEnabled = false;
            for (int i = 0; i < 100 && host.IsRunning; i++)
                await Task.Delay(20);
            Assert.Equal(ExternalHttpApiStatus.Disabled, service.Status);
            Assert.Null(service.Port);

            var busy = new TcpListener(IPAddress.Loopback, 0);
            busy.Start();
            try
            {
                await service.ApplyConfigAsync(true, ((IPEndPoint)busy.LocalEndpoint).Port);
                Assert.Equal(ExternalHttpApiStatus.Failed, service.Status);
                Assert.NotNull(service.ErrorMessage);
                Assert.False(host.IsRunning);
            }
            finally
            {
                busy.Stop();
            }
        }
    }
}
