/*
 * Holds the settings for one export: an output path, an error code and text, and a set of
 * WorkTableCl tables, each paired with a label string. The tables fall into groups for model
 * template, model deck, balance pool, depreciation and form. It also builds a per-instance "tmp_"
 * name prefix when the object is created. There are no methods, so callers fill in and read the
 * properties in any order.
 */
using System;

using System.Globalization;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Tbm;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;


namespace PRIVARA.ViewModels.Classes
{
    public class ExportTables
	{
        public string Path { get; set; }

        #region ERror
        private string _error = null;
        public int ErrorCode { get; set; }
        public string Error
        {
            // Never returns null: a null or empty backing value is swapped for string.Empty on
            // read, so setting null is allowed and reads back as empty.
            get
            {
                if (string.IsNullOrEmpty(_error))
                {
                    _error = string.Empty;
                }
                return _error;
            }
            set
            {
                _error = value;
            }
        }
        #endregion ERror

        #region Model Template

        /// <summary>
        /// The class does not tie each table to its label, so callers must keep the two in step.
        /// </summary>
        public WorkTableCl ModelCashTemplate { get; set; }
        public string ModelCashTemplateLabel { get; set; }

        public WorkTableCl TemplateStaticVariable { get; set; }
        public string TemplateStaticVariableLabel { get; set; }

        #endregion Model Template


        #region Model Deck

        public WorkTableCl ModelDeckSegment { get; set; }
        public string ModelDeckSegmentLabel { get; set; }

        public WorkTableCl ModelDeck { get; set; }
        public string ModelDeckLabel { get; set; }

        public WorkTableCl LinkDate { get; set; }
        public string LinkDateLabel { get; set; }

        public WorkTableCl CashFormula { get; set; }
        public string CashFormulaLabel { get; set; }

        #endregion ModelDeck

        #region BalancePool

        public WorkTableCl BalancePool { get; set; }
        public string BalancePoolLabel { get; set; }

        public WorkTableCl Tranche { get; set; }
        public string TrancheLabel { get; set; }

        public WorkTableCl TrancheSegment { get; set; }
        public string TrancheSegmentLabel { get; set; }

        #endregion BalancePool



        public WorkTableCl Depreciation { get; set; }
        public string DepreciationLabel { get; set; }

        public WorkTableCl DepreciationSegment { get; set; }
        public string DepreciationSegmentLabel { get; set; }

        public WorkTableCl Form { get; set; }
        public string FormLabel { get; set; }




        /// <summary>
        /// Built once, at construction, and needs Common.CurrentUser to be set by then. For user 7
        /// at 3723456.5 ms after midnight, it gives "tmp_7_37234565_". Two instances made in the
        /// same millisecond by the same user get the same prefix.
        /// </summary>
        public string TmpStr = "tmp_" + Common.CurrentUser.CurrentUserId.ToString(CultureInfo.InvariantCulture) + "_" + DateTime.Now.TimeOfDay.TotalMilliseconds.ToString(CultureInfo.InvariantCulture).Replace(".", "") + "_";
    }
}
