using System.Collections.Generic;

namespace Zenmevel.Core.Gety
{
    // Models shared by getySearcher CLI snippet search and Zenmevel classic preview.
    public sealed class GetySnippet
    {
        public string Text { get; set; }

        public List<GetyHighlightRange> Highlights { get; set; } = new List<GetyHighlightRange>();

        public int? PageNum { get; set; }

        public int Utf16Offset { get; set; }
    }

    public struct GetyHighlightRange
    {
        public int Start { get; set; }

        public int End { get; set; }
    }
}
