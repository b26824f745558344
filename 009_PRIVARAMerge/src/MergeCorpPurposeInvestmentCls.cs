/*
 * Merges corporate investment categories from a source database into the target database. One
 * routine runs a stored procedure with the source database name. Another copies each source
 * category whose label the target lacks, remaps its report category by label, and records
 * source-to-target id pairs in a mapping table it creates when absent. Helpers look up a single
 * value and compute a next id, and a nested comparer orders purpose-investment records. The source
 * database name is joined directly in front of "Corp.", so it must already end with its own
 * separator, e.g. "SrcDb.".
 */
namespace PRIVARA.Merge {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using PRIVARA.PhaseConfig.Matching;
    using PRIVARA.PhdSql.CreateDal;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Tbm;

    public static class MergeCorpPurposeInvestmentCls {
        /// <summary>
        /// Call SP to matach and update the InvestmentCatId for PurposeInvestmentId
        /// </summary>
        public static int Add_Corp_InvstCat_PurpInvst(string sSrcDB, IPhdAdo phdAdo) {
            try {
                phdAdo.clearParameters();
                phdAdo.AddInputParameter("srcDB", sSrcDB);
                phdAdo.CmdText = "PhdMerge.Corp_UpsertInvestment";
                phdAdo.CmdType = CommandType.StoredProcedure;
                return phdAdo.ExecuteNonQuery();
            }
            catch (Exception ex) {
                throw new Exception("Error in SP PhdMerge.Corp_UpsertInvestment in Add_Corp_InvstCat_PurpInvst.", ex);
            }
        }

        public static int Add_Remaining_CorpInvstCat(string sSourceServerDBName, IPhdAdo objPhdAdoSource, IPhdAdo phdAdoTarget) {
            try {
                string sSqlString = "";
                string sInvCatIdS, sInvCatLblS, sReptCatLblS, sReptCatIdS;
                int nDNDel, nQJE, nReptCatId;
                var dtCorpInvType = new DataTable();
                // The query runs on the target connection and reaches the source through the name
                // prefix. Labels are the match key, so any source category whose label already
                // exists in the target is skipped entirely.
                sSqlString = "SELECT SRC.InvestmentCatId, SRC.Label, SRC.DoNotDelete, SRC.RunAfterEcl, SRC.ReportCategoryId FROM " + sSourceServerDBName + "Corp.InvestmentCat SRC WHERE SRC.Label not in(Select TRG.Label from Corp.InvestmentCat TRG)";
                dtCorpInvType = phdAdoTarget.LoadDataTable(sSqlString, "Corp.InvestmentCat");
                if (dtCorpInvType.Rows.Count > 0) {
                    foreach (DataRow dr in dtCorpInvType.Rows) {
                        sInvCatIdS = dr[0].ToString().TrimEnd(); //Source InvestmentCatId
                        sInvCatLblS = dr[1].ToString().TrimEnd(); // Source InvestmentCat Label
                        nDNDel = Convert.ToInt32(dr[2].ToString());
                        nQJE = Convert.ToInt32(dr[3].ToString());
                        sReptCatIdS = dr[4].ToString(); //Source ReportCategoryId

                        //Get ReportCategory Label from source DB ReportCategoryId
                        sReptCatLblS = Get_ValuefromTable("Label", sSourceServerDBName + "Corp.ReportCategory", "ReportCategoryId", sReptCatIdS, phdAdoTarget);
                        // The report category is remapped through its label: source id, then
                        // source label, then the target id with that label. For example, source id
                        // 7 labelled "Equity" becomes whichever target id carries "Equity". If the
                        // target has no such label, the lookup throws and the whole call fails.
                        nReptCatId = Convert.ToInt32(Get_ValuefromTable("ReportCategoryId", "Corp.ReportCategory", "Label", sReptCatLblS, phdAdoTarget));
                        //insert InvestmentCat

                        sSqlString = "Insert into Corp.InvestmentCat " +
                                                    "(Label, DoNotDelete, RunAfterEcl, ReportCategoryId ) " +
                                                    "Values('" + sInvCatLblS.Replace("'", "''") + "'" + ",  " + nDNDel.ToString() + ", " + nQJE.ToString() + ", " + nReptCatId.ToString() + ")";

                        // InvestmentCatId is not supplied, so the id for the new row comes from
                        // the target table itself. That is why it is read back by label
                        // afterwards.
                        phdAdoTarget.ExecuteNonQuery(sSqlString);

                        //Create MergeCorp_PurposeInvestmentId table
                        sSqlString = "IF OBJECT_ID(N'Corp.MergeCorp_PurposeInvestmentId', N'U') IS NULL CREATE TABLE Corp.MergeCorp_PurposeInvestmentId(SourceInvestmentId [int], TargetInvestmentId [int]); ";
                        // This check runs for every copied row, but it only creates the table the
                        // first time.
                        phdAdoTarget.ExecuteNonQuery(sSqlString);

                        var nInvestmentId = 0;
                        // The id recorded here is the InvestmentCatId of the row inserted above,
                        // found by its label through phdAdoTarget.
                        nInvestmentId = Convert.ToInt32(Get_ValuefromTable("InvestmentCatId", "Corp.InvestmentCat", "Label", sInvCatLblS, phdAdoTarget));

                        //Insert into MergeCorp_PurposeInvestmentId
                        sSqlString = "Insert into Corp.MergeCorp_PurposeInvestmentId (SourceInvestmentId, TargetInvestmentId) " +
                                                    "Values('" + sInvCatIdS.Replace("'", "''") + "'" + ",  " + nInvestmentId.ToString() + ");";
                        // The source id is written as a quoted string into an int column.
                        phdAdoTarget.ExecuteNonQuery(sSqlString);
                    }
                    // Returns 1 when at least one category was copied and 0 when none were, not
                    // the number of rows.
                    return 1;
                }
                else
                    return 0;

            }
            catch (Exception ex) {
                throw new Exception("Error in Add_Remaining_CorpInvstCat().", ex);
            }
        }
        public static int Get_MaxIDfromTable(string sFieldName, string sTableName) {
            var sqlText = "";
            try {
                // Opens its own connection instead of taking one from the caller.
                IPhdAdo phdAdo = phdSqlDalCl.CreatePhdSqlDal(true);
                phdAdo.openConnection();
                // With ISNULL and the later +1, an empty table gives 2, and a maximum of 10 gives
                // 11.
                sqlText = "SELECT ISNULL(max( " + sFieldName + "),1) FROM " + sTableName;
                return phdAdo.ExecuterScalar<int>(sqlText, CommandType.Text) + 1;
            }
            catch (Exception ex) {
                throw new Exception("Error in " + sTableName + " Get_MaxIDfromTable().", ex);
            }
        }

