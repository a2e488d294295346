namespace Zenmevel.Views.Icons
{
    /// <summary>Path data of stroke icons drawn in a 24×24 view box.</summary>
    public static class VectorIcons
    {
        /// <summary>A page of text lines with a magnifying glass over its corner.</summary>
        public const string FullTextSearch = "M14 3H6a2 2 0 0 0-2 2v14a2 2 0 0 0 2 2h5M14 3l5 5v3M14 3v5h5M8 9h3M8 13h4M8 17h2M17.5 20a2.5 2.5 0 1 0 0-5 2.5 2.5 0 0 0 0 5ZM19.5 19.5 22 22";
    }
}
