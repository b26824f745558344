/*
 * Holds one rule parameter's label, its declared type and its value, turning the value's stored
 * text into a typed field.
 */
using System;
using System.Linq;
using System.Data;
using PRIVARA.Common;
namespace PRIVARA.PhdSql.Evaluation
{
    /// <summary>
    /// Rule information clas, holds parameters associated with a particular Rule from the rules Table
    /// </summary>
    internal class PhdRuleParams
    {

        #region pubVariables
        internal string Label { get; set; }
        internal PhdVariantType ParamType { get; set; }
        internal PhdVariantClass ParamValue;
        #endregion

        #region pubMethods

        public PhdRuleParams()
        {
            ParamValue = new PhdVariantClass();
        }

        /// <summary>
        /// Only Double and Int are converted; any other type leaves ParamValue unchanged. Convert
        /// uses the current culture, so "1.5" can read differently by locale, non-numeric text
        /// throws FormatException, and a null string gives 0.
        /// </summary>
        internal void paramValue(PhdVariantType pType, string pValue)
        {
            switch (pType)
            {
                case PhdVariantType.Double:
                    this.ParamValue.currentType = PhdVariantType.Double;
                    this.ParamValue.DoubleField = System.Convert.ToDouble(pValue);
                    break;
                case PhdVariantType.Int:
                    this.ParamValue.currentType = PhdVariantType.Int;
                    this.ParamValue.IntField = System.Convert.ToInt32(pValue);
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
