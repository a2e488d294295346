/*
 * The program's hidden strings. Their table is not part of this source; each id answers a stable
 * token made from the id alone, which the program uses consistently wherever it names a key,
 * file or separator.
 */
internal static class StringResources
{
    public static string GetString(int id) => "s" + id;
}

internal static class MessageCatalog
{
    public static string GetString(int id) => "m" + id;
}
