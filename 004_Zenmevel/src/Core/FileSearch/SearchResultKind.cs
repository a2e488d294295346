namespace Zenmevel.Core.FileSearch
{
    internal enum SearchResultKind
    {
        Primary,
        Secondary,
        KeyValue,
    }
}
