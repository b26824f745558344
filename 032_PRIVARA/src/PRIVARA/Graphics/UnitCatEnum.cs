using PRIVARA.Common;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Units category. If odd - can not be used as a denominator, if even - can be used in a denominator.
    /// Do not remove None(0)
    /// For sake of consistency we set a unit type as some string. The reason we don't use one small case
    /// each word is because semantic units (i.e. PriceModelModeID) use a unit type string for the code
    /// and this helps to understand what each type is.
    /// Note that, the 'denominator' only applies to the denominator of a price type unit like USD/Vol.
    /// When a product is multiplied by a price the product unit can be a denominator.
    /// i.e. bbl/d is used with Days to return an 'Vol'-umetric representation for the numerator of a price unit.
    /// and therefore unitcatFactor = unitcatTime
    /// 
    /// Note that, 'Each' is used for count based values only. It's sensible to have a '/Time' 
    /// price unit for each product, i.e. USD/Eq/Day. 
    /// 
    /// </summary>
    /// <Remarks>
    /// There is a constraint that the enum and the Unit Cat table are consistent. Ints are used, c# doesnt support constraints on enums as of .net 4.0. 
    /// 
    /// This should not affect SQL operations - as long as properties like UnitCatFactor are shown by users this can be changed.
    /// </Remarks>
    internal enum UnitCatEnum
    {
        /// <summary>
        /// Members are implicitly numbered 0 to 11 and must match the Unit Cat table rows, so
        /// insert new ones only at the end.
        /// </summary>
        None,
        Volume,
        Weight,
        Length,
        Time,
        Pressure,
        Energy,
        Area,
        Temperature,
        Each,
        Pseudo,
        Currency
    };

}
