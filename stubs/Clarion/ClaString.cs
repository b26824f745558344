// Stands in for the Clarion.NET runtime: ClaString, the Clarion STRING/CSTRING/PSTRING variable.
// A ClaString made with a size holds at most that many characters: a longer value is cut off,
// and a STRING is padded with spaces to its size (a CSTRING/PSTRING keeps its length).
// A ClaString made without a size takes any value as it is.
using System;

namespace Clarion
{
    public class ClaString : ICloneable
    {
        public enum EStringKind
        {
            String, Normal, Fixed, ASCII, ASTRING, CLASSIC, CString, ClaStringValue, Clipping, Data, Dest,
            InitTypeImplicitEmptyString, Length, Max341, Pascal, Unicode, VarSize, Wide
        }

        private string value = "";
        private readonly int size;
        private readonly EStringKind kind;

        public ClaString() { }
        public ClaString(EStringKind kind) { this.kind = kind; }
        public ClaString(int size) : this(size, EStringKind.String) { }
        public ClaString(int size, EStringKind kind) { this.size = size; this.kind = kind; AssignString(""); }
        public ClaString(string value) : this(value, EStringKind.String) { }
        public ClaString(string value, EStringKind kind) { this.kind = kind; AssignString(value); }
        public ClaString(string value, int size) : this(size, EStringKind.String) { AssignString(value); }
        public ClaString(string value, bool isConst) : this(value, EStringKind.String) { }
        public ClaString(string value, bool isConst, EStringKind kind) : this(value, kind) { }

        /// <summary>A CSTRING/PSTRING (and VarSize) keeps its length; the other kinds are padded.</summary>
        private bool Padded { get { return kind != EStringKind.CString && kind != EStringKind.Pascal && kind != EStringKind.VarSize; } }

        public string Value
        {
            get { return value; }
            set { AssignString(value); }
        }

        public int Length { get { return value.Length; } }

        public void AssignString(object v)
        {
            string s = v == null ? "" : v.ToString();
            if (size > 0)
            {
                if (s.Length > size) s = s.Substring(0, size);
                else if (Padded) s = s.PadRight(size);
            }
            value = s;
        }

        public bool StringNotEqual(string other) { return RTLSupport.StringNotEqual(value, other); }

        /// <summary>Bytes the string takes in a group buffer: its size, plus the terminator or length byte of a CSTRING/PSTRING.</summary>
        public int GetBufferSize() { return (size > 0 ? size : value.Length) + (Padded ? 0 : 1); }

        /// <summary>length characters from the 0-based start.</summary>
        public ClaString Substring(int start, int length) { return new ClaString(value.Substring(start, length), kind); }

        /// <summary>1-based position of the first match of the Clarion pattern; 0 when none.</summary>
        public int StringPos(string pattern, bool noCase) { return RTLProcs.STRPOS(value, pattern, noCase); }

        /// <summary>The characters from first (0-based) up to but not including last.</summary>
        public string GetSlice(int first, int last)
        {
            first = Math.Max(first, 0);
            last = Math.Min(last, value.Length);
            return last > first ? value.Substring(first, last - first) : "";
        }

        /// <summary>Replaces the characters from first (0-based) up to but not including last with v, padded or cut to fit.</summary>
        public void ReplaceSlice(int first, int last, string v)
        {
            string s = value.Length < last ? value.PadRight(last) : value;
            AssignString(s.Substring(0, first) + (v ?? "").PadRight(last - first).Substring(0, last - first) + s.Substring(last));
        }

        public object Clone() { return MemberwiseClone(); }

        public override string ToString() { return value; }

        public static implicit operator string(ClaString s) { return s == null ? null : s.value; }
        public static implicit operator ClaString(string s) { return new ClaString(s); }
    }
}
