/*
 * Splits a SQL script into batches at GO or GO; delimiters, returning each batch trimmed and
 * skipping empty ones. SqlBlockParser walks the script once, left to right, cutting it into
 * blocks: free text, comments, string literals, bracketed identifiers and delimiters. Because of
 * this, a GO inside a comment, literal or identifier is not taken as a separator. Split consumes
 * the block stream lazily and cuts the original text at each delimiter block, tracking in one
 * shared position where the last delimiter ended. Unterminated literals, identifiers or comments
 * raise ParseException while the caller is enumerating, after earlier batches have already been
 * yielded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Package
{
    public static class BatchSplitter
    {
        /// <summary>
        /// Example: "A\nGO\nB" gives blocks FreeText 0-2, BatchDelimiter 2-4 and FreeText 4-6. The
        /// delimiter yields "A" and moves currentPosition to 4, and the trailing text then yields
        /// "B". Consecutive delimiters produce empty batches, which are dropped.
        /// </summary>
        public static IEnumerable<string> Split(string inputScript)
        {
            var currentPosition = 0;

            // The query is lazy, so currentPosition advances only as the foreach pulls results.
            // The check after the loop relies on it having moved past the last delimiter.
            var batches = from block in new SqlBlockParser(inputScript)
                          where block.TypeOfBlock == SqlBlockParser.BlockType.BatchDelimiter
                          select new { block, currentBatch = ConsumeBatchToSeparator(inputScript, block.StartPos, block.Length, ref currentPosition) }
                          into b
                          where !string.IsNullOrEmpty(b.currentBatch)
                          select b.currentBatch;

            foreach (var batch in batches)
                yield return batch;

            // Text after the last delimiter, or the whole script if there is none, becomes the
            // final batch. Passing the script length as the separator start with length zero takes
            // everything that remains.
            if (currentPosition < inputScript.Length)
            {
                var lastBatch = ConsumeBatchToSeparator(inputScript, inputScript.Length, 0, ref currentPosition);
                if (!string.IsNullOrEmpty(lastBatch))
                    yield return lastBatch;
            }
        }

        /// <summary>
        /// Returns the trimmed text from currentPosition up to the separator and moves
        /// currentPosition past the separator, so the separator itself never appears in a batch.
        /// </summary>
        private static string ConsumeBatchToSeparator(string inputScript, int batchSeparatorStart, int batchSeparatorLength, ref int currentPosition)
        {
            var currentBatch = inputScript.Substring(currentPosition, batchSeparatorStart - currentPosition).Trim();
            currentPosition = batchSeparatorStart + batchSeparatorLength;

            return currentBatch;
        }

        /// <summary>
        /// Enumerates a script as consecutive blocks, each starting where the previous one ended.
        /// m_Position is the start of the next unread block.
        /// </summary>
        internal class SqlBlockParser : IEnumerable<SqlBlockParser.Block>
        {
            internal enum BlockType
            {
                FreeText,
                BlockComment,
                StringLiteral,
                LineComment,
                QuotedIdentifier,
                BatchDelimiter
            }

            /// <summary>
            /// StartPos and Length refer to the original script. ToString shows the end as StartPos
            /// plus Length, e.g. "BatchDelimiter: 2 -&gt; 4".
            /// </summary>
            internal struct Block
            {
                public Block(BlockType type, int startPos, int length)
                    : this()
                {
                    this.TypeOfBlock = type;
                    this.StartPos = startPos;
                    this.Length = length;
                }

                public BlockType TypeOfBlock { get; private set; }
                public int StartPos { get; private set; }
                public int Length { get; private set; }

                public override string ToString()
                {
                    return string.Format("{0}: {1} -> {2}", TypeOfBlock, StartPos, StartPos + Length);
                }
            }

            private const string c_LineCommentStart = "--";
            private const string c_BlockCommentStart = "/*";
            private const string c_BlockCommentEnd = "*/";

            /// <summary>
            /// Characters that may start a block other than free text. TryReadFreeText stops only
            /// after confirming a candidate, e.g. '-' counts only when another '-' follows it.
            /// </summary>
            private static readonly char[] s_PossibleFreeTextEndStrings = new[]
                {
                    '[',
                    '-',
                    '\'',
                    '/',
                    'G',
                    'g'
                };

            /// <summary>
            /// Matched case-insensitively, so "go" and "Go;" also split. StartsWithToken also
            /// requires the end of the script, whitespace or a comment starter right after the
            /// token, which keeps words such as GOTO from matching.
            /// </summary>
            private static readonly HashSet<string> s_BatchDelimeters = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
                                                                       {
                                                                           "GO",
                                                                           "GO;"
                                                                       };

            private static readonly HashSet<string> s_CommentStarters = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { "/*", "--" };

            private readonly string m_Script;
            private int m_Position;

            public SqlBlockParser(string script)
            {
                m_Script = script;
            }

            private bool StartsWithToken(int startPosition, string needle)
            {
                if (!ScriptStartsWith(m_Script, needle, startPosition))
                    return false;

                var pos = startPosition + needle.Length;
                // E.g. "GO--note" matches because "--" follows. For "GO;" the "GO" entry fails
                // because ';' is neither whitespace nor a comment starter, which leaves the match
                // to the "GO;" entry.
                return m_Script.Length == pos || char.IsWhiteSpace(m_Script[pos]) || StartsWithCommentStartCharacter(m_Script.Substring(pos));
            }

            private bool ScriptStartsWith(string haystack, string needle, int startPosition)
            {
                var maxIndexInHaystack = haystack.Length - 1;
                var lastCharInNeedle = startPosition + needle.Length - 1;

                // The bounds check comes first because IndexOf throws when startPosition plus
                // count runs past the string. Limiting the search to needle.Length and requiring
                // the hit at startPosition makes this an exact, case-insensitive match at that
                // position.
                var isMatch = lastCharInNeedle <= maxIndexInHaystack && haystack.IndexOf(needle, startPosition, needle.Length, StringComparison.InvariantCultureIgnoreCase) == startPosition;

                return isMatch;
            }

            private static bool StartsWithCommentStartCharacter(string haystack)
            {
                return s_CommentStarters.Any(t => haystack.StartsWith(t, StringComparison.InvariantCultureIgnoreCase));
            }

            /// <summary>
            /// Finds the first line break within count characters from startPos and returns where
            /// the next line begins. "\r\n" counts as one break, and a lone '\r' or '\n' also
            /// counts, and previousLineEnd gets the break position. E.g. "-- x\r\nS" from 0 returns
            /// 6 with previousLineEnd 4. With no break, both results are startPos + count.
            /// </summary>
            private int NextLineStart(string value, int startPos, int count, out int previousLineEnd)
            {
                var cr = value.IndexOf('\r', startPos, count);
                var lf = value.IndexOf('\n', startPos, count);

                if (cr < 0 && lf < 0)
                {
                    previousLineEnd = startPos + count;
                    return startPos + count;
                }

                // A character that was not found is placed past the search range, so the
                // comparisons below pick the other one.
                if (cr == -1) cr = startPos + count;
                if (lf == -1) lf = startPos + count;

                if (lf < cr)
                {
                    previousLineEnd = lf;
                    return lf + 1;
                }

                if (lf == (cr + 1))
                {
                    previousLineEnd = cr;
                    return cr + 2;
                }

                previousLineEnd = cr;
                return cr + 1;
            }

            private bool TryReadBlock(out Block block)
            {
                if (m_Position >= m_Script.Length)
                {
                    block = default(Block);
                    return false;
                }

                // Order matters: identifiers, comments and literals are tried before delimiters
                // and free text, so their contents are skipped whole. If every reader returns
                // false, including a zero-length free text, enumeration ends.
                return TryReadQuotedIdentifier(out block) ||
                       TryReadLineComment(out block) ||
                       TryReadStringLiteral(out block) ||
                       TryReadBlockComment(out block) ||
                       TryReadBatchDelimiter(out block) ||
                       TryReadFreeText(out block);
            }

            /// <summary>
            /// A ']' followed by another ']' is an escaped bracket, and the scan continues after
            /// the pair. E.g. "[a]]b]" is one block of length 6: the ']' at 2 is paired with 3, and
            /// the ']' at 5 closes the block.
            /// </summary>
            private bool TryReadQuotedIdentifier(out Block block)
            {
                block = default(Block);
                if (!'['.Equals(m_Script[m_Position])) return false;

                var endPos = -1;
                var lastPos = m_Position;
                while (endPos < 0)
                {
                    var quotedIdentifierEnd = m_Script.IndexOf(']', lastPos);

                    if (quotedIdentifierEnd < 0)
                        throw new ParseException(string.Format("Unterminated object name at position {0}", lastPos));

                    if (quotedIdentifierEnd == m_Script.Length - 1)
                        endPos = quotedIdentifierEnd + 1;
                    else if (']' != m_Script[quotedIdentifierEnd + 1])
                        endPos = quotedIdentifierEnd + 1;
                    else
                        quotedIdentifierEnd++;

                    lastPos = quotedIdentifierEnd + 1;
                }
                block = new Block(BlockType.QuotedIdentifier, m_Position, endPos - m_Position);
                m_Position = endPos;

                return true;
            }

            private bool TryReadLineComment(out Block block)
            {
                block = default(Block);
                if (m_Script.Length < m_Position + 2) return false;
                if (!m_Script.Substring(m_Position, 2).Equals(c_LineCommentStart)) return false;

                int previousLineEnd;
                var nextLine = NextLineStart(m_Script, m_Position, m_Script.Length - m_Position, out previousLineEnd);

                if (nextLine < 0) nextLine = m_Script.Length;

                block = new Block(BlockType.LineComment, m_Position, nextLine - m_Position);
                m_Position = nextLine;
                return true;
            }

            /// <summary>
            /// Uses the same escape rule with doubled quotes, searching from just after the opening
            /// quote. E.g. "'it''s'" is one literal of length 7.
            /// </summary>
            private bool TryReadStringLiteral(out Block block)
            {
                block = default(Block);
                if (!m_Script.Substring(m_Position, 1).Equals("'")) return false;

                var endPos = -1;
                var lastPos = m_Position + 1;
                while (endPos < 0)
                {
                    var stringLiteralEnd = m_Script.IndexOf('\'', lastPos);

                    if (stringLiteralEnd < 0)
                        throw new ParseException(string.Format("Unterminated string literal at position {0}", lastPos));

                    if (stringLiteralEnd == m_Script.Length - 1)
                        endPos = stringLiteralEnd + 1;
                    else if ('\'' != m_Script[stringLiteralEnd + 1])
                        endPos = stringLiteralEnd + 1;
                    else
                        stringLiteralEnd++;

                    lastPos = stringLiteralEnd + 1;
                }
                block = new Block(BlockType.StringLiteral, m_Position, endPos - m_Position);
                m_Position = endPos;

                return true;
            }

            private bool TryReadBlockComment(out Block block)
            {
                block = default(Block);
                if (m_Script.Length < m_Position + 2) return false;
                if (!m_Script.Substring(m_Position, 2).Equals(c_BlockCommentStart)) return false;

                var lastPos = m_Position + 2;
                var nestingLevel = 1;
                var endPos = -1;
                while (endPos < 0)
                {
                    var blockCommentStart = m_Script.IndexOf(c_BlockCommentStart, lastPos);
                    var blockCommentEnd = m_Script.IndexOf(c_BlockCommentEnd, lastPos);

                    if (blockCommentStart >= 0 && blockCommentStart < blockCommentEnd)
                    {
                        lastPos = blockCommentStart + 2;
                        nestingLevel++;
                    }
                    else if (blockCommentEnd >= 0)
                    {
                        lastPos = blockCommentEnd + 2;
                        nestingLevel--;
                        if (nestingLevel == 0) endPos = lastPos;
                    }
                    else
                    {
                        throw new ParseException(string.Format("Unterminated block comment at position {0}", m_Position));
                    }
                }

                block = new Block(BlockType.BlockComment, m_Position, endPos - m_Position);
                m_Position = endPos;
                return true;
            }

            /// <summary>
            /// This is reached only at a block boundary, so no preceding characters are checked
            /// here. The matched entry's own length, 2 or 3, is consumed.
            /// </summary>
            private bool TryReadBatchDelimiter(out Block block)
            {
                block = default(Block);
                var batchDelimiter = s_BatchDelimeters.FirstOrDefault(delimiter => StartsWithToken(m_Position, delimiter));
                if (batchDelimiter != null)
                {
                    block = new Block(BlockType.BatchDelimiter, m_Position, batchDelimiter.Length);
                    m_Position += batchDelimiter.Length;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Stops at the first candidate character that really begins another block. False
            /// candidates, such as a single '-' or a 'G' inside a word, are passed over by
            /// restarting the search just after them. With no candidate left, the block runs to the
            /// end of the script.
            /// </summary>
            private bool TryReadFreeText(out Block block)
            {
                var nextBlockStartPos = -1;
                var lastPos = m_Position;

                while (nextBlockStartPos < 0)
                {
                    var indexOfFirstPossibleBlockEnd = m_Script.IndexOfAny(s_PossibleFreeTextEndStrings, lastPos);

                    if (indexOfFirstPossibleBlockEnd < 0)
                    {
                        nextBlockStartPos = m_Script.Length;
                        break;
                    }

                    switch (m_Script[indexOfFirstPossibleBlockEnd])
                    {
                        case '-':
                            if (m_Script[indexOfFirstPossibleBlockEnd + 1] == '-')
                                nextBlockStartPos = indexOfFirstPossibleBlockEnd;
                            break;

                        case '/':
                            if (m_Script[indexOfFirstPossibleBlockEnd + 1] == '*')
                                nextBlockStartPos = indexOfFirstPossibleBlockEnd;
                            break;

                        case 'G':
                        case 'g':
                            // A 'G' ends free text only if it starts a full delimiter token and
                            // only whitespace lies between it and the previous line break or this
                            // block's start. E.g. "SELECT 1 GO" keeps scanning, while "x\n  GO"
                            // stops at the G.
                            if (ArePreceedingCharactersSuitableForGO(indexOfFirstPossibleBlockEnd) && s_BatchDelimeters.Any(delimiter => StartsWithToken(indexOfFirstPossibleBlockEnd, delimiter)))
                                nextBlockStartPos = indexOfFirstPossibleBlockEnd;
                            break;

                        // '[' and '\'' always start a new block.
                        default:
                            nextBlockStartPos = indexOfFirstPossibleBlockEnd;
                            break;
                    }

                    lastPos = indexOfFirstPossibleBlockEnd + 1;
                }

                block = new Block(BlockType.FreeText, m_Position, nextBlockStartPos - m_Position);
                m_Position = nextBlockStartPos;

                return (block.Length != 0);
            }

            /// <summary>
            /// Walks backwards from just before startPosition. Reaching a line break, or this
            /// block's start, through whitespace only returns true; any other character returns
            /// false.
            /// </summary>
            private bool ArePreceedingCharactersSuitableForGO(int startPosition)
            {
                for (var pos = startPosition - 1; pos >= m_Position; pos--)
                {
                    var c = m_Script[pos];
                    if (c == '\r' || c == '\n')
                        return true;

                    if (!char.IsWhiteSpace(c))
                        return false;
                }

                return true;
            }

            /// <summary>
            /// m_Position is not reset here, so a parser yields its blocks on its first enumeration
            /// only. Split creates a new parser on each call.
            /// </summary>
            public IEnumerator<Block> GetEnumerator()
            {
                Block block;
                while (TryReadBlock(out block))
                    yield return block;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Thrown for unterminated identifiers, literals and block comments, with the character
        /// position in the message.
        /// </summary>
        internal class ParseException : Exception
        {
            public ParseException(string message)
                : base(message)
            { }
        }
    }
}
