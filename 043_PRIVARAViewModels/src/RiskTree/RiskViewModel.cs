/*
 * Wraps one case-list DataRow for the risk tree grid: Incremental reads and writes the
 * "RiskOfCase" column, Inherited and Compounded read the "Inherited" and "Combined" columns, and
 * Multiply and Equals return fixed "X" and "=" strings for display columns.
 */
using System;
using System.Data;
using PRIVARA.ViewModels.IncRec;

namespace PRIVARA.ViewModels.RiskTree
{
    public class RiskViewModel : IncRecDataRowViewModel
    {
        #region --Constants---------------------------------
        public const string IncrementalPropertyName = "Incremental";
        public const string IncrementalColumnLabel = "Case";
        public const string InheritedPropertyName = "Inherited";
        public const string CompoundedPropertyName = "Compounded";
        public const string CompoundedColumnLabel = "Total";
        public const string MultiplyPropertyName = "Multiply";
        public const string EqualsPropertyName = "Equals";
        #endregion

        #region --Constants---------------------------------
        private const string MultiplyValue = "X";
        private const string EqualsValue = "=";
        #endregion

        public RiskViewModel(DataRow row) : base(row)
        {
        }

        #region --Public Properties-------------------------
        public double Incremental
        {
            get => GetRowValue<double>("RiskOfCase");
            set
            {
                // double.Epsilon is the smallest positive double, so this skips only a value equal
                // to the stored one; re-setting it then raises no notifications.
                if ((Math.Abs(GetRowValue<double>("RiskOfCase") - value) < double.Epsilon)) { return; }
                SetRowValue("RiskOfCase", value);
                OnPropertyChanged(IncrementalPropertyName);

                // These are read straight from the row, whose dependent columns RiskTreeDataHelper
                // recomputes when "RiskOfCase" changes, so bindings must re-read them.
                OnPropertyChanged(InheritedPropertyName);
                OnPropertyChanged(CompoundedPropertyName);
            }
        }

        public double Inherited => GetRowValue<double>(InheritedPropertyName);
        /// <summary>
        /// The property name differs from the column name "Combined".
        /// </summary>
        public double Compounded => GetRowValue<double>("Combined");
        public string Multiply => MultiplyValue;
        public string Equals => EqualsValue;
        #endregion --Public Properties------------------------
    }
}
