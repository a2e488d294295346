/*
 * Represents a folder result that completes a filter keyword: it is always a folder, and one
 * string, the keyword plus a resource suffix, serves as both its completion text and its key.
 */
namespace Zenmevel.Core.Search
{
    class AutoCompletionSearchItem : FileSystemSearchItem, IKeyedSearchItem, IKeywordAutoCompletion
    {
        private readonly string _query;
        private readonly string _autoCompletionKeyword;

        public AutoCompletionSearchItem(string path, string displayName, string query, string keyword)
            : base(path, true, displayName, query)
        {
            // Key and AutoCompletionKeyword both return this combined value, so they never differ.
            _autoCompletionKeyword = keyword + StringResources.GetString(2962);
            _query = query;
        }

        public string Query => _query;

        public string AutoCompletionKeyword => _autoCompletionKeyword;

        public string Key => _autoCompletionKeyword;
    }
}
