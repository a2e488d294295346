// Stand-in for the command line of Gety, the external desktop content-search program, which is
// not rebuilt. It answers what GetyCliClient asks: `GetyCli search --limit <n> <query>` prints
// {total_count, hits:[...]} as GetyResponseParser reads it, for the files under the folder that
// GETY_STUB_ROOT names (the "app's index"): a file is a hit when its text holds every term of the
// query (case-insensitive); snippets show each term's first place.
// Exit codes: 0 ok; 2 not running (no GETY_STUB_ROOT, or its folder is missing); 3 quota exceeded
// (GETY_STUB_QUOTA searches already counted in the folder's .gety-usage file); 1 any other failure.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GetyCli
{
    internal static class Program
    {
        private const string UsageFile = ".gety-usage";
        private const int SnippetContext = 30;
        private const long MaxFileSize = 4 << 20;

        private static int Main(string[] args)
        {
            try
            {
                if (args.Length != 4 || args[0] != "search" || args[1] != "--limit" || !int.TryParse(args[2], out var limit) || limit < 0)
                {
                    Console.Error.WriteLine("usage: GetyCli search --limit <n> <query>");
                    return 1;
                }

                var root = Environment.GetEnvironmentVariable("GETY_STUB_ROOT");
                if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                {
                    Console.Error.WriteLine("Gety is not running.");
                    return 2;
                }

                if (!CountSearch(root))
                {
                    Console.Error.WriteLine("Search quota exceeded.");
                    return 3;
                }

                var terms = args[3].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                var hits = new List<(int Score, JObject Hit)>();
                if (terms.Length > 0)
                {
                    foreach (var path in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal))
                    {
                        var hit = Match(path, terms);
                        if (hit.Hit != null)
                        {
                            hits.Add(hit);
                        }
                    }
                }

                var result = new JObject
                {
                    ["total_count"] = hits.Count,
                    ["hits"] = new JArray(hits.OrderByDescending(h => h.Score).Take(limit).Select(h => h.Hit))
                };
                var stdout = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false));
                stdout.Write(result.ToString());
                stdout.Flush();
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        // Counts this search in the folder's usage file; false when the quota is used up.
        private static bool CountSearch(string root)
        {
            if (!int.TryParse(Environment.GetEnvironmentVariable("GETY_STUB_QUOTA"), out var quota))
            {
                return true;
            }

            var usagePath = Path.Combine(root, UsageFile);
            int.TryParse(File.Exists(usagePath) ? File.ReadAllText(usagePath) : "0", out var used);
            if (used >= quota)
            {
                return false;
            }

            File.WriteAllText(usagePath, (used + 1).ToString());
            return true;
        }

        private static (int Score, JObject Hit) Match(string path, string[] terms)
        {
            if (Path.GetFileName(path) == UsageFile || new FileInfo(path).Length > MaxFileSize)
            {
                return (0, null);
            }

            var text = File.ReadAllText(path);
            if (text.IndexOf('\0') >= 0)
            {
                return (0, null);
            }

            var score = 0;
            var snippets = new JArray();
            foreach (var term in terms)
            {
                var first = text.IndexOf(term, StringComparison.OrdinalIgnoreCase);
                if (first < 0)
                {
                    return (0, null);
                }

                for (var i = first; i >= 0; i = text.IndexOf(term, i + term.Length, StringComparison.OrdinalIgnoreCase))
                {
                    score++;
                }

                var start = Math.Max(0, first - SnippetContext);
                var end = Math.Min(text.Length, first + term.Length + SnippetContext);
                snippets.Add(new JObject
                {
                    ["content"] = new JObject
                    {
                        ["value"] = text.Substring(start, end - start),
                        ["locationModifiers"] = new JArray(new JObject
                        {
                            ["region"] = new JObject { ["start"] = first - start, ["end"] = first - start + term.Length }
                        })
                    },
                    ["utf16Offset"] = start
                });
            }

            var hit = new JObject
            {
                ["connectorId"] = "local",
                ["connectorTypeKey"] = "local_file",
                ["docId"] = path,
                ["docType"] = Path.GetExtension(path).TrimStart('.'),
                ["matchedStrategies"] = 1,
                ["title"] = new JObject { ["value"] = Path.GetFileName(path) },
                ["locator"] = new JObject { ["localFile"] = new JObject { ["kind"] = "file", ["filePath"] = path } },
                ["snippets"] = snippets
            };
            return (score, hit);
        }
    }
}
