/*
 * Reads monthly production history records from a Clarion file, turns each record into one row per
 * month for five product columns, and bulk inserts those rows into Cases.MonthlyProduction. Import
 * runs the steps in order: buildTable creates the DataTable, loadTable walks the file and passes
 * every value to CheckProdDate, and ImportTables trims the rows and sends them. CheckProdDate and
 * ClearEndRows share the DateQ queue, which keeps each case and product's first and last month
 * with positive production. ImportTables empties DateQ and the DataTable after each batch. The
 * counter field supplies negative row ids and is reset for every batch.
 */
#define _ADO_ON
#define _AVOID_LAX
#define _USE_MICROSOFT_OLEDB_DRIVER
#define _USE_LONG
#define _USE_LINES_SUBSELECT
#define _DEADLOCK
#region CLARION Directives

#pragma warning disable 162, 164, 219, 414
// Unreachable code   ,Unused assignment   ,Unused variable   ,Conditional compilation or access issue
#endregion
#region CLARION Namespace Declarations

using System;
using System.Data;
using PRIVARA.Common;
using Clarion;
#endregion


namespace loadDataReader
{
    /// <summary>
    /// Wraps the monthly history file, which the base class opens through the global Dat_File
    /// variable; the parent import object supplies case lookups, product id mapping, error logging
    /// and CSV dumps.
    /// </summary>
    public class Dat_FileCl : claTableClass
    {
        /// <summary>
        /// Rows waiting for bulk insert. CheckProdDate and ClearEndRows address columns by index 0
        /// to 5 in the order buildTable creates them, so that order must not change.
        /// </summary>
        [ClaOffset(1)]
        public System.Data.DataTable CaseMonthlyProduction;
        [ClaOffset(2)]
        public ImportPhdTpsBaseCl par;
        /// <summary>
        /// Source of the temporary CaseMonthlyProductionId values. It is decremented before each
        /// row, so the ids are negative: loadTable starts it at -1, giving -2 as the first id, and
        /// ImportTables resets it to 0, giving -1 after a flush.
        /// </summary>
        [ClaOffset(2)]
        public int counter;
        [ClaOffset(3)]
        public int tpcode;

        public Dat_FileCl(PRIVARA.PhdSql.Framework.Dal.IPhdAdo iAdo, [ParamType(EParamType.Dimension1)][ClaType(EClaType.String)]ClaString __CLA_phdname__CLA_ID_17, ImportPhdTpsBaseCl mpar)
            : base(iAdo, GlobalDat_FileCl.__CLA_CVar_Dat_File)
        {
            __CLA___ClaInit();
            // CLIP removes trailing spaces from the folder path before \!MonHist is appended to
            // form the file name.
            var Wk_path = new ClaString((string)__CLA_phdname__CLA_ID_17); f[PROP.Name] = RTLProcs.CLIP((string)Wk_path) + @"\!MonHist";
            this.par = mpar;
        }

        private void __CLA___ClaInit()
        {
            counter = 0;
            tpcode = 0;
        }

        [NonProc]
        public void Import(int ScenID, int ProjId)
        {
            // The table must exist before loadTable clears it. If the open fails, the method
            // throws, so nothing is loaded or inserted.
            buildTable();
            if (Open() != 0)
            {
                throw new Exception("Unable to open file, Dat_FileCl.");
            }
            loadTable(ScenID, ProjId);
            close();
            // Sends the last batch; earlier batches are flushed inside loadTable when the case
            // limit is passed.
            ImportTables();
        }

