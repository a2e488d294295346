using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace Zenmevel.Core.Gety
{
    // Runs the content search through the command line of the installed Gety program:
    // `<exe> search --limit <n> "<query>"`. Stdout carries the JSON read by GetyResponseParser;
    // a non-zero exit code tells why there are no results.
    public class GetyCliClient
    {
        internal const int ExitNotRunning = 2;
        internal const int ExitQuotaExceeded = 3;

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly GetyIntegrationService _integrationService;

        public GetyCliClient(GetyIntegrationService integrationService)
        {
            _integrationService = integrationService;
        }

        public async Task<GetyCliSearchResult> SearchAsync(string query, int limit, CancellationToken ct)
        {
            var installation = _integrationService.GetInstallation();
            if (!installation.IsInstalled)
            {
                return new GetyCliSearchResult { Status = GetyCliStatus.NotRunning };
            }

            try
            {
                using var process = Process.Start(new ProcessStartInfo
                {
                    FileName = installation.ExePath,
                    Arguments = "search --limit " + limit + " " + QuoteArgument(query ?? string.Empty),
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    StandardOutputEncoding = Encoding.UTF8
                });
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                using (ct.Register(() => Kill(process)))
                {
                    await Task.WhenAll(output, error).ConfigureAwait(false);
                    process.WaitForExit();
                }

                switch (process.ExitCode)
                {
                    case 0:
                        return GetyResponseParser.ParseSearchResult(output.Result);
                    case ExitNotRunning:
                        return new GetyCliSearchResult { Status = GetyCliStatus.NotRunning };
                    case ExitQuotaExceeded:
                        return new GetyCliSearchResult { Status = GetyCliStatus.QuotaExceeded };
                    default:
                        Logger.Debug("Gety search exited with {0}: {1}", process.ExitCode, error.Result);
                        return new GetyCliSearchResult { Status = GetyCliStatus.Failed };
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e, "Gety search failed.");
                return new GetyCliSearchResult { Status = GetyCliStatus.Failed };
            }
        }

        private static void Kill(Process process)
        {
            try
            {
                process.Kill();
            }
            catch
            {
                // Already exited.
            }
        }

        // Quotes one argument for a Windows command line (CommandLineToArgvW rules).
        public static string QuoteArgument(string argument)
        {
            var sb = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var c in argument ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }

            return sb.Append('\\', backslashes * 2).Append('"').ToString();
        }
    }

    public sealed class GetyCliSearchResult
    {
        public GetyCliStatus Status { get; set; }

        public int TotalCount { get; set; }

        public List<GetyContentHit> Hits { get; } = new List<GetyContentHit>();

        // Hits without a local path can't be shown as files.
        public IReadOnlyList<GetyContentHit> GetHits(int max)
        {
            return Hits.Where(h => !string.IsNullOrEmpty(h.Path)).Take(max).ToList();
        }
    }

    public sealed class GetyContentHit
    {
        // Bits of MatchedStrategies.
        public const byte KeywordStrategy = 1;
        public const byte SemanticStrategy = 2;

        public string Path { get; set; }

        public string ConnectorId { get; set; }

        public string ConnectorTypeKey { get; set; }

        public string DocId { get; set; }

        public string DocType { get; set; }

        public byte MatchedStrategies { get; set; }

        public string Title { get; set; }

        public List<GetySnippet> Snippets { get; } = new List<GetySnippet>();

        public bool IsSemanticOnlyMatch => MatchedStrategies == SemanticStrategy;
    }
}
