using System;
using System.Collections.Generic;
using System.Windows;

namespace PRIVARA.Utilities
{
    /// <summary>
    /// Reads tab separated text (as Excel and the grids copy it) from the clipboard.
    /// </summary>
    public static class ClipboardHelper
    {
        /// <summary>
        /// Splits the clipboard text into rows (line breaks) and cells (tabs). Returns null when
        /// the clipboard holds no text.
        /// </summary>
        public static List<string[]> ParseClipboardData()
        {
            if (!Clipboard.ContainsText()) return null;

            var text = Clipboard.GetText();
            if (text == null) return null;

            var lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            var result = new List<string[]>(lines.Length);
            for (var i = 0; i < lines.Length; i++)
            {
                // The copy of a grid ends with a line break, which leaves an empty last line.
                if (i == lines.Length - 1 && lines[i].Length == 0) break;
                result.Add(lines[i].Split('\t'));
            }
            return result;
        }
    }
}