        [NonProc]
        public void loadTable(int ScenID, int ProjId)
        {
            int i = 0;
            int lseid = 0;
            int caseCounter = 0;
            int lywk = 0;
            int yrx = 0;
            int prodType = 0;
            int mindate = 0;
            caseCounter = 0;
            mindate = 0;
            // -999 means no case has been seen yet, and the lseid > 0 test below keeps the first
            // record from writing sopyear.
            lseid = -999;
            counter = -1;

            CaseMonthlyProduction.Rows.Clear();
            // If positioning fails, the method returns without saving sopyear or closing the file.
            if (set() != 0) { return; }
            // Reads in ID key order. A case whose records are not adjacent in that order is
            // treated as a new case each time it reappears.
            RTLProcs.SET(GlobalDat_FileCl.__CLA_CVar_Dat_File.ID, GlobalDat_FileCl.__CLA_CVar_Dat_File.ID);

            while (next() == 0)
            {
                lywk = GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.YEAR;
                // yrx still holds the year of the last record handled, not this one, so mindate
                // lags one record behind.
                if (mindate == 0 || yrx < mindate) { mindate = yrx; }
                // The case changed, so the earliest year of the previous case is stored in the
                // lsedata buffer before GetLseData below loads the new case.
                if (GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.LSE_ID != lseid && lseid > 0)
                {
                    GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.sopyear = mindate;
                    RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_lsedata);
                    mindate = 0;
                }
                // Records are skipped when GetLseData returns true or the case is a group case.
                // Skipped records leave yrx and prodType unchanged.
                if (par.GetLseData(GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.LSE_ID))
                    continue;
                if (GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.isgroupcase)
                    continue;
                if (GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.LSE_ID != lseid)
                {
                    // A first record dated before 1900 is skipped without setting lseid, so the
                    // next record of the same case again counts as the start of the case.
                    if (GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.YEAR < 1900)
                        continue;
                    yrx = lywk;
                    prodType = GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.Type;
                    lseid = GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.LSE_ID;
                    GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id = lseid;
                    caseCounter++;

                    // When a batch exceeds GlobMaxCaseCount cases, the rows gathered so far are
                    // inserted before any row of the new case is added, and this case counts as
                    // the first of the next batch. The flush also empties DateQ.
                    if (caseCounter > GlobalFileDefine.GlobMaxCaseCount)
                    {
                        ImportTables();
                        caseCounter = 1;
                    }
                }

                // Fills the missing years between two records of the same case with zero amounts,
                // using the previous record's type. Example: previous year 2001 and current 2004
                // give 2002 and 2003, each with 12 months by 5 columns. For a new case yrx equals
                // lywk, so nothing is filled.
                if (lywk - yrx > 1)
                {
                    for (int yearToFill = yrx + 1; yearToFill < lywk; yearToFill++)
                    {
                        for (int month = 0; month <= 11; month++)
                        {
                            i = GetCorpIdByType((short)prodType, 1);
                            CheckProdDate(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, i, yearToFill, month, 0.0);
                            i = GetCorpIdByType((short)prodType, 2);
                            CheckProdDate(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, i, yearToFill, month, 0.0);
                            i = GetCorpIdByType((short)prodType, 3);
                            CheckProdDate(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, i, yearToFill, month, 0.0);
                            i = GetCorpIdByType((short)prodType, 4);
                            CheckProdDate(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, i, yearToFill, month, 0.0);
                            i = GetCorpIdByType((short)prodType, 5);
                            CheckProdDate(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, i, yearToFill, month, 0.0);
                        }
                    }
                }
                // Month index 0 to 11 selects from the Prod arrays: column k of the record's Type
                // becomes a product id and is paired with Prodk[month].
                for (int month = 0; month <= 11; month++)
                {
                    i = GetCorpIdByType(GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.Type, 1);
                    CheckProdDate(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, i, GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.YEAR, month, (double)GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.Prod1[month]);
                    i = GetCorpIdByType(GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.Type, 2);
                    CheckProdDate(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, i, GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.YEAR, month, (double)GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.Prod2[month]);
                    i = GetCorpIdByType(GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.Type, 3);
                    CheckProdDate(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, i, GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.YEAR, month, (double)GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.Prod3[month]);
                    i = GetCorpIdByType(GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.Type, 4);
                    CheckProdDate(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, i, GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.YEAR, month, (double)GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.Prod4[month]);
                    i = GetCorpIdByType(GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.Type, 5);
                    CheckProdDate(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId, i, GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.YEAR, month, (double)GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.Prod5[month]);
                }
                // Kept for the gap check and for mindate on the next record.
                yrx = lywk;
                prodType = GlobalDat_FileCl.__CLA_CVar_Dat_File.__CLA_CVar_Record.Type;
            }

