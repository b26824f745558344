/*
 * Maps each lexeme kind to the name of its text format; these are compile-time strings, so callers
 * must match them by exact value.
 */
namespace PRIVARA.ViewModels
{
    public static class LexemFormat
    {
        public const string Comment = "CommentFormat";
        public const string Other = "OtherVariable";
        public const string MultilineComment = "MultilineCommentFormat";
        public const string Keyword = "KeywordFormat";
        public const string Operator = "OperatorFormat";
        public const string Function = "FunctionsFormat";
        public const string Literal = "LiteralsFormat";
    }
}
