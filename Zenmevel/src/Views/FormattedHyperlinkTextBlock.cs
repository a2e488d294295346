/*
 * Renders TextFormat as text in which each "{}" placeholder becomes a hyperlink that shows
 * LinkText and runs LinkCommand. A change to any of the three properties calls Update, which
 * clears Inlines and rebuilds them from scratch. It adds plain runs for the text between
 * placeholders and one hyperlink for each placeholder.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace Zenmevel.Views
{
    public class FormattedHyperlinkTextBlock : TextBlock
    {
        public static readonly DependencyProperty TextFormatProperty = DependencyProperty.Register(
            nameof(TextFormat), typeof(string), typeof(FormattedHyperlinkTextBlock),
            new PropertyMetadata(null, OnInlinesChanged));

        public static readonly DependencyProperty LinkTextProperty = DependencyProperty.Register(
            nameof(LinkText), typeof(string), typeof(FormattedHyperlinkTextBlock),
            new PropertyMetadata(null, OnInlinesChanged));

        public static readonly DependencyProperty LinkCommandProperty = DependencyProperty.Register(
            nameof(LinkCommand), typeof(ICommand), typeof(FormattedHyperlinkTextBlock),
            new PropertyMetadata(null, OnInlinesChanged));

        public string TextFormat
        {
            get => (string) GetValue(TextFormatProperty);
            set => SetValue(TextFormatProperty, value);
        }

        public string LinkText
        {
            get => (string) GetValue(LinkTextProperty);
            set => SetValue(LinkTextProperty, value);
        }

        public ICommand LinkCommand
        {
            get => (ICommand) GetValue(LinkCommandProperty);
            set => SetValue(LinkCommandProperty, value);
        }

        static void OnInlinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FormattedHyperlinkTextBlock) d).Update();
        }

        void Update()
        {
            Inlines.Clear();
            // An empty or null TextFormat leaves the block empty.
            if (string.IsNullOrEmpty(TextFormat)) return;

            // Without link text, the placeholders are dropped and only the surrounding text is
            // shown.
            if (string.IsNullOrEmpty(LinkText))
            {
                AddRunSegment(TextFormat.Replace("{}", string.Empty));
                return;
            }

            var start = 0;
            var hasHyperlink = false;

            // For "See {} or {}." with LinkText "docs", the loop adds "See ", a link, " or " and a
            // link, and leaves start at the final ".".
            while (start < TextFormat.Length)
            {
                var hyperlinkStart = TextFormat.IndexOf("{}", start, StringComparison.Ordinal);
                if (hyperlinkStart < 0) break;

                hasHyperlink = true;

                AddRunSegment(TextFormat.Substring(start, hyperlinkStart - start));
                AddHyperlinkSegment();

                start = hyperlinkStart + "{}".Length;
            }

            // A format that ends in "{}" leaves an empty tail, which AddRunSegment skips, as it
            // does the empty text between adjacent placeholders.
            AddRunSegment(hasHyperlink ? TextFormat.Substring(start) : TextFormat);
        }

        void AddRunSegment(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                Inlines.Add(new Run(text));
            }
        }

        void AddHyperlinkSegment()
        {
            var linkRun = new Hyperlink(new Run(LinkText))
            {
                Command = LinkCommand,
                Cursor = Cursors.Hand,
                TextDecorations = System.Windows.TextDecorations.Underline,
            };

            // Binding Foreground to this block gives the link the block's text colour and makes it
            // follow later changes to that colour.
            linkRun.SetBinding(TextElement.ForegroundProperty, new Binding(nameof(Foreground)) {Source = this});

            Inlines.Add(linkRun);
        }
    }
}
