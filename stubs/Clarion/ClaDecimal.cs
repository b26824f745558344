// Stands in for the Clarion.NET runtime: ClaDecimal, the Clarion DECIMAL (a decimal number;
// size and places -1 leave it unbounded).
using System.Globalization;

namespace Clarion
{
    public struct ClaDecimal
    {
        private readonly decimal value;

        public ClaDecimal(decimal value) { this.value = value; }
        public ClaDecimal(int size, int places, decimal value)
        {
            this.value = places >= 0 ? System.Math.Round(value, places, System.MidpointRounding.AwayFromZero) : value;
        }
        public ClaDecimal(int size, int places, string value) : this(size, places, decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture)) { }

        public static ClaDecimal operator /(ClaDecimal a, ClaDecimal b) { return new ClaDecimal(a.value / b.value); }
        public static implicit operator double(ClaDecimal d) { return (double)d.value; }

        public override string ToString() { return value.ToString(CultureInfo.InvariantCulture); }
    }
}
