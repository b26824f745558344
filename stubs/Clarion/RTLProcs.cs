// Stands in for the Clarion.NET runtime: RTLProcs, the Clarion built-in procedures (strings,
// dates, queues, files, errors). Queue procedures work on CQueue in memory; file procedures
// work on CFile, whose TopSpeed driver is not here (see CFile).
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Clarion
{
    public static class RTLProcs
    {
        [ThreadStatic] private static int errorCode;
        [ThreadStatic] private static string errorText;
        private static readonly Random random = new Random();

        internal static void SetError(int code, string text) { errorCode = code; errorText = text; }
        internal static void ClearError() { SetError(0, ""); }
        private static void NotFound() { SetError(30, "Entry Not Found"); }

        public static int ERRORCODE() { return errorCode; }
        public static string ERROR() { return errorText ?? ""; }

        // ---- strings
        public static string CLIP(string s) { return s == null ? "" : s.TrimEnd(' '); }
        public static string UPPER(string s) { return (s ?? "").ToUpperInvariant(); }
        public static string LOWER(string s) { return (s ?? "").ToLowerInvariant(); }
        public static int LEN(string s) { return (s ?? "").Length; }

        /// <summary>The string with its leading spaces moved to the end (same length).</summary>
        public static string LEFT(string s)
        {
            s = s ?? "";
            return s.TrimStart(' ').PadRight(s.Length);
        }

        /// <summary>length characters from the 1-based start (0 counts as 1, negative counts from the end).</summary>
        public static string SUB(string s, int start, int length)
        {
            s = s ?? "";
            if (start < 0) start = s.Length + start + 1;
            if (start < 1) start = 1;
            if (length <= 0 || start > s.Length) return "";
            return s.Substring(start - 1, Math.Min(length, s.Length - start + 1));
        }

        /// <summary>1-based position of sub in s, tried at start, start+step, ...; 0 when absent.</summary>
        public static int INSTRING(string sub, string s, int step = 1, int start = 1)
        {
            sub = sub ?? "";
            s = s ?? "";
            if (step < 1) step = 1;
            for (int i = Math.Max(start, 1); i + sub.Length - 1 <= s.Length; i += step)
                if (string.CompareOrdinal(s, i - 1, sub, 0, sub.Length) == 0) return i;
            return 0;
        }

        /// <summary>1-based position of the first match of the Clarion pattern in s; 0 when none.
        /// In a Clarion pattern ( ) are plain characters and { } group.</summary>
        public static int STRPOS(string s, string pattern, bool noCase)
        {
            string net = Regex.Replace(pattern ?? "", @"\\.|[(){}]", m =>
                m.Value == "(" ? @"\(" : m.Value == ")" ? @"\)" : m.Value == "{" ? "(" : m.Value == "}" ? ")" : m.Value);
            Match match = Regex.Match(s ?? "", net, noCase ? RegexOptions.IgnoreCase : RegexOptions.None);
            return match.Success ? match.Index + 1 : 0;
        }

        public static int VAL(string s) { return string.IsNullOrEmpty(s) ? 0 : s[0]; }

        /// <summary>The 1-based number of the list item equal to s (trailing spaces ignored); 0 when none.</summary>
        public static int INLIST(string s, string item1, string item2, params string[] more)
        {
            string[] items = new string[2 + more.Length];
            items[0] = item1;
            items[1] = item2;
            more.CopyTo(items, 2);
            for (int i = 0; i < items.Length; i++)
                if (RTLSupport.StringEqual(s, items[i])) return i + 1;
            return 0;
        }

        /// <summary>Formats a number with a Clarion @N picture, @N[-][_]size[.places], right-aligned in
        /// size characters; the _ fill drops the thousands commas.</summary>
        public static string FORMAT(double value, string picture)
        {
            Match m = Regex.Match(picture ?? "", @"^@[nN]-?(_?)(\d+)(?:\.(\d+))?$");
            if (!m.Success) return value.ToString(CultureInfo.InvariantCulture);
            int size = int.Parse(m.Groups[2].Value);
            int places = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
            string digits = Math.Round(Math.Abs(value), Math.Min(places, 15), MidpointRounding.AwayFromZero)
                .ToString((m.Groups[1].Value == "" ? "#,0" : "0") + (places > 0 ? "." + new string('0', places) : ""), CultureInfo.InvariantCulture);
            string text = (value < 0 ? "-" : "") + digits;
            return text.Length > size ? new string('#', size) : text.PadLeft(size);
        }

        // ---- numbers
        public static double ABS(double x) { return Math.Abs(x); }
        public static double ROUND(double x, double step) { return Math.Round(x / step, MidpointRounding.AwayFromZero) * step; }
        public static double LOGE(double x) { return Math.Log(x); }
        public static int RANDOM(int low, int high) { lock (random) return random.Next(low, high + 1); }

        // ---- dates (days since December 28, 1800) and times (hundredths of a second since midnight, plus 1)
        private static readonly DateTime DayZero = new DateTime(1800, 12, 28);

        public static int DATE(int month, int day, int year)
        {
            return (int)(new DateTime(year, 1, 1).AddMonths(month - 1).AddDays(day - 1) - DayZero).TotalDays;
        }
        public static int YEAR(int date) { return DayZero.AddDays(date).Year; }
        public static int MONTH(int date) { return DayZero.AddDays(date).Month; }
        public static int DAY(int date) { return DayZero.AddDays(date).Day; }
        public static int TODAY() { return (int)(DateTime.Today - DayZero).TotalDays; }
        public static int CLOCK() { return (int)(DateTime.Now.TimeOfDay.Ticks / 100000) + 1; }

        // ---- messages: no window here, so the text goes to standard error (MESSAGE answers its
        // first button, STOP carries on as when the user ignores it)
        public static int MESSAGE(string text) { Console.Error.WriteLine(text); return 1; }
        public static void STOP(string text) { Console.Error.WriteLine(text); }

        public static void DISPOSE(object o) { (o as IDisposable)?.Dispose(); }

        // ---- queues
        public static int RECORDS(CQueue q) { return q.entries.Count; }

        /// <summary>Adds a copy of the record buffer at the end.</summary>
        public static void ADD(CQueue q)
        {
            q.entries.Add(q.Buffer.__CLA___Clone());
            q.pointer = q.entries.Count;
            ClearError();
        }

        /// <summary>Reads the entry at the 1-based position into the record buffer.</summary>
        public static void GET(CQueue q, int pos)
        {
            if (pos < 1 || pos > q.entries.Count) { NotFound(); return; }
            q.Load(pos);
            ClearError();
        }

        /// <summary>Reads the first entry whose key fields (1-based field numbers) equal the buffer's.</summary>
        public static void GET(CQueue q, params int[] keys)
        {
            for (int i = 0; i < q.entries.Count; i++)
            {
                if (CQueue.Compare(q.entries[i], q.Buffer, keys) == 0)
                {
                    q.Load(i + 1);
                    ClearError();
                    return;
                }
            }
            NotFound();
        }

        /// <summary>Writes the record buffer back over the entry last added or read.</summary>
        public static void PUT(CQueue q)
        {
            if (q.pointer < 1 || q.pointer > q.entries.Count) { NotFound(); return; }
            q.entries[q.pointer - 1] = q.Buffer.__CLA___Clone();
            ClearError();
        }

        /// <summary>Removes the entry last added or read.</summary>
        public static void DELETE(CQueue q)
        {
            if (q.pointer < 1 || q.pointer > q.entries.Count) { NotFound(); return; }
            q.entries.RemoveAt(q.pointer - 1);
            ClearError();
        }

        public static void FREE(CQueue q)
        {
            q.entries.Clear();
            q.pointer = 0;
            ClearError();
        }

        /// <summary>Sorts the entries on the key fields (1-based field numbers, negative: descending); equal entries keep their order.</summary>
        public static void SORT(CQueue q, params int[] keys)
        {
            IQRecord[] sorted = q.entries.ToArray();
            int[] order = new int[sorted.Length];
            for (int i = 0; i < order.Length; i++) order[i] = i;
            Array.Sort(order, (a, b) =>
            {
                int c = CQueue.Compare(sorted[a], sorted[b], keys);
                return c != 0 ? c : a.CompareTo(b);
            });
            q.entries.Clear();
            foreach (int i in order) q.entries.Add(sorted[i]);
            ClearError();
        }

        // ---- CLEAR: numbers to 0, strings to blanks, groups field by field, a queue's record buffer
        public static void CLEAR(ref long v) { v = 0; }

        public static void CLEAR(object o)
        {
            if (o is CQueue q) o = q.__GetRecord();
            if (o is Array a)
            {
                if (a.GetType().GetElementType().IsValueType) Array.Clear(a, 0, a.Length);
                else foreach (object item in a) CLEAR(item);
                return;
            }
            if (o is ClaString s) { s.AssignString(""); return; }
            if (o == null) return;
            foreach (var fld in o.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                if (fld.IsInitOnly) continue;
                Type t = fld.FieldType;
                object cur = fld.GetValue(o);
                if (t == typeof(ClaString) || typeof(CGroup).IsAssignableFrom(t) || t.IsArray) CLEAR(cur);
                else if (t == typeof(string)) fld.SetValue(o, "");
                else if (t.IsValueType) fld.SetValue(o, Activator.CreateInstance(t));
            }
        }

        // ---- files (see CFile)
        public static void OPEN(CFile f) { f.Open(); }
        public static void CLOSE(CFile f) { f.Close(); }
        public static void SET(CKey key, CKey start) { key.File.Read(); }
        public static void SET(CFile f) { f.Read(); }
        public static void NEXT(CFile f) { f.Read(); }
    }
}
