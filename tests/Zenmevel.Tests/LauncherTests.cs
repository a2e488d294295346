using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Zenmevel.Core.WebSearch;

namespace Zenmevel.Tests
{
    public class WebSuggestionTests
    {
        // A suggestion server on 127.0.0.1 that answers "q" with two suggestions, or fails with 500.
        private sealed class SuggestionServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly List<string> Queries = new List<string>();
            public string Prefix { get; }

            public SuggestionServer(bool fail = false)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Prefix = $"http://127.0.0.1:{port}/";
                _listener.Prefixes.Add(Prefix);
                _listener.Start();
                Task.Run(() =>
                {
                    while (_listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = _listener.GetContext(); } catch { return; }
                        var q = context.Request.QueryString["q"];
                        lock (Queries) Queries.Add(q);
                        var body = Encoding.UTF8.GetBytes(fail ? "oops" : $"[\"{q}\",[\"{q} one\",\"{q} two\"]]");
                        context.Response.StatusCode = fail ? 500 : 200;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });
            }

            public void Dispose() => _listener.Close();
        }

        [Fact]
        public async Task Suggestions_ComeFromTheWebsitesSuggestionUrl()
        {
            using (var server = new SuggestionServer())
            {
                var suggester = new CustomWebsiteSuggester(server.Prefix + "complete?q={query}");
                var suggestions = await suggester.GetSuggestionsAsync("red fox", CancellationToken.None);
                Assert.Equal(new[] { "red fox one", "red fox two" }, suggestions);
                Assert.Equal(new[] { "red fox" }, server.Queries);
            }
        }

        [Fact]
        public async Task FailingSuggestionServer_GivesNoSuggestions()
        {
            using (var server = new SuggestionServer(fail: true))
            {
                var suggester = new CustomWebsiteSuggester(server.Prefix + "complete?q={query}");
                Assert.Empty(await suggester.GetSuggestionsAsync("fox", CancellationToken.None));
            }
        }
    }
}
