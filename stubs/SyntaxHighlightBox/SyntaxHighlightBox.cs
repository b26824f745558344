// Stands in for the SyntaxHighlightBox library (a WPF TextBox with pluggable highlighters): only the members the
// visual query builder calls.
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SyntaxHighlightBox
{
    public interface IHighlighter
    {
        int Highlight(FormattedText text, int previousBlockCode);
    }

    /// <summary>Colours whole-word keywords, case-insensitively.</summary>
    public class KeywordHighlighter : IHighlighter
    {
        private readonly Regex _words;
        public Brush Foreground { get; set; } = Brushes.Blue;

        public KeywordHighlighter(IEnumerable<string> keywords)
        {
            _words = new Regex(@"\b(" + string.Join("|", keywords) + @")\b", RegexOptions.IgnoreCase);
        }

        public int Highlight(FormattedText text, int previousBlockCode)
        {
            foreach (Match m in _words.Matches(text.Text))
                text.SetForegroundBrush(Foreground, m.Index, m.Length);
            return previousBlockCode;
        }
    }

    public class HighlighterManager
    {
        public static HighlighterManager Instance { get; } = new HighlighterManager();

        public IDictionary<string, IHighlighter> Highlighters { get; } = new Dictionary<string, IHighlighter>
        {
            ["VHDL"] = new KeywordHighlighter(new[] { "select", "from", "where", "and", "or", "not", "in", "is", "null", "case", "when", "then", "else", "end", "begin", "if", "loop", "with", "all" })
        };
    }

    public class SyntaxHighlightBox : TextBox
    {
        public static readonly DependencyProperty CurrentHighlighterProperty =
            DependencyProperty.Register(nameof(CurrentHighlighter), typeof(IHighlighter), typeof(SyntaxHighlightBox));

        public IHighlighter CurrentHighlighter
        {
            get => (IHighlighter)GetValue(CurrentHighlighterProperty);
            set => SetValue(CurrentHighlighterProperty, value);
        }

        /// <summary>
        /// This stub box only turns on multi-line and tab input and never reads CurrentHighlighter,
        /// so its text is shown uncoloured. The library control draws its text through the chosen
        /// highlighter.
        /// </summary>
        public SyntaxHighlightBox()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
        }
    }
}
