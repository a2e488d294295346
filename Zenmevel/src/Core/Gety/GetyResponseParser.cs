/*
 * Builds a GetyCliSearchResult from a JSON search response. ParseSearchResult reads the total
 * count and walks the hits array. ParseHit fills each hit's ids, title, file path and snippets,
 * and ParseSnippet reads the text and its highlight ranges. Missing or wrongly typed nodes are
 * skipped instead of failing, so a response without hits yields an Ok result with an empty hit
 * list.
 */
using System.Linq;

namespace Zenmevel.Core.Gety
{
    internal static class GetyResponseParser
    {
        public static GetyCliSearchResult ParseSearchResult(string json)
        {
            var searchResult = new GetyCliSearchResult { Status = GetyCliStatus.Ok };
            // JObject.Parse throws on malformed JSON or a non-object root, and nothing here
            // catches it.
            var root = Newtonsoft.Json.Linq.JObject.Parse(json);
            // A missing or null total_count becomes 0; it is not checked against the number of
            // hits parsed.
            searchResult.TotalCount = root.Value<int?>("total_count") ?? 0;
            if (!(root["hits"] is Newtonsoft.Json.Linq.JArray hitsArray))
            {
                return searchResult;
            }

            // OfType skips array entries that are not objects, such as nulls or numbers.
            foreach (var hitObj in hitsArray.OfType<Newtonsoft.Json.Linq.JObject>())
            {
                var hit = ParseHit(hitObj);
                if (hit != null)
                {
                    searchResult.Hits.Add(hit);
                }
            }

            return searchResult;
        }

        private static GetyContentHit ParseHit(Newtonsoft.Json.Linq.JObject hitObj)
        {
            // matchedStrategies is cast to byte unchecked, so a value of 300 wraps to 44; a
            // missing value becomes 0.
            var hit = new GetyContentHit
            {
                ConnectorId = hitObj.Value<string>("connectorId"),
                ConnectorTypeKey = hitObj.Value<string>("connectorTypeKey"),
                DocId = hitObj.Value<string>("docId"),
                DocType = hitObj.Value<string>("docType"),
                MatchedStrategies = (byte)(hitObj.Value<int?>("matchedStrategies") ?? 0),
                Title = ParseTitle(hitObj["title"])
            };

            // Path is set only when locator.localFile exists and its kind equals "file" ignoring
            // case; otherwise it keeps its default.
            var localFile = hitObj["locator"]?["localFile"] as Newtonsoft.Json.Linq.JObject;
            if (string.Equals(
                    localFile != null ? localFile.Value<string>("kind") : null,
                    "file",
                    System.StringComparison.OrdinalIgnoreCase))
            {
                hit.Path = localFile.Value<string>("filePath");
            }

            if (hitObj["snippets"] is Newtonsoft.Json.Linq.JArray snippetsArray)
            {
                foreach (var snippetObj in snippetsArray.OfType<Newtonsoft.Json.Linq.JObject>())
                {
                    var snippet = ParseSnippet(snippetObj);
                    if (snippet != null)
                    {
                        hit.Snippets.Add(snippet);
                    }
                }
            }

            return hit;
        }

        private static GetySnippet ParseSnippet(Newtonsoft.Json.Linq.JObject snippetObj)
        {
            // A snippet without content.value returns null, which ParseHit filters out.
            var content = snippetObj["content"] as Newtonsoft.Json.Linq.JObject;
            var text = content?.Value<string>("value");
            if (text == null)
            {
                return null;
            }

            var snippet = new GetySnippet
            {
                Text = text,
                PageNum = snippetObj.Value<int?>("pageNum"),
                Utf16Offset = snippetObj.Value<int?>("utf16Offset") ?? 0
            };

            var mods = content["locationModifiers"] as Newtonsoft.Json.Linq.JArray;
            if (mods != null)
            {
                foreach (var modObj in mods.OfType<Newtonsoft.Json.Linq.JObject>())
                {
                    var region = modObj["region"] as Newtonsoft.Json.Linq.JObject;
                    var start = region?.Value<int?>("start");
                    var end = region?.Value<int?>("end");
                    if (start == null || end == null)
                    {
                        continue;
                    }

                    // For text of length 10, region 8..15 becomes 8..10, while region 12..20
                    // becomes 10..10 and is skipped as empty; a negative start becomes 0.
                    var clampedStart = System.Math.Max(0, System.Math.Min(start.Value, text.Length));
                    var clampedEnd = System.Math.Max(clampedStart, System.Math.Min(end.Value, text.Length));
                    if (clampedEnd <= clampedStart)
                    {
                        continue;
                    }

                    snippet.Highlights.Add(new GetyHighlightRange
                    {
                        Start = clampedStart,
                        End = clampedEnd
                    });
                }
            }

            return snippet;
        }

        private static string ParseTitle(Newtonsoft.Json.Linq.JToken rawTitle)
        {
            // Title comes from title.value; a plain string title or a missing one yields null.
            return (rawTitle as Newtonsoft.Json.Linq.JObject)?.Value<string>("value");
        }
    }
}
