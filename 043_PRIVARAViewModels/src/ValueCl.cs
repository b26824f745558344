using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One choice of a list shown by the search fields: a code and the text shown for it
    /// (a condition label or a fixed value).
    /// </summary>
    public class ValueCl : PhdBaseCl<ValueCl>
    {
        private int _code;
        private string _value;

        public int Code
        {
            get => _code;
            set { _code = value; RaisePropertyChanged(nameof(Code)); }
        }

        public string Value
        {
            get => _value;
            set { _value = value; RaisePropertyChanged(nameof(Value)); }
        }

        public override string ToString() => _value ?? string.Empty;

        public override int CompareTo(ValueCl other)
        {
            return string.Compare(_value, other?._value, StringComparison.CurrentCulture);
        }
    }
}
