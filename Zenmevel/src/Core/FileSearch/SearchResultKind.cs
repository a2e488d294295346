/*
 * Declares an internal enum of three values, implicitly numbered 0, 1 and 2 in declaration order.
 */
namespace Zenmevel.Core.FileSearch
{
    internal enum SearchResultKind
    {
        RawString,
        QuotedRawString,
        KeyValue,
    }
}