            // Saves sopyear for the last case. This also runs when the loop never read a record.
            // The loop takes a year into mindate only on the record after it, so the last
            // record's year is taken in here.
            if (mindate == 0 || yrx < mindate) { mindate = yrx; }
            GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.sopyear = mindate;
            RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_lsedata);
            RTLProcs.CLOSE(GlobalDat_FileCl.__CLA_CVar_Dat_File);
        }

        [NonProc]
        public void buildTable()
        {
            // A new table replaces any earlier one, so rows left from a previous Import are
            // dropped.
            CaseMonthlyProduction = new DataTable("CaseMonthlyProduction");
            iAdo.buildTableSchema("CaseMonthlyProductionId", "int", ref CaseMonthlyProduction);
            iAdo.buildTableSchema("CaseCaseId", "int", ref CaseMonthlyProduction);
            iAdo.buildTableSchema("CorpProductId", "int", ref CaseMonthlyProduction);
            iAdo.buildTableSchema("CorpScenarioId", "int", ref CaseMonthlyProduction);
            iAdo.buildTableSchema("ProductionMonth", "date", ref CaseMonthlyProduction);
            iAdo.buildTableSchema("ProductionAmount", "float", ref CaseMonthlyProduction);
        }

        [NonProc]
        public void CheckProdDate(int caseid,
          int Pcode,
          int dyear,
          int dmonth,
          double dvalue)
        {
            var saveit = false;
            var f = false;
            double fval = 0;
            var cmessage = new ClaString();
            // Negative amounts count as zero.
            if (dvalue < 0)
            {
                fval = 0;
            }
            else
            {
                fval = (double)dvalue;
            }
            f = false;
            saveit = false;
            // Invalid input skips both DateQ and the row, because saveit stays false. This
            // includes the -1 that GetCorpIdByType returns for an unmapped column.
            if ((caseid > 0) && (Pcode > 0) && (dyear > 1900) && (dmonth >= 0) && (dyear < 3000))
            {
                GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.LseId = caseid;
                GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.Pcode = Pcode;
                // Looks up the DateQ entry for this case and product by its first two key fields.
                // A nonzero ERRORCODE means there is no entry yet.
                RTLProcs.GET(GlobalFileDefine.__CLA_CVar_DateQ, new int[] { 1, 2 });
                if (RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                {
                    // A positive first value opens the range at this month and is saved. A zero
                    // first value creates an entry with syear 0 and no row, so leading zero months
                    // are never written.
                    if (fval > 0)
                    {
                        GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.LseId = caseid;
                        GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.Pcode = Pcode;
                        GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.syear = dyear;
                        GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.smonth = dmonth;
                        GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.eyear = dyear;
                        GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.emonth = dmonth;
                        saveit = true;
                    }
                    else
                    {
                        GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.LseId = caseid;
                        GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.Pcode = Pcode;
                        GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.syear = 0;
                        GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.smonth = 0;
                        GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.eyear = 0;
                        GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.emonth = 0;
                    }
                    RTLProcs.ADD(GlobalFileDefine.__CLA_CVar_DateQ);
                }
                else
                {
                    // Once syear is set, every later month for this product is written, zeros
                    // included; ClearEndRows removes trailing zeros later.
                    if (GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.syear > 0)
                    {
                        saveit = true;
                    }
                    if (fval > 0)
                    {
                        saveit = true;
                        if (GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.syear == 0)
                        {
                            GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.syear = dyear;
                            GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.smonth = dmonth;
                            GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.eyear = dyear;
                            GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.emonth = dmonth;
                            RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_DateQ);
                        }
                        if (GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.syear > 0)
                        {
                            // Widens the range: an earlier month moves the start, a later one
                            // moves the end, and DateQ is written back only if either changed.
                            // Example: a range of 2003/4 to 2003/9 and a value in 2002/11 moves
                            // the start to 2002/11.
                            if ((((GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.syear == dyear) && (GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.smonth > dmonth)) || (GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.syear > dyear)))
                            {
                                GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.syear = dyear;
                                GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.smonth = dmonth;
                                f = true;
                            }
                            if ((((GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.eyear == dyear) && (GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.emonth < dmonth)) || (GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.eyear < dyear)))
                            {
                                GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.eyear = dyear;
                                GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.emonth = dmonth;
                                f = true;
                            }
                            if (f)
                            {
                                RTLProcs.PUT(GlobalFileDefine.__CLA_CVar_DateQ);
                            }
                        }
                    }
                }
            }
            // dmonth is 0-based, so each row is dated the 15th of month dmonth + 1.
            if (saveit && dyear > 1899 && dyear < 3000 && dmonth >= 0 && dmonth < 12)
            {
                try
                {
                    // Pcode is the product id returned by GetCorpIdByType; values for product id 5
                    // are capped at the number of days in the month.
                    if (Pcode == 5)
                    {
                        fval = (double)LimitToMaxDaysInMonth(dyear, dmonth + 1, (double)fval);
                    }
                    // Decrementing first keeps every id in the batch distinct.
                    counter--;
                    DataRow newRow = CaseMonthlyProduction.NewRow();
                    newRow[0] = counter;
                    newRow[1] = caseid;
                    newRow[2] = Pcode;
                    newRow[3] = 0;
                    newRow[4] = new DateTime(dyear, dmonth + 1, 15);
                    newRow[5] = fval;
                    CaseMonthlyProduction.Rows.Add(newRow);
                }
                catch (Exception ex)
                {
                    // A failure while building or adding one row is caught here, so processing
                    // goes on with the next value.
                    cmessage.AssignString(ex.Message);
                }
            }

        }

        [NonProc]
        public void ClearEndRows()
        {
            DataRow wk_row;
            int j = 0;
            int jmax = 0;
            jmax = CaseMonthlyProduction.Rows.Count;
            // Walks backwards because DataRow.Delete on a newly added row removes it from Rows,
            // which would shift the remaining indexes in a forward loop.
            for (j = jmax - 1; j >= 0; j--)
            {
                wk_row = CaseMonthlyProduction.Rows[j];
                // Only rows with a zero or negative amount are candidates. Such a row is dropped
                // when its month falls after the end of the positive range in DateQ; rows with no
                // DateQ entry are kept.
                if (RTLSupport.ClaOperators.ClaLessThanOrEqual(wk_row[5], 0))
                {
                    GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.LseId = RTLSupport.CastObjectToInt(wk_row[1]);
                    GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.Pcode = RTLSupport.CastObjectToInt(wk_row[2]);
                    RTLProcs.GET(GlobalFileDefine.__CLA_CVar_DateQ, new int[] { 1, 2 });
                    if (!RTLSupport.CastNumToBool(RTLProcs.ERRORCODE()))
                    {
                        // emonth is 0-based like the month given to CheckProdDate, hence the + 1.
                        // Example: with emonth 5 in 2005, a zero row dated 2005-07-15 is deleted
                        // and one dated 2005-06-15 is kept.
                        var claDateE = new DateTime(GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.eyear,
                                                    GlobalFileDefine.__CLA_CVar_DateQ.__CLA_RECORD.emonth + 1, 15);
                        var worowDate = DateTime.Parse(wk_row[4].ToString());
                        if (worowDate.Year > claDateE.Year || (worowDate.Year == claDateE.Year && worowDate.Month > claDateE.Month))
                            wk_row.Delete();
                    }
                }
            }
        }

        [NonProc]
        public void ImportTables()
        {
            var converror = new ClaString();
            var dotry = false;
            int jmax = 0;

            dotry = true;
            ClearEndRows();
            jmax = CaseMonthlyProduction.Rows.Count;
            // Both branches clear dotry, so the insert is attempted only once.
            while (dotry)
            {
                try
                {
                    iAdo.clearParameters();
                    iAdo.Command.CommandTimeout = 99000;
                    iAdo.bulkInsert("Cases.MonthlyProduction", CaseMonthlyProduction, false);
                    dotry = false;
                }
                catch (Exception ex)
                {
                    dotry = false;
                    converror.AssignString(ex.Message);
                    // On failure, the batch is written to a CSV named after the current CaseCaseId
                    // and logged with the row count and any inner message; the rows are then
                    // discarded, as they are on success.
                    par.DatatabletoCSV(CaseMonthlyProduction, "CaseMonthlyProduction" + GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.CaseCaseId.ToString());
                    this.par.LogError(GlobalFileDefine.__CLA_CVar_lsedata.__CLA_RECORD.lse_id, new ClaString(@"Error in monthly history: Rows = " + jmax.ToString() + @" error= " + ex.Message + ">> inner: " + (ex.InnerException != null ? ex.InnerException.Message : string.Empty)));
                }
            }
            // DateQ and the table are emptied after every attempt, so date ranges and row ids
            // start fresh for the next batch.
            RTLProcs.FREE(GlobalFileDefine.__CLA_CVar_DateQ);
            CaseMonthlyProduction.Rows.Clear();
            counter = 0;
        }

        [NonProc]
        public void ClearDupeRows()
        {
            DataRow wkrow1;
            DataRow wkRow2;
            int i = 0;
            int jmax = 0;
            var dv = CaseMonthlyProduction.DefaultView;
            // Sorting brings rows with the same case, product and month next to each other, and
            // the sorted copy replaces the table.
            dv.Sort = "CaseCaseId ,CorpProductId,ProductionMonth";
            var sortedDT = dv.ToTable();
            CaseMonthlyProduction = sortedDT;
            jmax = CaseMonthlyProduction.Rows.Count;
            for (i = jmax - 2; i >= 0; i--)
            {
                wkrow1 = CaseMonthlyProduction.Rows[i];
                wkRow2 = CaseMonthlyProduction.Rows[i + 1];
                // For a matching pair, the earlier row is dropped if its amount is zero or
                // negative; otherwise the later row is dropped. A positive amount is therefore
                // kept over a zero one.
                if (Equals(wkrow1[1], wkRow2[1]) && Equals(wkrow1[2], wkRow2[2]) && Equals(wkrow1[4], wkRow2[4]))
                {
                    if (RTLSupport.ClaOperators.ClaLessThanOrEqual(wkrow1[5], 0))
                    {
                        wkrow1.Delete();
                    }
                    else
                    {
                        wkRow2.Delete();
                    }
                }
            }
        }

        [NonProc]
        double LimitToMaxDaysInMonth(int yr, int mo, double val)
        {
            double ret = 0;
            int dMax = 0;
            ret = (double)val;
            if ((ret < 0))
            {
                ret = 0;
            }
            // Negative values become 0, and a year or month out of range returns the value
            // uncapped. Example: year 2024, month 2 and value 31 give 29.
            if (yr > 0 && yr < 2500 && mo > 0 && mo < 13)
            {
                dMax = System.DateTime.DaysInMonth(yr, mo);
                if (ret > dMax)
                {
                    ret = dMax;
                }
            }
            return ret;
        }

        [NonProc]
        int GetCorpIdByType(short ftype, int col)
        {
            int ret = 0;
            int colt = 0;
            // Type 0 uses columns 1 to 5 directly, while other types use blocks of five starting
            // at 21. Example: type 2 and column 3 give 20 + 5 + 3 = 28.
            if (ftype == 0) { colt = col; } else { colt = 20 + ((ftype - 1) * 5) + col; }
            ret = this.par.GetCorpProdId(colt);
            // For a non-zero type, an id below 6 becomes -1, which CheckProdDate rejects.
            if (ret < 6 && ftype != 0) { ret = -1; }
            return ret;
        }

    }
}
