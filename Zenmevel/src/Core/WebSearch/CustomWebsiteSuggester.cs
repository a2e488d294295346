using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Zenmevel.Core.Search;

namespace Zenmevel.Core.WebSearch
{
    /// <summary>
    /// Fetches suggestions from a website's suggestion URL, "{query}" standing for the typed text.
    /// The answer is read in the OpenSearch suggestions form: ["query", ["suggestion", ...], ...].
    /// </summary>
    internal class CustomWebsiteSuggester : ISuggestionProvider
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly string _suggestionUrl;

        public CustomWebsiteSuggester(string suggestionUrl)
        {
            _suggestionUrl = suggestionUrl;
        }

        /// <summary>A provider type without a suggestion URL of its own (the launcher's non-custom types) suggests nothing.</summary>
        public CustomWebsiteSuggester(WebSearchSuggestionProviderType type) : this((string)null)
        {
        }

        public async Task<List<string>> GetSuggestionsAsync(string keywords, CancellationToken cancellationToken)
        {
            if (_suggestionUrl == null)
                return new List<string>();
            var url = _suggestionUrl.Replace(SearchPlaceholders.QueryPlaceholder, Uri.EscapeDataString(keywords));
            try
            {
                using (var response = await Client.GetAsync(url, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();
                    var answer = JToken.Parse(await response.Content.ReadAsStringAsync()) as JArray;
                    var suggestions = answer != null && answer.Count > 1 ? answer[1] as JArray : null;
                    return suggestions?.Select(s => s.ToString()).Where(s => s.Length > 0).ToList() ?? new List<string>();
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is JsonException)
            {
                _logger.Debug(e, "Suggestions could not be read");
                return new List<string>();
            }
        }
    }
}
