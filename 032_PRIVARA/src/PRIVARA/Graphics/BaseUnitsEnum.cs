using PRIVARA.Common;

namespace PRIVARA.Def
{
    /// <summary>
    /// Unit codes read against the stored byte/int unit fields: the graph base unit
    /// (<see cref="PRIVARA.Graphics.GraphBaseUnitEnum"/>) and a product's corporate unit id.
    /// </summary>
    public static class BaseUnitsEnum
    {
        /// <summary>Graph base unit: volumes per day.</summary>
        public const byte Days = (byte)PRIVARA.Graphics.GraphBaseUnitEnum.VolPerDay;

        /// <summary>Product unit: percent.</summary>
        public const int Percent = (int)CorpUnitsEnum.Percent;
    }
}
