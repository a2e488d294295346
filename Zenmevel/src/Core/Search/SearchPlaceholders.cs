/*
 * Holds the literal "{query}" token that serves as the query placeholder.
 */
namespace Zenmevel.Core.Search
{
    class SearchPlaceholders
    {
        public const string QueryPlaceholder = "{query}";
    }
}
