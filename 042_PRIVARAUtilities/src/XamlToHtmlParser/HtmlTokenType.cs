namespace PRIVARA.Utilities.XamlToHtmlParser
{
    /// <summary>
    /// Xml lexical token types.
    /// </summary>
    enum HtmlTokenType
    {
        /// <summary>
        /// Token kinds produced when splitting markup for conversion to HTML; the trailing text
        /// shows the source characters of each.
        /// </summary>
        OpeningTagStart, // <
        ClosingTagStart, // </
        TagEnd,          // >
        EmptyTagEnd,     // />
        EqualSign,       // =
        Name,            // Name starting with letter, _ or : and containing letters,':','_','-','.' and digits.
        Atom,            // Value in double or single quotes or sequence of chars terminting with tag end, whitespace or equal sign
        Text,            // Any text outside of tags
        Comment,         // Comment between <!-- and -->

        /// <summary>
        /// End of file (or rather end of string).
        /// </summary>
        EOF
    }
}