        public static string Get_ValuefromTable(string sSelFieldName, string sTblName, string sWhereFieldName, string sWhereFieldVal, IPhdAdo phdAdo) {
            try {
                string sSqlString = "";
                // A null match value is treated as an empty string, and single quotes are doubled
                // before the value is placed in the SQL text.
                sSqlString = "Select " + sSelFieldName + " from " + sTblName + " where " + sWhereFieldName + " = '" + (sWhereFieldVal ?? "").Replace("'", "''") + "'";
                // Only the first column of the first row is returned. With no matching row,
                // indexing Rows[0] throws, and the error is rewrapped below.
                return phdAdo.LoadDataTable(sSqlString, sTblName).Rows[0][0].ToString().TrimEnd();
            }
            catch (Exception ex) {
                // The message is fixed, so the table and field that failed appear only in the
                // inner exception.
                throw new Exception("Error in Get_ValuefromTable() in Add_CorpInvestType.", ex);
            }
        }

        /// <summary>
		/// Sorts CorpPurposeInvestmentStruc items by ModelCashTemplateId, then InvestmentCatId
		/// </summary>
		public class CorpPurposeInvestmentMergeComparer : IComparer<CorpPurposeInvestmentStruc> {
            /// <summary>
            /// Orders by ModelCashTemplateId first and uses InvestmentCatId only to break ties. For
            /// example, (1, 9) sorts before (2, 3).
            /// </summary>
            int IComparer<CorpPurposeInvestmentStruc>.Compare(CorpPurposeInvestmentStruc sourceStruc, CorpPurposeInvestmentStruc targetStruc) {
                if (sourceStruc.ModelCashTemplateId < targetStruc.ModelCashTemplateId)
                    return -1;
                if (sourceStruc.ModelCashTemplateId > targetStruc.ModelCashTemplateId)
                    return 1;
                if (sourceStruc.InvestmentCatId < targetStruc.InvestmentCatId)
                    return -1;
                if (sourceStruc.InvestmentCatId > targetStruc.InvestmentCatId)
                    return 1;
                // Returns 0 only when both keys are equal.
                return 0;
            }
        }
    }
}
