/*
 * Looks up unit records and builds unit labels for graph axes, including metric-style scaling.
 * Lookups by id or by base unit and scale try CorpUnitViewModel.Instance.WorkList first, then a
 * data-access singleton that is fetched on first use. A failed or throwing query yields a cleared
 * record, so callers detect a miss by comparing CorpUnitId with the id they asked for. Scaling
 * works in steps of 1000: GetScaledUnits shifts a unit's power and looks for a sibling unit with
 * the same base unit at that scale. When no such sibling exists, it appends an " E" exponent
 * suffix instead. Currency labels are rewritten from the public currencySymbol and currencyPrefix
 * fields.
 */
using System;
using System.Linq;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Base;
using System.Data.SqlClient;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics
{
    public static class UnitsCls
    {
        /// <summary>
        /// These are created once on first use and shared by every later call.
        /// </summary>
        private static CorpUnitClass UnitsDAL = null;
        private static CorpConvertBaseClass CorpConvertBaseDAL = null;
        private static CorpConvertUnitClass CorpConvertUnitDAL = null;

        /// <summary>
        /// FixUpCurrency applies these only when the symbol has been changed from "$".
        /// </summary>
        static public string currencySymbol = "$";
        static public string currencyPrefix = "M";

        /// <summary>
        /// Returns the cached or stored unit. On a miss it returns a cleared record, whose
        /// CorpUnitId may not equal the requested id.
        /// </summary>
        public static CorpUnitStruc GetUnitsByID(int CorpUnitId)
        {
            if (UnitsDAL == null)
                UnitsDAL = CorpUnitClass.CorpUnitClassInstance;

            if (CorpUnitViewModel.Instance.WorkList != null)
            {
                var result = CorpUnitViewModel.Instance.WorkList.FirstOrDefault(n => n.CorpUnitId == CorpUnitId);
                if (result != null)
                    return (CorpUnitStruc)result;
            }

            CorpUnitStruc returnVal = new CorpUnitStruc();
            phdBaseListCl<CorpUnitStruc> list = new phdBaseListCl<CorpUnitStruc>();
            returnVal.CorpUnitId = CorpUnitId;
            try
            {
                // If getById throws, list is still the empty list created above, so the count
                // check falls through to the cleared record.
                list = UnitsDAL.getById(returnVal);
            }
            catch (Exception) { }

            if (list.Count >= 1)
                return list[0];
            returnVal.Clear();
            return returnVal;
        }

        public static CorpUnitStruc GetUnitsByParentScale(int CorpBaseUnitId, double Scale)
        {
            if (UnitsDAL == null)
                UnitsDAL = CorpUnitClass.CorpUnitClassInstance;

            if (CorpUnitViewModel.Instance.WorkList != null)
            {
                // A tolerance of double.Epsilon makes this effectively an exact match on Scale.
                var result = CorpUnitViewModel.Instance.WorkList.FirstOrDefault(n => n.CorpBaseUnitId == CorpBaseUnitId && Math.Abs(n.Scale - Scale) < double.Epsilon);
                if (result != null)
                    return (CorpUnitStruc)result;
            }

            CorpUnitStruc returnVal = new CorpUnitStruc()
            {
                CorpBaseUnitId = CorpBaseUnitId,
                Scale = Scale
            };
            phdBaseListCl<CorpUnitStruc> list = new phdBaseListCl<CorpUnitStruc>();
            try
            {
                list = UnitsDAL.getByBaseAndScale(returnVal);
            }
            catch { }

            if (list.Count >= 1)
                return (list[0]);
            returnVal.Clear();
            return (returnVal);
        }

        /// <summary>
        /// Unlike the id and scale lookups, this does not consult the WorkList cache.
        /// </summary>
        public static CorpUnitStruc GetUnitsByLabel(string Label)
        {
            if (UnitsDAL == null)
                UnitsDAL = CorpUnitClass.CorpUnitClassInstance;

            CorpUnitStruc returnVal = new CorpUnitStruc();
            phdBaseListCl<CorpUnitStruc> list = new phdBaseListCl<CorpUnitStruc>();
            returnVal.Label = Label;
            try
            {
                list = UnitsDAL.getByLabel(returnVal);
            }
            catch { }

            if (list.Count >= 1)
                return (list[0]);
            returnVal.Clear();
            return (returnVal);
        }

        public static string GetCurrentUnits(int unitsN, int unitsD)
        {
            return GetUnitName(unitsN, unitsD);
        }

        public static int ScaleToPower(double scale)
        {
            // Log10(0) is negative infinity, so a zero scale is treated as 1 and gives power 0.
            if (scale == 0)
                scale = 1;
            // Math.Round rounds to the nearest integer. For example, 1e6 gives 6/3 = 2, 0.001
            // gives -1, and 500 gives 2.699/3 ≈ 0.9, which rounds to 1.
            return (int)Math.Round(Math.Log10(scale) / 3, 0);
        }

        public static double PowerToScale(int power)
        {
            // The inverse of ScaleToPower: 2 gives 1e6, and -1 gives 0.001.
            return Math.Pow(10, power * 3);
        }

        public static string GetUnits(double scale, int unitID)
        {
            // The unit becomes the numerator, with no denominator and no denominator scaling.
            return GetScaledUnits(ScaleToPower(scale), unitID, 0);
        }

        public static string GetScaledUnits(ViewModels.GraphProductViewModel product, int numUnit, int demUnit, int forceValue = -5)
        {
            // Without a product, the label is built unscaled, with power 0.
            if (product == null)
                return GetScaledUnits(0, numUnit, demUnit);
            int power = product.UnitScaleCount;
            // With denominator scaling any forceValue above -5 wins; otherwise it must be above
            // -2. The default of -5 forces nothing either way, so the product's count is used.
            if (product.ScaleDenominator)
            {
                if (forceValue > -5)
                    power = forceValue;
            }
            else if (forceValue > -2)
                power = forceValue;
            return GetScaledUnits(power, numUnit, demUnit, product.ScaleDenominator);

        }

        /// <summary>
        /// Power is how many steps of 1000 to shift. With scaleDenominator, the denominator unit is
        /// shifted down and the numerator keeps its own scale. Otherwise the numerator is shifted
        /// up and the denominator is shown as stored.
        /// </summary>
        public static string GetScaledUnits(int power, int numUnit, int demUnit, bool scaleDenominator = false)
        {
            //  power = # of times to scale up (or down if negative) metric prefix value as well as the display value on graph axes.
            string pDUnits;
            if (scaleDenominator)
            {
                pDUnits = "";
                CorpUnitStruc returnVal = new CorpUnitStruc();
                if (demUnit > 0)
                {
                    returnVal = GetUnitsByID(demUnit);
                    int tempBaseUnitId = returnVal.CorpBaseUnitId;
                    // The denominator moves opposite to power. For example, a denominator at scale
                    // 1 with power 1 gives p = -1, so the lookup is for a sibling at scale 0.001.
                    int p = ScaleToPower(returnVal.Scale) - power;
                    double tempScale = PowerToScale(p);
                    returnVal.CorpUnitId = 0;
                    returnVal = GetUnitsByParentScale(tempBaseUnitId, tempScale);   //find denominator unit with scaling
                    if (returnVal.Label == null || returnVal.Label == "")
                    {
                        if (p == 0)
                            return (GetUnitName(numUnit, demUnit));
                        // The format "+#;-#;0" adds a sign. For p = -1 the result is the plain
                        // name plus " E-3".
                        return (GetUnitName(numUnit, demUnit) + " E" + (3 * p).ToString("+#;-#;0"));
                    }
                    pDUnits = "/" + returnVal.Label;
                }

                if (numUnit > 0)
                {
                    // The numerator is looked up again at its own scale only to get its label.
                    returnVal = GetUnitsByID(numUnit);      //find numerator unit
                    if (returnVal.CorpUnitId != numUnit)
                        return (GetUnitName(numUnit, demUnit));
                    int tempBaseUnitId = returnVal.CorpBaseUnitId;
                    returnVal.CorpUnitId = 0;
                    returnVal = GetUnitsByParentScale(tempBaseUnitId, returnVal.Scale);   //find numerator unit with scaling
                    if (returnVal.Label == null || returnVal.Label == "")
                    {
                        if (returnVal.Scale == 0)
                            return (GetUnitName(numUnit, demUnit));
                        return (GetUnitName(numUnit, demUnit) + " E" + (3 * returnVal.Scale).ToString("+#;-#;0"));
                    }
                }
                else
                {
                    // With no numerator, only the exponent suffix is returned, and any denominator
                    // label built above is not included.
                    if (power == 0)
                        return (string.Empty);
                    return (" E" + (power * 3).ToString("+#;-#;0"));
                }

                if (returnVal.Label == null)
                    return (string.Empty);
                // This produces, for example, the numerator label followed by "/" and the shifted
                // denominator label.
                return (returnVal.Label + pDUnits);
            }
            else
            {
                pDUnits = "";
                CorpUnitStruc returnVal = new CorpUnitStruc();
                if (demUnit > 0)
                {
                    returnVal = GetUnitsByID(demUnit);      //find denominator unit
                    // A denominator that cannot be found is left out of the label entirely.
                    if (returnVal.CorpUnitId != demUnit)
                    {
                        returnVal.Label = string.Empty;
                        pDUnits = string.Empty;
                    }
                    else
                    {
                        pDUnits = "/" + returnVal.Label;
                    }
                }

                if (numUnit > 0)
                {
                    returnVal = GetUnitsByID(numUnit);      //find numerator unit
                    if (returnVal.CorpUnitId != numUnit)
                        return (GetUnitName(numUnit, demUnit));
                    int tempBaseUnitId = returnVal.CorpBaseUnitId;
                    // For example, a numerator at scale 1 (power 0) with power 2 gives p = 2. The
                    // lookup is for a sibling at scale 1e6, and if none exists, the result is the
                    // plain name plus " E+6".
                    int p = ScaleToPower(returnVal.Scale) + power;
                    double tempScale = PowerToScale(p);
                    returnVal.CorpUnitId = 0;
                    returnVal = GetUnitsByParentScale(tempBaseUnitId, tempScale);   //find numerator unit with scaling
                    if (returnVal.Label == null || returnVal.Label == "")
                    {
                        if (p == 0)
                            return (GetUnitName(numUnit, demUnit));
                        return (GetUnitName(numUnit, demUnit) + " E" + (3 * p).ToString("+#;-#;0"));
                    }
                }
                else
                {
                    if (power == 0)
                        return (string.Empty);
                    return (" E" + (power * 3).ToString("+#;-#;0"));
                }

                if (returnVal.Label == null)
                    return (string.Empty);
                return (returnVal.Label + pDUnits);
            }

        }

        /// <summary>
        /// Builds the unscaled label "numerator/denominator".
        /// </summary>
        public static string GetUnitName(int numUnit, int demUnit)
        {
            string pDUnits = "";
            CorpUnitStruc returnVal = new CorpUnitStruc();
            if (demUnit > 0)
            {
                returnVal = GetUnitsByID(demUnit);      //find denominator unit
                // An unknown denominator still adds a "/" with nothing after it.
                if (returnVal.CorpUnitId != demUnit)
                    returnVal.Label = "";
                pDUnits = "/" + returnVal.Label;
            }
            returnVal = GetUnitsByID(numUnit);      //find numerator unit
            // An unknown nonzero numerator falls back to GetUnitStdName, which drops the
            // denominator.
            if (returnVal.CorpUnitId != numUnit && numUnit != 0)
                return (GetUnitStdName(numUnit));
            if (returnVal.Label == null)
                return (string.Empty);
            // Only the numerator label is passed through the currency rewrite.
            returnVal.Label = FixUpCurrency(returnVal.Label);
            return (returnVal.Label + pDUnits);
        }

        private static string FixUpCurrency(string label)
        {
            // Every "$" and every "M" anywhere in the label is replaced, not only a leading
            // prefix. For example, with symbol "£" and prefix "K", "$M" becomes "£K".
            if (currencySymbol != "$" && label.Contains("$"))           //fix up currency symbols defined in Web admin
                return label.Replace("$", currencySymbol).Replace("M", currencyPrefix);
            return label;
        }
        public static string GetUnitStdName(int unitId)
        {
            CorpUnitStruc returnVal;
            // Any id that cannot be found yields this resource string instead of a label.
            string unknown = PRIVARA.Graphics.Properties.Resources.UnknownUnit;
            returnVal = GetUnitsByID(unitId);      //find numerator unit
            if (unitId != returnVal.CorpUnitId)
                return (unknown);
            returnVal.Label = FixUpCurrency(returnVal.Label);
            return returnVal.Label;
        }

        /// <summary>
        /// True only if a unit with the same base unit exists at this unit's scale times
        /// 1000^power. For example, scale 1 with power 1 needs a sibling at scale 1000.
        /// </summary>
        public static bool HasUnitExponent(int unitId, int power)
        {
            CorpUnitStruc returnVal = new CorpUnitStruc();
            returnVal = GetUnitsByID(unitId);      //find numerator unit
            if (returnVal.CorpUnitId != unitId)
                return false;
            double scale = returnVal.Scale;
            int baseUnitId = returnVal.CorpBaseUnitId;
            double newScale = scale * PowerToScale(power);
            returnVal = GetUnitsByParentScale(baseUnitId, newScale);
            // A miss returns a cleared record, so both the base unit and the exact scale are
            // checked.
            if ((returnVal.CorpBaseUnitId != baseUnitId) || (returnVal.Scale != newScale))
                return false;
            return true;
        }

        public static int GetUnitID(string pUnits)
        {
            // An empty string or the unknown-unit text (compared case-insensitively) maps to id 0.
            if (pUnits == "" || pUnits.ToUpper() == Properties.Resources.UnknownUnit.ToUpper())
                return 0;
            CorpUnitStruc returnVal = new CorpUnitStruc();
            returnVal = GetUnitsByLabel(pUnits);    //find numerator unit
            if (returnVal.CorpUnitId == 0)
            {
                returnVal.CorpUnitId = 0;
                // If the exact label is not found, a second lookup tries it with "S" appended.
                // Zero means neither lookup found a unit.
                returnVal = GetUnitsByLabel(pUnits + "S");  //find numerator unit
                if (returnVal.CorpUnitId == 0)
                {
                    return 0;
                }
            }
            return returnVal.CorpUnitId;
        }

        /// <summary>
        /// Returns 0.0 on any failure. That includes either unit missing, the two units in
        /// different CorpConvertId groups, or either conversion query being empty or throwing.
        /// </summary>
        public static double GetConversionFactor(int fromUnit, int toUnit)
        {
            double Result = 0.0;
            CorpUnitStruc unitCl = new CorpUnitStruc();
            unitCl = UnitsCls.GetUnitsByID(fromUnit);
            if (unitCl.CorpUnitId != fromUnit)
            {
                return Result;
            }
            CorpUnitStruc toUnitCl = new CorpUnitStruc();
            toUnitCl = UnitsCls.GetUnitsByID(toUnit);
            if (toUnitCl.CorpUnitId != toUnit)
            {
                return Result;
            }
            // Only units that share a conversion group can be converted.
            if (toUnitCl.CorpConvertId != unitCl.CorpConvertId)
            {
                return Result;
            }

            if (CorpConvertBaseDAL == null)
                CorpConvertBaseDAL = CorpConvertBaseClass.CorpConvertBaseClassInstance;

            phdBaseListCl<CorpConvertBaseStruc> baseUnits = new phdBaseListCl<CorpConvertBaseStruc>();
            // The first query finds the base conversion row from the from-unit's group and
            // fromUnit.
            CorpConvertBaseStruc baseUnit = CorpConvertBaseDAL.primeClusterFields(unitCl.CorpConvertId, fromUnit);
            try
            {
                baseUnits = CorpConvertBaseDAL.getByCluster(baseUnit);
            }
            catch { }

            if (baseUnits.Count <= 0)
            {
                return Result;
            }
            baseUnit = baseUnits[0];

            if (CorpConvertUnitDAL == null)
                CorpConvertUnitDAL = CorpConvertUnitClass.CorpConvertUnitClassInstance;
            phdBaseListCl<CorpConvertUnitStruc> convertUnits = new phdBaseListCl<CorpConvertUnitStruc>();
            // The second query uses that row's CorpConvertBaseId together with toUnit. The first
            // match's ConvertFactor is the result.
            CorpConvertUnitStruc convertUnit = CorpConvertUnitDAL.primeClusterFields(baseUnit.CorpConvertBaseId, toUnit);
            try
            {
                convertUnits = CorpConvertUnitDAL.getByCluster(convertUnit);
            }
            catch { }

            if (convertUnits.Count <= 0)
            {
                return Result;
            }
            Result = convertUnits[0].ConvertFactor;
            return Result;
        }



    }

}
