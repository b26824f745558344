/*
 * Merges fiscal models through the shared static source case held on Export, keeping a scenario
 * open while the merge runs. When no interactive scenario is open, scenario 1 is opened first and
 * closed afterwards.
 */
using System.Collections.Generic;
using System.Windows;
using PRIVARA.Constants;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels.Classes
{
    public struct ImportTable
    {
        public WorkTableCl WorkTable { get; set; }
        public TableType TableType { get; set; }
        public string TableName { get; set; }
    }
    public class Merge
    {
        #region Fields

        protected static string ImportFile;

        #endregion Fields


        #region Methods


        public static void MergeFiscalModels(IPhdAdo ado, CaseEco instCaseEcoSrc, bool newModels, List<int> skipTemps)
        {
            // A source already set on Export wins over instCaseEcoSrc, which only fills an empty
            // slot.
            if (Export.CaseEcoSRC== null)
            {
                Export.CaseEcoSRC = instCaseEcoSrc;
            }
            var opened = false;
            if (Export.CaseEcoSRC.InteractiveScen <= 0)
            {
                opened = true;
                // A failed open is logged, yet the merge still runs.
                if (!Export.CaseEcoSRC.OpenScenario(1, true))
                {
                    LogCl.Instance.GuiLogError(Export.CaseEcoSRC.LastError);
                }
            }

            Export.MergeFiscalModels(ado, newModels, skipTemps);

            // Closes scenario 1 only when this method opened it, leaving an already open
            // interactive scenario as it was.
            if (opened)
            {
                Export.CaseEcoSRC.CloseScenario(1);
            }
        }
        #endregion
    }

}
