/*
 * Turns a content hit's snippets into preview entries for the base file preview. The constructor
 * runs each snippet through SnippetTextBuilder.BuildSnippetText, which returns the text and a
 * BitArray of matched positions, and keeps the pair in a GetyPreviewSnippet. The semantic-only
 * flag is copied from the hit. The note and attribution strings are looked up in localization on
 * every read.
 */
using System.Collections;
using System.Collections.Generic;
using Zenmevel.Core.ViewModels;
using Zenmevel.Localization;

namespace Zenmevel.Core.Gety
{
    // Classic preview displays Gety semantic snippets inside Zenmevel.
    public class GetyFilePreviewViewModel : FilePreviewViewModel
    {
        private readonly IReadOnlyList<GetyPreviewSnippet> _snippets;
        private readonly bool _isSemanticOnlyMatch;

        internal GetyFilePreviewViewModel(string filePath, GetyContentHit hit) : base(filePath, true)
        {
            var snippets = new List<GetyPreviewSnippet>();
            foreach (var snippet in hit.Snippets)
            {
                var highlighted = SnippetTextBuilder.BuildSnippetText(snippet);
                var text = highlighted.Item1;
                var positions = highlighted.Item2;
                // Snippets whose built text is null or empty are dropped, so HasSnippets can be
                // false even when the hit carried snippets.
                if (!string.IsNullOrEmpty(text))
                {
                    snippets.Add(new GetyPreviewSnippet(text, positions));
                }
            }

            _snippets = snippets;
            _isSemanticOnlyMatch = hit.IsSemanticOnlyMatch;
        }

        public IReadOnlyList<GetyPreviewSnippet> Snippets => _snippets;

        public bool HasSnippets => Snippets.Count > 0;

        public bool IsSemanticOnlyMatch => _isSemanticOnlyMatch;

        public string SemanticNote => Loc.Get(LocKey.gety_preview_semantic_note);

        public string AttributionText => Loc.Get(LocKey.gety_preview_attribution);
    }

    public sealed class GetyPreviewSnippet
    {
        private readonly string _text;
        private readonly BitArray _matchedPosition;

        internal GetyPreviewSnippet(string text, BitArray matchedPosition)
        {
            _text = text;
            _matchedPosition = matchedPosition;
        }

        public string Text => _text;

        public BitArray MatchedPosition => _matchedPosition;
    }
}
