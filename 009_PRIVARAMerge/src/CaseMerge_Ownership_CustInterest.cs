/*
 * Copies case ownership, adjusted ownership and custom interest rows from a source database into a
 * target database during a case merge, remapping ids through PhdMerge staging tables. Case ids
 * come from PhdMerge.TempMerge_CaseSrcTrgId, which IsNewCaseAdded splits into new cases and
 * existing cases. Qualifiers and products are matched either through the TempMerge_CorpQualifier
 * and TempMergeCorp_CorpProd maps or by finding the same Label in the target. Ownership is copied
 * either by one server-side cursor batch (ExecCaseOwnership, run from Add_TRG_CaseOwnership) or
 * row by row in C# with a bulk insert (AddUpdate_CaseOwnership), and source-to-target ownership id
 * pairs go to PhdMerge.TempMergeCorp_Ownership. AddUpdate_TRG_CaseAdjOwnership reads those pairs,
 * the custom interest methods read PhdMerge.TempMergeCorp_CaseInvestment, and rows without a pair
 * are not copied.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Controls;

using PRIVARA.PhdSql.Framework.Dal;
using UserManagementRes = PRIVARA.Resources.Properties.UIResources;


namespace PRIVARA.Merge
{
    /// <summary>
    /// Holds no merge state of its own; its methods share state through the PhdMerge staging tables
    /// in the target database and through the static MergeCls.sMsg_CaseMerge message, which each
    /// method clears and then sets to a success or error text.
    /// </summary>
    public class CaseMerge_Ownership_CustInterest
    {
        MergeCls _mergeCls;

        public CaseMerge_Ownership_CustInterest(MergeCls mergeCls)
        {
            _mergeCls = mergeCls;
        }

        /// <summary>
        /// Turns a value into a Unicode SQL string literal so it can be spliced into a WHERE
        /// clause: null becomes N'' and each single quote is doubled, so O'Neil becomes N'O''Neil'.
        /// The label lookups below pass this result as the value to match, which is why they do not
        /// add quotes of their own.
        /// </summary>
        private static string ToNStringLiteral(string sValue)
        {
            return "N'" + (sValue ?? string.Empty).Replace("'", "''") + "'";
        }


        /// <summary>
        /// Runs the whole ownership copy for one group of cases in one batch on the target
        /// connection. sSourceServerDBName is pasted directly in front of names such as
        /// Corp.LinkDate, so it must be empty or end with a dot; sSourceScenarioIds is pasted
        /// inside IN ( ) and must be a comma list of ids; newCasesAdded is compared with
        /// IsNewCaseAdded and is 1 for new cases and 0 for existing ones.
        /// </summary>
        public void ExecCaseOwnership(IPhdAdo phdAdo, string sSourceServerDBName, string sSourceScenarioIds,
            int newCasesAdded)
        {

            // One batch does the whole copy for one group of cases. It first deletes the target
            // ownership rows of the mapped cases whose qualifier is Ownership-typed and linked to
            // the selected source scenarios. Then, for each source ownership row, it inserts the
            // link date, inserts the ownership row that points at that link date, copies its
            // adjusted ownership and records the source-to-target id pair. The steps must stay in
            // this order, because each SET reads SCOPE_IDENTITY() from the INSERT just before it.
            // If an INSERT adds no row, the variable is set to NULL, and no adjusted row or map
            // pair is written for a NULL ownership id.
            string strSql =
                "DECLARE @trgOwnId int; DECLARE @srcOwnId int; DECLARE @trgLinkDateId int; SET CONTEXT_INFO 0x01010101; " +

                         "DELETE co FROM Cases.Ownership co INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t " +
                                            "ON co.CaseCaseId = t.CaseCaseIdTrg AND t.IsNewCaseAdded = " + newCasesAdded + " " +

                                            "INNER JOIN PhdMerge.TempMerge_CorpQualifier tcq " +
                                                "ON co.CorpQualifierId = tcq.TrgQualifierId " +

                                            "INNER JOIN " + sSourceServerDBName + "Corp.ScenarioQualifierLink scsql " +
                                                "ON scsql.CorpQualifierId = tcq.SrcQualifierId and scsql.CorpScenarioId in " +
                                                    " (" + sSourceScenarioIds + ") " +
                                                "INNER JOIN " + sSourceServerDBName + "Corp.QualifierType cqt " +
                                                    "ON scsql.CorpQualifierTypeId = cqt.CorpQualifierTypeId " +
                                                        "AND cqt.Label = N'Ownership' " +

                         "DECLARE ownCursor CURSOR FOR " +

                            "SELECT DISTINCT sco.CaseOwnershipId FROM " + sSourceServerDBName + "Cases.Ownership sco " +

                                "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON sco.CaseCaseId = t.CaseCaseIdSrc " +
                                     "AND t.IsNewCaseAdded = " + newCasesAdded + " " +

                                "INNER JOIN " + sSourceServerDBName + "Corp.ScenarioQualifierLink scsql " +
                                    "ON scsql.CorpQualifierId = sco.CorpQualifierId and scsql.CorpScenarioId in " +
                                   "(" + sSourceScenarioIds + ") " +

                                "INNER JOIN " + sSourceServerDBName + "Corp.QualifierType cqt " +
                                    "ON scsql.CorpQualifierTypeId = cqt.CorpQualifierTypeId " +
                                    "AND cqt.Label = N'Ownership' " +
                         "OPEN ownCursor " +
                         "FETCH NEXT FROM ownCursor " +

                         "INTO @srcOwnId " +
                         "WHILE @@FETCH_STATUS = 0 " +
                         "BEGIN " +

                              "INSERT INTO Corp.LinkDate(CaseCaseId, LinkDate, LinkTime, LinkType, Offset, " +
                                 "ProductId, LinkSegment, CumVal, TypeOf) " +
                              "SELECT t.CaseCaseIdTrg, LinkDate, LinkTime, LinkType, Offset, tp.CorpProdIdTrg, " +
                                     "LinkSegment, CumVal, TypeOf " +

                                  "FROM " + sSourceServerDBName + "Corp.LinkDate slk " +
                                        "INNER JOIN " + sSourceServerDBName + "Cases.Ownership sco " +
                                           "ON sco.CorpLinkDateId = slk.LinkDateId and sco.CaseOwnershipId = @srcOwnId " +

                                        "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON sco.CaseCaseId = t.CaseCaseIdSrc AND t.IsNewCaseAdded = " + newCasesAdded + " " +

                                        "INNER JOIN PhdMerge.TempMergeCorp_CorpProd tp ON slk.ProductId = tp.CorpProdIdSrc;" +

                              "SET @trgLinkDateId = CASE WHEN @@ROWCOUNT > 0 THEN SCOPE_IDENTITY() END;" +

                              "INSERT INTO Cases.Ownership(CaseCaseId, CorpQualifierId, Sequence, ReversionType, InitialBalance, WI, " +
                                "RI, NRI, NPI, DiscountRate, InterestRate, IncludeInvestments, ReversionValue, InterestType, " +
                                    "CorpProductId, ORRI, NPIAdjNetVolume, Action, CorpLinkDateId )" +

                              "SELECT t.CaseCaseIdTrg, tcq.TrgQualifierId, Sequence, ReversionType, InitialBalance, WI, " +
                                "RI, NRI, NPI, DiscountRate, InterestRate, IncludeInvestments, ReversionValue, InterestType, " +
                                       "tcp.CorpProdIdTrg, ORRI, NPIAdjNetVolume, Action, " +
                                       "@trgLinkDateId " +

                                    "FROM " + sSourceServerDBName + "Cases.Ownership sco " +

                                        "INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON sco.CaseCaseId = t.CaseCaseIdSrc " +
                                            "AND sco.CaseOwnershipId = @srcOwnId AND t.IsNewCaseAdded = " + newCasesAdded + " " +
                                        "INNER JOIN PhdMerge.TempMergeCorp_CorpProd tcp ON sco.CorpProductId = tcp.CorpProdIdSrc " +

                                        "INNER JOIN PhdMerge.TempMerge_CorpQualifier tcq ON sco.CorpQualifierId = tcq.SrcQualifierId;" +

                              "SET @trgOwnId = CASE WHEN @@ROWCOUNT > 0 THEN SCOPE_IDENTITY() END;" +

                              "INSERT INTO Cases.AdjOwnership(CaseOwnershipId, CorpProductId, RI, ORRI, NRI, WI) " +
                              "SELECT @trgOwnId, tcp.CorpProdIdTrg, scoa.RI, scoa.ORRI, scoa.NRI, scoa.WI " +

                                   "FROM " + sSourceServerDBName + "Cases.AdjOwnership scoa " +
                                    "INNER JOIN PhdMerge.TempMergeCorp_CorpProd tcp " +
                                        "ON scoa.CorpProductId = tcp.CorpProdIdSrc and scoa.CaseOwnershipId = @srcOwnId " +
                                        "WHERE @trgOwnId IS NOT NULL;" +

                              "IF @trgOwnId IS NOT NULL INSERT INTO PhdMerge.TempMergeCorp_Ownership(OwnershipIdSrc, OwnershipIdTrg, IsNewOwnershipAdded) " +
                                  "VALUES(@srcOwnId, @trgOwnId, 1);" +

                              "FETCH NEXT FROM ownCursor " +

                         "INTO @srcOwnId " +
                         "END " +
                        "CLOSE ownCursor; " +
                        "DEALLOCATE ownCursor; ";


            // The cursor is declared, used and deallocated inside this single batch. Any SQL error
            // comes back as an exception from ExecuteNonQuery and is left to the caller;
            // Add_TRG_CaseOwnership catches it and returns false.
            phdAdo.ExecuteNonQuery(strSql);

        }

        /// <summary>
        /// Rebuilds the ownership id map and then copies ownership for up to two case groups by
        /// calling ExecCaseOwnership: new cases when bAddorSkipNewCases is true, and existing cases
        /// when the Ownership entry in dictSelectedUserCaseAttbs is true. phdAdoSource is not read
        /// here, because the batch reaches the source through sSourceServerDBName. Returns true on
        /// success, and false after logging when any step throws.
        /// </summary>
        public bool Add_TRG_CaseOwnership(IPhdAdo phdAdoSource, IPhdAdo phdAdo,
        string sSourceServerDBName, string sSourceScenarioIds,
         bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)

        {
            try
            {
                // Drops and recreates the source-to-target ownership map, so each run starts with
                // no pairs. The primary key on OwnershipIdSrc makes a second pair for the same
                // source ownership id fail. The (-1, -1) product row lets source ownership and
                // link date rows whose product id is -1 pass the INNER JOIN on
                // TempMergeCorp_CorpProd and keep -1 in the target.
                string sSql = "" +
                                "DROP TABLE IF EXISTS PhdMerge.TempMergeCorp_Ownership;" +
                                "CREATE TABLE PhdMerge.TempMergeCorp_Ownership " +
                                "(OwnershipIdSrc int, OwnershipIdTrg int, " +
                                    "IsNewOwnershipAdded int PRIMARY KEY(OwnershipIdSrc));" +

                                "INSERT INTO PhdMerge.TempMergeCorp_CorpProd (CorpProdIdSrc, CorpProdIdTrg, IsNewCorpProdIdAdded) " +
                                        "VALUES(-1, -1, 0);";
                // The map table must exist before ExecCaseOwnership runs, because its batch
                // inserts pairs into it.
                phdAdo.ExecuteNonQuery(sSql);

                // add only new cases ownership - end user selection
                if (bAddorSkipNewCases == true)
                {
                    // Group 1 holds the cases that the case merge added as new target cases.
                    ExecCaseOwnership(phdAdo, sSourceServerDBName, sSourceScenarioIds, 1);
                }

                // The dictionary indexer throws KeyNotFoundException when the Ownership key is
                // absent; the catch below turns that into a logged false result.
                if (dictSelectedUserCaseAttbs[UserManagementRes.Ownership] == true)
                {
                    // Group 0 holds source cases mapped onto cases that already exist in the
                    // target, so their current target ownership is deleted and replaced by the
                    // batch.
                    ExecCaseOwnership(phdAdo, sSourceServerDBName, sSourceScenarioIds, 0);
                }

                return true;

            }
            catch (Exception ex)
            {
                // The error text keeps the full exception string for the UI, while MergeLogger
                // receives the exception object; the method then falls through to return false
                // rather than rethrowing.
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseOwnership()." + ex;
                MergeCls.MergeLogger("Error in Add_TRG_CaseOwnership().", ex);
            }
            return false;
        }

        /// <summary>
        /// Copies ownership in C# for one group of cases chosen by sSelValNewExist ("New" or
        /// "Existing"), and only when the Ownership attribute is selected. For each selected source
        /// scenario it finds the Ownership qualifiers, collects the source cases that use them, and
        /// for each mapped case builds target ownership rows, remapping qualifier and product by
        /// label and the link date through AddGetCases_LinkDate. It then deletes the group's target
        /// ownership, bulk inserts the rows and records ownership id pairs. Errors are rethrown
        /// wrapped, unlike Add_TRG_CaseOwnership.
        /// </summary>
        public bool AddUpdate_CaseOwnership(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSelValNewExist,
        string sSourceServerDBName, string sSourceScenarioIds,
         bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            int sRowCountIdExists3, iRowCountSelect, iRowCountOwnership, iRowCountCases;
            string sSQL = "";
            string sOwnershipIdTrg, sCaseCaseIdTrg, sQualifierIdTrg, sSequence, sReversionType, sInitialBalance, sWI, sRI, sNRI, sNPI;
            string sDiscountRate, sInterestRate, sOwnershipIdSrc, sReversionValue, sInterestType, sCorpProductIdSrc, sCorpProductIdTrg;
            string sORRI, sNPIAdjNetVolume, sAction, sUWICaseTypeIdSrc, sIncludeInvestments, sUWICaseTypeLabelSrc, sIdExists;
            string sUWICaseTypeId, sCaseCaseIdSrc, sLinkDateIdTrg, sLinkDateIdSrc;
            string stralterFK_stmt = "";
            List<string> sCaseIdsList = new List<string>();


            // count(*) over dbo.sysobjects with object_id gives 0 when the case map table does not
            // exist, because object_id then returns NULL.
            sSQL = "select count(*) as IsExists FROM dbo.sysobjects where id = " + "object_id(N'PhdMerge.TempMerge_CaseSrcTrgId') ";
            sRowCountIdExists3 = phdAdo.ExecuterScalar<int>(sSQL, CommandType.Text);
            // As the code uses it, arrCasesId keeps a row count in [0,0] and the source and target
            // case ids in columns 1 and 2 of each row; the single-row default holds only the
            // count.
            string[,] arrCasesId = new string[1, 3];
            if (sRowCountIdExists3 > 0)
            {

                sSQL = "SELECT CaseCaseIdSrc, CaseCaseIdTrg, IsNewCaseAdded FROM PhdMerge.TempMerge_CaseSrcTrgId " +
                    "WHERE CaseCaseIdSrc <> 0";

                System.Data.DataTable dtselect = new DataTable();
                // The DataTable serves only to test for rows; the array is then loaded again by
                // Load2DArr_FromSQLQuery, whose result replaces the array allocated just above.
                dtselect = phdAdo.LoadDataTable(sSQL, "PhdMerge.TempMerge_CaseSrcTrgId");
                if (dtselect.Rows.Count > 0)
                {
                    arrCasesId = new string[dtselect.Rows.Count, 3];
                    arrCasesId = MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSQL, phdAdo, "PhdMerge.TempMerge_CaseSrcTrgId");
                }
            }
            else
            {
                arrCasesId = new string[1, 3];
            }

            // Forces the count to zero, so the per-case work below runs only if the "New" or
            // "Existing" branch reloads the array with rows of its own group.
            arrCasesId[0, 0] = "0";

            // Reads every source link date with its case id through the source connection; only
            // the row count is used, to size arrLinkDateCaseId.
            sSQL = "SELECT LinkDateId, CaseCaseId FROM " + sSourceServerDBName + "Corp.LinkDate";

            System.Data.DataTable dtLinkDateCases = phdAdoSource.LoadDataTable(sSQL, "Corp.LinkDate");
            // There is one slot per source link date, with the count kept in [0,0]. The array keeps
            // at least one row, so the count can be written when the source Corp.LinkDate is empty.
            string[,] arrLinkDateCaseId = new string[Math.Max(dtLinkDateCases.Rows.Count, 1), 3];
            // The slot count starts at zero; each copied ownership row raises it by one.
            arrLinkDateCaseId[0, 0] = "0";

            try
            {
                // These fields are filled per ownership row below; starting them empty keeps them
                // assigned for the compiler before the loops run.
                sInterestRate = ""; sDiscountRate = ""; sNPI = ""; sNRI = ""; sRI = ""; sWI = "";
                sInitialBalance = ""; sReversionType = ""; sSequence = ""; sQualifierIdTrg = ""; sCaseCaseIdTrg = ""; sOwnershipIdTrg = "";
                sOwnershipIdSrc = ""; sCaseCaseIdSrc = ""; sUWICaseTypeId = ""; sIdExists = ""; sUWICaseTypeLabelSrc = "";

                MergeCls.sMsg_CaseMerge = "";

                // In-memory copy of Cases.Ownership rows that is bulk inserted at the end. Columns
                // are added in the same order as the values in the Rows.Add call below, and
                // IncludeInvestments and NPIAdjNetVolume are int columns that receive the strings
                // "1" or "0", which DataTable converts.
                DataTable dtforCorpOwnership = new DataTable();
                dtforCorpOwnership.Columns.Add("CaseOwnershipId", typeof(string));
                dtforCorpOwnership.Columns.Add("CaseCaseId", typeof(string));
                dtforCorpOwnership.Columns.Add("CorpQualifierId", typeof(string));
                dtforCorpOwnership.Columns.Add("Sequence", typeof(string));
                dtforCorpOwnership.Columns.Add("ReversionType", typeof(string));
                dtforCorpOwnership.Columns.Add("InitialBalance", typeof(string));
                dtforCorpOwnership.Columns.Add("WI", typeof(string));
                dtforCorpOwnership.Columns.Add("RI", typeof(string));
                dtforCorpOwnership.Columns.Add("NRI", typeof(string));
                dtforCorpOwnership.Columns.Add("NPI", typeof(string));
                dtforCorpOwnership.Columns.Add("DiscountRate", typeof(string));
                dtforCorpOwnership.Columns.Add("InterestRate", typeof(string));
                dtforCorpOwnership.Columns.Add("IncludeInvestments", typeof(int));
                dtforCorpOwnership.Columns.Add("ReversionValue", typeof(string));
                dtforCorpOwnership.Columns.Add("InterestType", typeof(string));
                dtforCorpOwnership.Columns.Add("CorpProductId", typeof(string));
                dtforCorpOwnership.Columns.Add("ORRI", typeof(string));
                dtforCorpOwnership.Columns.Add("NPIAdjNetVolume", typeof(int));
                dtforCorpOwnership.Columns.Add("Action", typeof(string));
                dtforCorpOwnership.Columns.Add("CorpLinkDateId", typeof(string));

                // Placeholder values for the CaseOwnershipId column: -1 for the first staged row,
                // -2 for the second and so on, so no staged row shares a value.
                int addownid = -1;
                // When Ownership is not selected, nothing is staged or deleted, stralterFK_stmt
                // stays empty and the method returns true without changing the target.
                if (dictSelectedUserCaseAttbs[UserManagementRes.Ownership] == true)
                {

                    // Checked again here so the group branches below run only when the case map
                    // table exists.
                    sSQL = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = " + "object_id(N'PhdMerge.TempMerge_CaseSrcTrgId') ";
                    sRowCountIdExists3 = phdAdo.ExecuterScalar<int>(sSQL, CommandType.Text);
                    if (sRowCountIdExists3 > 0)
                    {
                        // "New" loads the cases with IsNewCaseAdded = 1; if there are none, the
                        // count stays 0 and nothing below runs for this group.
                        if (sSelValNewExist == "New")
                        {
                            DataTable dtselect = new DataTable();
                            sSQL = "SELECT CaseCaseIdSrc, CaseCaseIdTrg, IsNewCaseAdded FROM PhdMerge.TempMerge_CaseSrcTrgId " +
                                    "where CaseCaseIdSrc <> 0 AND IsNewCaseAdded = 1";
                            dtselect = phdAdo.LoadDataTable(sSQL, "PhdMerge.TempMerge_CaseSrcTrgId");
                            if (dtselect.Rows.Count > 0)
                            {
                                arrCasesId = MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSQL, phdAdo, "PhdMerge.TempMerge_CaseSrcTrgId");
                            }
                            // A non-empty comma string from column 2 is what allows the delete
                            // and, later, the copy section.
                            if (Convert.ToInt32(arrCasesId[0, 0]) > 0)
                            {
                                stralterFK_stmt = "";
                                stralterFK_stmt = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(arrCasesId, 2);
                                if (!string.IsNullOrEmpty(stralterFK_stmt))
                                {
                                    // This delete is limited by IsNewCaseAdded, so it removes
                                    // target ownership only for the selected group of cases.
                                    // Setting stralterFK_stmt is what later allows the copy at the
                                    // end to run.
                                    sSQL = "Delete co from Cases.Ownership co INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON co.CaseCaseId = t.CaseCaseIdTrg" +
                                           " AND t.IsNewCaseAdded = 1";
                                    phdAdo.ExecuteNonQuery(sSQL);
                                }
                            }
                        }
                        // "Existing" mirrors the "New" branch with IsNewCaseAdded = 0; the delete
                        // then removes the target ownership of existing mapped cases before their
                        // rows are copied again.
                        if (sSelValNewExist == "Existing")
                        {
                            DataTable dtselect = new DataTable();
                            sSQL = "SELECT CaseCaseIdSrc, CaseCaseIdTrg, IsNewCaseAdded FROM PhdMerge.TempMerge_CaseSrcTrgId " +
                                    "where CaseCaseIdSrc <> 0 AND IsNewCaseAdded = 0";
                            dtselect = phdAdo.LoadDataTable(sSQL, "PhdMerge.TempMerge_CaseSrcTrgId");
                            if (dtselect.Rows.Count > 0)
                            {
                                arrCasesId = MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSQL, phdAdo, "PhdMerge.TempMerge_CaseSrcTrgId");
                            }
                            // Only the count from this group's reload decides whether the delete
                            // runs.
                            if (Convert.ToInt32(arrCasesId[0, 0]) > 0)
                            {
                                stralterFK_stmt = "";
                                stralterFK_stmt = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(arrCasesId, 2);
                                if (!string.IsNullOrEmpty(stralterFK_stmt))
                                {
                                    sSQL = "Delete co from Cases.Ownership co INNER JOIN PhdMerge.TempMerge_CaseSrcTrgId t ON co.CaseCaseId = t.CaseCaseIdTrg" +
                                           " AND t.IsNewCaseAdded = 0";
                                    phdAdo.ExecuteNonQuery(sSQL);
                                }
                            }
                        }

                        // Per-case copying needs at least one mapped case in the group just
                        // loaded.
                        if (Convert.ToInt32(arrCasesId[0, 0]) > 0)
                        {
                            // The scenario ids are read from the source connection; each scenario
                            // found is processed in turn, and a scenario id with no row is skipped
                            // silently.
                            sSQL = "SELECT CorpScenarioId,Label FROM Corp.Scenario where CorpScenarioId in(" + sSourceScenarioIds + ")";

                            DataTable dtScnrio = new DataTable();
                            dtScnrio = phdAdoSource.LoadDataTable(sSQL, "Corp.Scenario");

                            iRowCountSelect = 0;
                            if (dtScnrio.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dtScnrio.Rows)
                                {
                                    sOwnershipIdTrg = ""; sQualifierIdTrg = ""; sUWICaseTypeId = "";

                                    sIdExists = dr[0].ToString().TrimEnd();
                                    if (!string.IsNullOrEmpty(sIdExists))
                                    {
                                        // Looks up the Ownership qualifier type id in the source;
                                        // the literal holds no quote, so no escaping is needed.
                                        sUWICaseTypeLabelSrc = "Ownership";
                                        sSQL = "SELECT CorpQualifierTypeId FROM Corp.QualifierType where Label = '" +
                                                sUWICaseTypeLabelSrc + "'";
                                        sUWICaseTypeIdSrc = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoSource, sSQL).ToString();

                                        // Collects the Ownership-typed qualifiers linked to this
                                        // one scenario; DISTINCT keeps each qualifier id once in
                                        // the list.
                                        sSQL = "SELECT Distinct CorpQualifierId FROM Corp.ScenarioQualifierLink where CorpQualifierTypeId = " +
                                                 sUWICaseTypeIdSrc + " AND CorpScenarioId = " + sIdExists;
                                        DataTable dtScnrioqualLink = new DataTable();
                                        dtScnrioqualLink = phdAdoSource.LoadDataTable(sSQL, "Corp.ScenarioQualifierLink");
                                        int iRowCountScqualLink = 0;
                                        List<string> sValueList_Src_temp = new List<string>();
                                        if (dtScnrioqualLink.Rows.Count > 0)
                                        {
                                            foreach (DataRow drScenQualLink in dtScnrioqualLink.Rows)
                                            {
                                                // The row is read by index rather than through the
                                                // foreach variable; both walk the same rows in the
                                                // same order, so the counter always matches the
                                                // current row.
                                                sUWICaseTypeId = dtScnrioqualLink.Rows[iRowCountScqualLink][0].ToString().TrimEnd();
                                                sValueList_Src_temp.Add(sUWICaseTypeId);
                                                iRowCountScqualLink = iRowCountScqualLink + 1;
                                            }
                                            // The qualifier ids become a comma list for the IN
                                            // clause of the next query.
                                            sUWICaseTypeId = MergeCorporateDataCls.SeparateValueswithCommaFromaList(sValueList_Src_temp);
                                        }

                                        // A scenario with no Ownership qualifiers adds no cases
                                        // and is skipped.
                                        if (sValueList_Src_temp.Count == 0)
                                        {
                                            continue;
                                        }
                                        // Finds the source cases that hold ownership under any of
                                        // these qualifiers, through the source connection.
                                        sSQL = "SELECT Distinct CaseCaseId FROM Cases.Ownership where CorpQualifierId in(" + sUWICaseTypeId + ")";
                                        DataTable dtCaseIds = new DataTable();
                                        dtCaseIds = phdAdoSource.LoadDataTable(sSQL, "Cases.Ownership");
                                        int iRowCountCaseIds = 0;
                                        // Marks where this scenario's new cases start in
                                        // sCaseIdsList, so the scan below looks only at cases
                                        // first seen in this scenario.
                                        int iCaseListStart = sCaseIdsList.Count;
                                        if (dtCaseIds.Rows.Count > 0)
                                        {
                                            foreach (DataRow drCaseId in dtCaseIds.Rows)
                                            {
                                                sCaseCaseIdSrc = dtCaseIds.Rows[iRowCountCaseIds][0].ToString().TrimEnd();
                                                // sCaseIdsList keeps the cases of earlier
                                                // scenarios, so each case is added once and each
                                                // scenario scans only the cases it added.
                                                if (!sCaseIdsList.Contains(sCaseCaseIdSrc))
                                                    sCaseIdsList.Add(sCaseCaseIdSrc);
                                                iRowCountCaseIds = iRowCountCaseIds + 1;
                                            }
                                        }

                                        // Resumes the link date slot count left by earlier
                                        // scenarios so their pairs are not overwritten.
                                        iRowCountSelect = Convert.ToInt32(arrLinkDateCaseId[0, 0]);
                                        // For each mapped case of the group, checks whether its
                                        // source id (column 1) is among this scenario's new case
                                        // ids; with m mapped cases and k new ids this makes m
                                        // times k comparisons.
                                        for (iRowCountCases = 0; iRowCountCases < Convert.ToInt32(arrCasesId[0, 0]); iRowCountCases++)
                                        {
                                            for (int iRowCountCaseList = iCaseListStart; iRowCountCaseList < sCaseIdsList.Count; iRowCountCaseList++)
                                            {
                                                if (string.Compare(arrCasesId[iRowCountCases, 1], sCaseIdsList[iRowCountCaseList]) == 0)
                                                {
                                                    sCaseCaseIdSrc = sCaseIdsList[iRowCountCaseList];

                                                    DataTable dtCasesOwnership = new DataTable();
                                                    // Loads every ownership row of the matched source
                                                    // case, ordered by id, not only those under this
                                                    // scenario's qualifiers; the qualifier label lookup
                                                    // below decides which rows are kept.
                                                    sSQL = "SELECT CaseOwnershipId,CaseCaseId,CorpQualifierId,Sequence,ReversionType,InitialBalance,WI,RI,NRI,NPI " +
                                                         ",DiscountRate, InterestRate,IncludeInvestments,ReversionValue,InterestType, CorpProductId,ORRI,NPIAdjNetVolume,Action " +
                                                         ",CorpLinkDateId FROM " + sSourceServerDBName + "Cases.Ownership where CaseCaseId = " + sCaseCaseIdSrc +
                                                         " Order By  CaseOwnershipId, CaseCaseId";
                                                    dtCasesOwnership = phdAdoSource.LoadDataTable(sSQL, "Cases.Ownership");

                                                    iRowCountOwnership = 0;
                                                    // The target case id is found in arrCasesId from the
                                                    // source case id and is used for every ownership row
                                                    // of this case.
                                                    sCaseCaseIdTrg = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sCaseCaseIdSrc, arrCasesId);
                                                    if (dtCasesOwnership.Rows.Count > 0)
                                                    {
                                                        foreach (DataRow drOwn in dtCasesOwnership.Rows)
                                                        {
                                                            sOwnershipIdSrc = dtCasesOwnership.Rows[iRowCountOwnership][0].ToString().TrimEnd();

                                                            // The qualifier is matched by Label: the source
                                                            // label is read through the source connection,
                                                            // quoted with ToNStringLiteral, and looked up in the
                                                            // target Corp.Qualifier.
                                                            sUWICaseTypeId = dtCasesOwnership.Rows[iRowCountOwnership][2].ToString().TrimEnd();
                                                            sUWICaseTypeLabelSrc = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "Label",
                                                                sSourceServerDBName + "Corp.Qualifier", "CorpQualifierId", sUWICaseTypeId, "Source");
                                                            sUWICaseTypeLabelSrc = ToNStringLiteral(sUWICaseTypeLabelSrc);
                                                            sQualifierIdTrg = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "CorpQualifierId",
                                                               "Corp.Qualifier", "Label", sUWICaseTypeLabelSrc, "");

                                                            // If the qualifier label has no match in the target,
                                                            // this ownership row is skipped.
                                                            if (string.IsNullOrEmpty(sQualifierIdTrg))
                                                            {
                                                                iRowCountOwnership = iRowCountOwnership + 1;
                                                                continue;
                                                            }

                                                            sSequence = dtCasesOwnership.Rows[iRowCountOwnership][3].ToString().TrimEnd();
                                                            sReversionType = dtCasesOwnership.Rows[iRowCountOwnership][4].ToString().TrimEnd();
                                                            sInitialBalance = dtCasesOwnership.Rows[iRowCountOwnership][5].ToString().TrimEnd();
                                                            sWI = dtCasesOwnership.Rows[iRowCountOwnership][6].ToString().TrimEnd();
                                                            sRI = dtCasesOwnership.Rows[iRowCountOwnership][7].ToString().TrimEnd();
                                                            sNRI = dtCasesOwnership.Rows[iRowCountOwnership][8].ToString().TrimEnd();
                                                            sNPI = dtCasesOwnership.Rows[iRowCountOwnership][9].ToString().TrimEnd();
                                                            sDiscountRate = dtCasesOwnership.Rows[iRowCountOwnership][10].ToString().TrimEnd();
                                                            sInterestRate = dtCasesOwnership.Rows[iRowCountOwnership][11].ToString().TrimEnd();

                                                            // A bit column reads back as "True" or "False"
                                                            // through ToString, so "True" becomes "1"; any other
                                                            // value, including NULL (an empty string), becomes
                                                            // "0".
                                                            sIncludeInvestments = dtCasesOwnership.Rows[iRowCountOwnership][12].ToString().TrimEnd();
                                                            if (sIncludeInvestments.ToLower() == "true")
                                                            {
                                                                sIncludeInvestments = "1";
                                                            }
                                                            else
                                                            {
                                                                sIncludeInvestments = "0";
                                                            }

                                                            sReversionValue = dtCasesOwnership.Rows[iRowCountOwnership][13].ToString().TrimEnd();
                                                            sInterestType = dtCasesOwnership.Rows[iRowCountOwnership][14].ToString().TrimEnd();

                                                            // Product ids below 1, such as 0 or -1, are copied
                                                            // unchanged; others are matched by Label in the
                                                            // target. An empty or non-numeric product id makes
                                                            // Convert.ToInt32 throw, which ends the method
                                                            // through the catch below.
                                                            sCorpProductIdSrc = dtCasesOwnership.Rows[iRowCountOwnership][15].ToString().TrimEnd();
                                                            if (Convert.ToInt32(sCorpProductIdSrc) < 1)
                                                            {
                                                                sCorpProductIdTrg = sCorpProductIdSrc;
                                                            }
                                                            else
                                                            {
                                                                string sProductLabel = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "Label",
                                                                    sSourceServerDBName + "Corp.Product", "CorpProductId", sCorpProductIdSrc, "Source");
                                                                sProductLabel = ToNStringLiteral(sProductLabel);
                                                                sCorpProductIdTrg = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "CorpProductId",
                                                                   "Corp.Product", "Label", sProductLabel, "");
                                                            }

                                                            sORRI = dtCasesOwnership.Rows[iRowCountOwnership][16].ToString().TrimEnd();

                                                            sNPIAdjNetVolume = dtCasesOwnership.Rows[iRowCountOwnership][17].ToString().TrimEnd();
                                                            if (sNPIAdjNetVolume.ToLower() == "true")
                                                            {
                                                                sNPIAdjNetVolume = "1";
                                                            }
                                                            else
                                                            {
                                                                sNPIAdjNetVolume = "0";
                                                            }
                                                            sAction = dtCasesOwnership.Rows[iRowCountOwnership][18].ToString().TrimEnd();

                                                            // The target link date id comes from
                                                            // AddGetCases_LinkDate, called with the source link
                                                            // date id and the case map.
                                                            sLinkDateIdSrc = dtCasesOwnership.Rows[iRowCountOwnership][19].ToString().TrimEnd();
                                                            sLinkDateIdTrg = MergeCorporateDataCls.AddGetCases_LinkDate(phdAdoSource, phdAdo,
                                                                sLinkDateIdSrc, arrCasesId, sSourceServerDBName);

                                                            // The current slot gets the link date pair and [0,0]
                                                            // holds the new count. For example, the first copied
                                                            // row writes slot 0 and sets [0,0] to "1"; after
                                                            // three rows [0,0] is "3" and slots 0 to 2 hold the
                                                            // pairs.
                                                            arrLinkDateCaseId[0, 0] = (iRowCountSelect + 1).ToString();
                                                            arrLinkDateCaseId[iRowCountSelect, 1] = sLinkDateIdSrc;
                                                            arrLinkDateCaseId[iRowCountSelect, 2] = sLinkDateIdTrg;

                                                            // The values follow the column order of
                                                            // dtforCorpOwnership, with the negative placeholder
                                                            // first and the remapped case, qualifier, product
                                                            // and link date ids in their positions.
                                                            dtforCorpOwnership.Rows.Add(addownid, sCaseCaseIdTrg, sQualifierIdTrg,
                                                                sSequence, sReversionType, sInitialBalance, sWI, sRI, sNRI, sNPI,
                                                                sDiscountRate, sInterestRate, sIncludeInvestments, sReversionValue, sInterestType,
                                                                sCorpProductIdTrg, sORRI, sNPIAdjNetVolume, sAction, sLinkDateIdTrg);
                                                            addownid = addownid - 1;
                                                            iRowCountOwnership = iRowCountOwnership + 1; iRowCountSelect = iRowCountSelect + 1;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

#region Delete and Copy Ownership from Source to Target

                // The copy runs only when the group's delete ran earlier, which is signalled by a
                // non-empty stralterFK_stmt.
                if (string.IsNullOrEmpty(stralterFK_stmt) == false)
                {
                    // After deleting cases, check if old ownership exists in the target.
                    sSQL = "SELECT co.CaseOwnershipId FROM Cases.Ownership co INNER JOIN " +
                                " PhdMerge.TempMerge_CaseSrcTrgId t ON co.CaseCaseId = t.CaseCaseIdTrg" +
                                " AND t.IsNewCaseAdded = " + (sSelValNewExist == "New" ? "1" : "0");
                    // An empty result means the group's target cases have no ownership left, so
                    // the staged rows are inserted; if any remain, nothing is inserted or mapped.
                    if (string.IsNullOrEmpty(MergeCorporateDataCls.Get_ValueStrfromTable(phdAdo, sSQL)) == true)
                    {
                        if (dtforCorpOwnership.Rows.Count > 0)
                        {
                            // All staged rows from every scenario go to Cases.Ownership in one
                            // bulk insert.
                            phdAdo.bulkInsert("Cases.Ownership", dtforCorpOwnership, false);
                            MergeCls.sMsg_CaseMerge = "Case Data Merged.";
                        }

                        // Builds ownership id pairs from the link date pairs: the source ownership
                        // is found by its source link date id and the target ownership by the new
                        // link date id. A pair is right only when each link date id belongs to one
                        // ownership row.
                        for (iRowCountSelect = 0; iRowCountSelect < Convert.ToInt32(arrLinkDateCaseId[0, 0]); iRowCountSelect++)
                        {
                            sLinkDateIdSrc = arrLinkDateCaseId[iRowCountSelect, 1];
                            sLinkDateIdTrg = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(sLinkDateIdSrc, arrLinkDateCaseId);
                            sOwnershipIdSrc = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "CaseOwnershipId",
                                sSourceServerDBName + "Cases.Ownership", "CorpLinkDateId", sLinkDateIdSrc, "Source");
                            sOwnershipIdTrg = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "CaseOwnershipId",
                                "Cases.Ownership", "CorpLinkDateId", sLinkDateIdTrg, "");

                            // The ids are pasted into VALUES as they are, so both lookups must
                            // return a numeric id for the insert to succeed; IsNewOwnershipAdded
                            // is always 1 here.
                            sSQL = "Insert into PhdMerge.TempMergeCorp_Ownership(OwnershipIdSrc,OwnershipIdTrg,IsNewOwnershipAdded) "
                                        + " Values(" + sOwnershipIdSrc + "," + sOwnershipIdTrg + "," + 1.ToString() + ")";

                            phdAdo.ExecuteNonQuery(sSQL);

                        }

                    }

                }

#endregion

                // Reached also when Ownership is not selected or no case rows match, so true does
                // not mean rows were copied.
                return true;
            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseOwnerships()." + ex;
                // The message keeps the full exception text, and the wrapped exception goes to the
                // caller instead of a false result.
                throw new Exception("Error in AddUpdate_CaseOwnerships().", ex);
            }
        }


        /// <summary>
        /// / Run after Case owneship is run.
        /// </summary>
        public bool AddUpdate_TRG_CaseAdjOwnership(IPhdAdo phdAdoSource, IPhdAdo phdAdo, string sSourceServerDBName)
        {
            // Replaces the target adjusted ownership of each mapped ownership pair: it reads the
            // pairs from PhdMerge.TempMergeCorp_Ownership, deletes the target Cases.AdjOwnership
            // rows of the target ids, reloads the source rows of the source ids, remaps ownership
            // and product ids and bulk inserts the result. If the map table is missing or empty,
            // nothing changes and true is returned.
            int iRowCountForDeclTarget = 0, iNewIdForDecline = 0;
            string sSQL = "";
            string sDeclProdId_Src = "", sDeclProdId_Trg = "", sQualifierLabel = "";
            string sCorpProduct = "", sRIDecimal = "", sOrriDecimal = "", sNRIDecimal = "", sWIDecimal = "", sCaseOwnershipId = "";


            try
            {
                MergeCls.sMsg_CaseMerge = "";

                // CaseAdjOwnershipId is an int and the other columns are float, while the values
                // added are strings; DataTable converts them on Rows.Add, and a value that does
                // not parse throws into the catch.
                DataTable dtForAdjOwnership = new DataTable();
                dtForAdjOwnership.Columns.Add("CaseAdjOwnershipId", typeof(int));
                dtForAdjOwnership.Columns.Add("CaseOwnershipId", typeof(string));
                dtForAdjOwnership.Columns.Add("CorpProductId", typeof(float));
                dtForAdjOwnership.Columns.Add("RI", typeof(float));
                dtForAdjOwnership.Columns.Add("ORRI", typeof(float));
                dtForAdjOwnership.Columns.Add("NRI", typeof(float));
                dtForAdjOwnership.Columns.Add("WI", typeof(float));

                iNewIdForDecline = 0;

                // New CaseAdjOwnershipId values start from the value Get_MaxIDfromTable returns
                // for the target table and rise by one for each staged row.
                iNewIdForDecline = MergeCorporateDataCls.Get_MaxIDfromTable("CaseAdjOwnershipId", "Cases.AdjOwnership",
                phdAdo);


                sSQL = "SELECT count(*) as IsExists FROM dbo.sysobjects where id = " + "object_id(N'PhdMerge.TempMergeCorp_Ownership') ";
                if (phdAdo.ExecuterScalar<int>(sSQL, CommandType.Text) > 0)
                {
                    DataTable dtselect = new DataTable();
                    // DISTINCT keeps one row per pair; the first query only tests for rows before
                    // the array load below.
                    sSQL = "SELECT Distinct OwnershipIdSrc, OwnershipIdTrg, IsNewOwnershipAdded FROM PhdMerge.TempMergeCorp_Ownership";
                    dtselect = phdAdo.LoadDataTable(sSQL, "PhdMerge.TempMergeCorp_Ownership");
                    if (dtselect.Rows.Count > 0)
                    {
                        string[,] arrCaseOwnershipId = new string[dtselect.Rows.Count, 3];
                        arrCaseOwnershipId[0, 0] = "0";

                        sSQL = "SELECT Distinct OwnershipIdSrc, OwnershipIdTrg, IsNewOwnershipAdded FROM PhdMerge.TempMergeCorp_Ownership";
                        arrCaseOwnershipId = MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSQL, phdAdo, "PhdMerge.TempMergeCorp_Ownership");

                        if (Convert.ToInt32(arrCaseOwnershipId[0, 0]) > 0)
                        {
                            // sQualifierLabel here holds the comma list built from column 1 of the
                            // map (source ownership ids) and sOrriDecimal the list from column 2
                            // (target ownership ids); both names are reused later for other
                            // values.
                            sQualifierLabel = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(arrCaseOwnershipId, 1);
                            sOrriDecimal = MergeCorporateDataCls.Get_StrwithCommafrom2DArr(arrCaseOwnershipId, 2);
                            // Deleting the target rows first lets the copy below replace, not add
                            // to, the adjusted ownership of each mapped target ownership.
                            sSQL = "Delete Cases.AdjOwnership where CaseOwnershipId in (" + sOrriDecimal + ")";
                            phdAdo.ExecuteNonQuery(sSQL);

                            // Source adjusted ownership rows are read in id order for the source
                            // ownership ids of the map.
                            sSQL = "Select CaseAdjOwnershipId, CaseOwnershipId, CorpProductId , RI , ORRI , NRI, WI " +
                                           "FROM " + sSourceServerDBName + "Cases.AdjOwnership where CaseOwnershipId in (" + sQualifierLabel + ") Order By  CaseAdjOwnershipId";
                            DataTable dtCasesAdjOwnership = new DataTable();
                            dtCasesAdjOwnership = phdAdoSource.LoadDataTable(sSQL, "Cases.AdjOwnership");


                            iRowCountForDeclTarget = 0;
                            if (dtCasesAdjOwnership.Rows.Count > 0)
                            {
                                foreach (DataRow dr in dtCasesAdjOwnership.Rows)
                                {
                                    // Maps the source CaseOwnershipId to its target id through the
                                    // ownership map array.
                                    sCaseOwnershipId = MergeCorporateDataCls.GetStr_SearchedValFrom2DArr(dtCasesAdjOwnership.Rows[iRowCountForDeclTarget][1].ToString().TrimEnd(),
                                        arrCaseOwnershipId);
                                    sDeclProdId_Src = dtCasesAdjOwnership.Rows[iRowCountForDeclTarget][2].ToString().TrimEnd();

                                    // The product is matched by Label: the source label is read,
                                    // quoted with ToNStringLiteral, then looked up in the target
                                    // Corp.Product.
                                    sQualifierLabel = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "Label",
                                        sSourceServerDBName + "Corp.Product", "CorpProductId", sDeclProdId_Src, "Source");
                                    sDeclProdId_Trg = ToNStringLiteral(sQualifierLabel);
                                    sCorpProduct = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "CorpProductId", "Corp.Product", "Label",
                                        sDeclProdId_Trg, "");

                                    sRIDecimal = dtCasesAdjOwnership.Rows[iRowCountForDeclTarget][3].ToString().TrimEnd();
                                    sOrriDecimal = dtCasesAdjOwnership.Rows[iRowCountForDeclTarget][4].ToString().TrimEnd();
                                    sNRIDecimal = dtCasesAdjOwnership.Rows[iRowCountForDeclTarget][5].ToString().TrimEnd();
                                    sWIDecimal = dtCasesAdjOwnership.Rows[iRowCountForDeclTarget][6].ToString().TrimEnd();

                                    // For example, if the start value is 500, the first staged row
                                    // gets 500 and the next 501.
                                    dtForAdjOwnership.Rows.Add(iNewIdForDecline, sCaseOwnershipId, sCorpProduct,
                                            sRIDecimal, sOrriDecimal, sNRIDecimal, sWIDecimal);
                                    iNewIdForDecline = iNewIdForDecline + 1;
                                    iRowCountForDeclTarget = iRowCountForDeclTarget + 1;
                                }
                            }
                        }
                    }


                    // One bulk insert writes all staged rows; with no staged rows the target is
                    // left as the delete above made it.
                    if (dtForAdjOwnership.Rows.Count > 0)
                    {
                        phdAdo.bulkInsert("Cases.AdjOwnership", dtForAdjOwnership, false);

                        MergeCls.sMsg_CaseMerge = "Case Data Merged.";
                    }
                }
                return true;
            }

            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_CaseAdjOwnerships()." + ex;
                // Errors are logged and reported as false instead of being rethrown.
                MergeCls.MergeLogger("Error in AddUpdate_CaseAdjOwnerships().", ex);
            }
            return false;
        }





        #region CustomInterest_TRG_Segment

        /// <summary>
        /// Runs the custom interest copy only when Investments is selected, passing "Investments"
        /// as the second string argument; the bAddorSkipNewCases flag is not used here. Returns
        /// true when nothing is selected, and wraps and rethrows any error.
        /// </summary>
        public bool Add_TRG_CaseCustomInterest(IPhdAdo phdAdoSource, IPhdAdo phdAdo,
                    string sSourceServerDBName, string sSourceScenarioIds,
                    bool bAddorSkipNewCases, Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            try
            {
                MergeCls.sMsg_CaseMerge = "";

                if (dictSelectedUserCaseAttbs[UserManagementRes.Investments] == true)
                {
                    this.AddUpdate_TRG_CaseCustomInterest(phdAdoSource,
                        phdAdo, "Investments", sSourceServerDBName,
                        sSourceScenarioIds, dictSelectedUserCaseAttbs);
                }

                return true;

            }
            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in Add_TRG_CaseCustomInterest()." + ex;
                throw new Exception("Error in Add_TRG_CaseCustomInterest().", ex);
            }
        }

        /// <summary>
        /// / Run after Case owneship is run.
        /// </summary>
        public bool AddUpdate_TRG_CaseCustomInterest(IPhdAdo phdAdoSource, IPhdAdo phdAdo,
            string sSelValInvestorOwner, string sSourceServerDBName, string sSourceScenarioIds,
            Dictionary<string, bool> dictSelectedUserCaseAttbs)
        {
            int iRowCountSelect, iRowCountMap, iRowCountForSegmentTarget;
            string sSQL = "";

            // For each selected source scenario, the method collects the Investments and Ownership
            // qualifier ids, loads source Cases.CustomInterest rows that use either set, keeps
            // only rows whose case investment id has a target pair, and remaps both qualifier ids
            // by label. Each row's existing target match is deleted, the row is staged once, and
            // all staged rows are bulk inserted at the end. sSelValInvestorOwner is not read.
            try
            {
                MergeCls.sMsg_CaseMerge = "";

                string sCorpInvestmentId = "", sInvestmentQualifierId_Src = "", sOwnershipQualifierId_Src = "",
                    sCustomInterest = "", sCustomInterestEnabled = "", sInvestmentQualifierId_Trg = "", sOwnershipQualifierId_Trg = "",
                    sCaseInvestmentIdTrg = "";
                string sIdExists, sScenarioId, UWICaseTypeLabel, UWICaseTypeId, InvestmentQualifierId, Ownershiplabel;

                string[,] arrOwnershipMergeDetails;

                // Staging table for Cases.CustomInterest, filled in the order of the Rows.Add call
                // below; CustomInterestEnabled is an int column that receives "1" or "0".
                DataTable dtforCustomInterest = new DataTable();
                dtforCustomInterest.Columns.Add("CaseInvestmentId", typeof(string));
                dtforCustomInterest.Columns.Add("InvestmentQualifierId", typeof(string));
                dtforCustomInterest.Columns.Add("OwnershipQualifierId", typeof(string));
                dtforCustomInterest.Columns.Add("CustomInterest", typeof(string));
                dtforCustomInterest.Columns.Add("CustomInterestEnabled", typeof(int));
                // The key joins target case investment id, investment qualifier id and ownership
                // qualifier id with "|", for example "12|34|56"; a second source row that maps to
                // the same key is not staged again.
                HashSet<string> setStagedCustomInterest = new HashSet<string>();

                if (dictSelectedUserCaseAttbs[UserManagementRes.Investments] == true)
                {
                    // Scenarios are read from the source connection by the pasted id list; every
                    // row found is processed separately.
                    sSQL = "SELECT CorpScenarioId,Label FROM Corp.Scenario where CorpScenarioId in(" + sSourceScenarioIds + ")";

                    DataTable dtScnrio = new DataTable();
                    dtScnrio = phdAdoSource.LoadDataTable(sSQL, "Corp.Scenario");

                    iRowCountSelect = 0;
                    if (dtScnrio.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtScnrio.Rows)
                        {
                            sIdExists = sCaseInvestmentIdTrg = "";
                            // The scenario id is read by index through iRowCountSelect, which
                            // rises once per scenario at the end of the loop.
                            sScenarioId = dtScnrio.Rows[iRowCountSelect][0].ToString().TrimEnd();
                            List<string> sValueList_Src_temp = new List<string>(); 

                            if (!string.IsNullOrEmpty(sScenarioId))
                            {

                                // Looks up the source Investments qualifier type, then the
                                // qualifiers of that type linked to this scenario.
                                UWICaseTypeLabel = "Investments";
                                sSQL = "SELECT CorpQualifierTypeId FROM Corp.QualifierType where Label = '" +
                                        UWICaseTypeLabel + "'";
                                UWICaseTypeId = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoSource, sSQL).ToString();

                                sSQL = "SELECT Distinct CorpQualifierId FROM Corp.ScenarioQualifierLink where CorpQualifierTypeId = " +
                                         UWICaseTypeId + " AND CorpScenarioId = " + sScenarioId;

                                DataTable dtScnrioqualLinkFAC = new DataTable();
                                dtScnrioqualLinkFAC = phdAdoSource.LoadDataTable(sSQL, "Corp.ScenarioQualifierLink");
                                int iRowCountScqualLink = 0;
                                
                                if (dtScnrioqualLinkFAC.Rows.Count > 0)
                                {
                                    foreach (DataRow drScenQualLink in dtScnrioqualLinkFAC.Rows)
                                    {
                                        sIdExists = dtScnrioqualLinkFAC.Rows[iRowCountScqualLink][0].ToString().TrimEnd();
                                        sValueList_Src_temp.Add(sIdExists);
                                        iRowCountScqualLink = iRowCountScqualLink + 1;
                                    }
                                }
                                // Comma list of investment qualifier ids for the IN clause below.
                                // An empty list becomes NULL, which matches no row.
                                InvestmentQualifierId = MergeCorporateDataCls.SeparateValueswithCommaFromaList(sValueList_Src_temp);
                                if (sValueList_Src_temp.Count == 0)
                                {
                                    InvestmentQualifierId = "NULL";
                                }

                                // The same lookup for the Ownership qualifier type gives the
                                // second id list for the query below.
                                UWICaseTypeLabel = "Ownership";
                                sSQL = "SELECT CorpQualifierTypeId FROM Corp.QualifierType where Label = '" +
                                        UWICaseTypeLabel + "'";
                                UWICaseTypeId = MergeCorporateDataCls.Get_ValueStrfromTable(phdAdoSource, sSQL).ToString();

                                sSQL = "SELECT Distinct CorpQualifierId FROM Corp.ScenarioQualifierLink where CorpQualifierTypeId = " +
                                         UWICaseTypeId + " AND CorpScenarioId = " + sScenarioId;
                                DataTable dtScnrioqualLinkOwn = new DataTable();
                                dtScnrioqualLinkOwn = phdAdoSource.LoadDataTable(sSQL, "Corp.ScenarioQualifierLink");
                                iRowCountScqualLink = 0;
                                List<string> sValueList_Src_tempOwn = new List<string>();
                                if (dtScnrioqualLinkOwn.Rows.Count > 0)
                                {
                                    foreach (DataRow drScenQualLink in dtScnrioqualLinkOwn.Rows)
                                    {
                                        sIdExists = dtScnrioqualLinkOwn.Rows[iRowCountScqualLink][0].ToString().TrimEnd();
                                        sValueList_Src_tempOwn.Add(sIdExists);
                                        iRowCountScqualLink = iRowCountScqualLink + 1;
                                    }
                                }

                                // Default map with a count of 0 in [0,0], used when
                                // TempMergeCorp_CaseInvestment has no rows, so every custom
                                // interest row is then skipped.
                                arrOwnershipMergeDetails = new string[1, 3];
                                arrOwnershipMergeDetails[0, 0] = "0";
                                Ownershiplabel = MergeCorporateDataCls.SeparateValueswithCommaFromaList(sValueList_Src_tempOwn);
                                if (sValueList_Src_tempOwn.Count == 0)
                                {
                                    Ownershiplabel = "NULL";
                                }

                                // Loads the case investment pairs; as the code uses them, [0,0]
                                // holds the count, column 1 the source id and column 2 the target
                                // id.
                                sSQL = "SELECT Distinct CaseInvestIdSrc,CaseInvestIdTrg, IsNewCaseInvestAdded FROM PhdMerge.TempMergeCorp_CaseInvestment";
                                if (phdAdo.LoadDataTable(sSQL, "PhdMerge.TempMergeCorp_CaseInvestment")
                                                    .Rows.Count > 0)
                                {
                                    sSQL = "SELECT Distinct CaseInvestIdSrc,CaseInvestIdTrg, IsNewCaseInvestAdded FROM PhdMerge.TempMergeCorp_CaseInvestment";
                                    arrOwnershipMergeDetails = MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSQL, phdAdo, "PhdMerge.TempMergeCorp_CaseInvestment");
                                }

                                sSQL = "SELECT Distinct OwnershipIdSrc, OwnershipIdTrg, IsNewOwnershipAdded FROM PhdMerge.TempMergeCorp_Ownership";
                                if (phdAdo.LoadDataTable(sSQL, "PhdMerge.TempMergeCorp_Ownership")
                                                        .Rows.Count > 0)
                                {
                                    sSQL = "SELECT Distinct OwnershipIdSrc, OwnershipIdTrg, IsNewOwnershipAdded FROM PhdMerge.TempMergeCorp_Ownership";
                                    MergeCorporateDataCls.Load2DArr_FromSQLQuery(sSQL, phdAdo, "PhdMerge.TempMergeCorp_Ownership");
                                }

                                // Runs through the source connection; a row is taken when either
                                // its investment qualifier or its ownership qualifier belongs to
                                // this scenario. An empty list was replaced by NULL, so that side
                                // matches nothing.
                                sSQL = "SELECT Distinct CaseInvestmentId,InvestmentQualifierId,OwnershipQualifierId,CustomInterest" +
                                            " ,CustomInterestEnabled FROM Cases.CustomInterest where InvestmentQualifierId in(" + InvestmentQualifierId + 
                                             ") OR OwnershipQualifierId in(" + Ownershiplabel + ") ";
                                DataTable dtCasesCustomInterest = new DataTable();
                                dtCasesCustomInterest = phdAdoSource.LoadDataTable(sSQL, "Cases.CustomInterest");

                                iRowCountForSegmentTarget = 0;
                                if (dtCasesCustomInterest.Rows.Count > 0)
                                {
                                    foreach (DataRow drcustom in dtCasesCustomInterest.Rows)
                                    {
                                        // The first column is the source case investment id, which
                                        // is looked up in column 1 of the map by a linear scan
                                        // that stops at the first match.
                                        sCorpInvestmentId = dtCasesCustomInterest.Rows[iRowCountForSegmentTarget][0].ToString().TrimEnd();
                                        sCaseInvestmentIdTrg = "";

                                        if (Convert.ToInt32(arrOwnershipMergeDetails[0, 0]) > 0)
                                        {
                                            for (iRowCountMap = 0; iRowCountMap < Convert.ToInt32(arrOwnershipMergeDetails[0, 0]); iRowCountMap++)
                                            {
                                                if (sCorpInvestmentId == arrOwnershipMergeDetails[iRowCountMap, 1])
                                                {
                                                    sCaseInvestmentIdTrg = arrOwnershipMergeDetails[iRowCountMap, 2];
                                                    break;
                                                }
                                            }
                                        }

                                        // Rows whose case investment has no target pair are
                                        // skipped; the counter still moves so the next row is read
                                        // correctly.
                                        if (string.IsNullOrEmpty(sCaseInvestmentIdTrg))
                                        {
                                            iRowCountForSegmentTarget = iRowCountForSegmentTarget + 1;
                                            continue;
                                        }

                                        // Both qualifiers are matched by Label: each source label
                                        // is read, quoted with ToNStringLiteral and looked up in
                                        // the target Corp.Qualifier.
                                        sInvestmentQualifierId_Src = dtCasesCustomInterest.Rows[iRowCountForSegmentTarget][1].ToString().TrimEnd();
                                        UWICaseTypeLabel = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "Label",
                                            sSourceServerDBName + "Corp.Qualifier", "CorpQualifierId", sInvestmentQualifierId_Src, "Source");
                                        UWICaseTypeLabel = ToNStringLiteral(UWICaseTypeLabel);
                                        // get the Investment id in Target database This is the Corp Qualifier id now.
                                        sInvestmentQualifierId_Trg = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "CorpQualifierId",
                                           "Corp.Qualifier", "Label", UWICaseTypeLabel, "");

                                        sOwnershipQualifierId_Src = dtCasesCustomInterest.Rows[iRowCountForSegmentTarget][2].ToString().TrimEnd();
                                        UWICaseTypeLabel = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "Label",
                                            sSourceServerDBName + "Corp.Qualifier", "CorpQualifierId", sOwnershipQualifierId_Src, "Source");
                                        UWICaseTypeLabel = ToNStringLiteral(UWICaseTypeLabel);
                                        // get the Ownership id in Target database This is the Corp Qualifier id now.
                                        sOwnershipQualifierId_Trg = MergeCorporateDataCls.Get_ValuefromTable(phdAdoSource, phdAdo, "CorpQualifierId",
                                           "Corp.Qualifier", "Label", UWICaseTypeLabel, "");

                                        sCustomInterest = dtCasesCustomInterest.Rows[iRowCountForSegmentTarget][3].ToString().TrimEnd();
                                        sCustomInterestEnabled = dtCasesCustomInterest.Rows[iRowCountForSegmentTarget][4].ToString().TrimEnd();
                                        // A bit value reads back as "True" or "False", so only
                                        // "True" becomes "1"; NULL becomes "0".
                                        if (sCustomInterestEnabled.ToLower() == "true")
                                        {
                                            sCustomInterestEnabled = "1";
                                        }
                                        else
                                        {
                                            sCustomInterestEnabled = "0";
                                        }

                                        // Checks the target for a row with the same three remapped
                                        // ids, so the copied value replaces it rather than sitting
                                        // next to it.
                                        sSQL = "SELECT CaseInvestmentId FROM Cases.CustomInterest where CaseInvestmentId = " + sCaseInvestmentIdTrg +
                                               " AND InvestmentQualifierId = " + sInvestmentQualifierId_Trg +
                                               " AND OwnershipQualifierId = " + sOwnershipQualifierId_Trg;
                                        DataTable dtExistingCustomInterest = new DataTable();
                                        dtExistingCustomInterest = phdAdo.LoadDataTable(sSQL, "Cases.CustomInterest");
                                        if (dtExistingCustomInterest.Rows.Count > 0)
                                        {
                                            // The delete runs once per matching row, but the first
                                            // run already removes all of them, so later runs
                                            // affect no rows.
                                            foreach (DataRow drExisting in dtExistingCustomInterest.Rows)
                                            {
                                                sSQL = "Delete Cases.CustomInterest where CaseInvestmentId = " + sCaseInvestmentIdTrg +
                                                       " AND InvestmentQualifierId = " + sInvestmentQualifierId_Trg +
                                                       " AND OwnershipQualifierId = " + sOwnershipQualifierId_Trg;
                                                phdAdo.ExecuteNonQuery(sSQL);
                                            }
                                        }

                                        // HashSet.Add returns false for a key already staged, so
                                        // overlapping scenarios add each target row once.
                                        if (setStagedCustomInterest.Add(sCaseInvestmentIdTrg + "|" + sInvestmentQualifierId_Trg + "|" + sOwnershipQualifierId_Trg))
                                        {
                                            dtforCustomInterest.Rows.Add(sCaseInvestmentIdTrg, sInvestmentQualifierId_Trg, sOwnershipQualifierId_Trg, sCustomInterest, sCustomInterestEnabled);
                                        }

                                        iRowCountForSegmentTarget = iRowCountForSegmentTarget + 1;
                                    }
                                }

                            }


                            // Advances the scenario index whether or not the scenario id was
                            // empty, keeping it in step with the foreach.
                            iRowCountSelect = iRowCountSelect + 1;
                        }
                    }

                    // One bulk insert covers all scenarios. Rows staged from overlapping scenarios
                    // are staged and inserted only once.
                    if (dtforCustomInterest.Rows.Count > 0)
                    {
                        // Runs after all scenarios, so the deletes above happen before any staged
                        // row is written.
                        phdAdo.bulkInsert("Cases.CustomInterest", dtforCustomInterest, false);
                        MergeCls.sMsg_CaseMerge = "Case Data Merged.";
                    }
                }
                return true;
            }

            catch (Exception ex)
            {
                MergeCls.sMsg_CaseMerge = "";
                MergeCls.sMsg_CaseMerge = "Error in AddUpdate_TRG_CaseCustomInterest()." + ex;
                throw new Exception("Error in AddUpdate_TRG_CaseCustomInterest().", ex);
            }
        }
        #endregion

        
    }
}
