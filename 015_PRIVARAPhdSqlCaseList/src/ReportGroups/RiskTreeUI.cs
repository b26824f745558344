/*
 * Loads risk-tree cases into CasesDt, computes each row's combined risk, and saves the tree
 * through a stored procedure. Rows are kept in tree order, and each case group starts with a row
 * at IncrRecompConst.baseCaseLevel. FillTree appends reader rows into the column layout set by
 * MakeCaseTable and calls SetPercentages as each group ends. SetPercentages multiplies each row's
 * risk by its parent's combined value and stores risk, inherited and combined as percentages.
 * SaveRiskTree has fillCaseWriteTable turn those percentages back into fractions, and writePortion
 * sends them to dbo.LinksIns_AllCasesRisk as a table-valued parameter.
 */
using System;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.PhdSql.CaseList.ReportGroups
{
public class RiskTreeUI : Incremental_RecompleteCasesUi
{
	/// <summary>
	/// Returns the CasesDt object itself, so callers see and change the table this class fills.
	/// </summary>
	public DataTable RiskTreeCases => CasesDt;

    public RiskTreeUI() :base(Incr_RecomEnum.RiskTree) { }

    // caseId is for RiskTree, otherwise use value = 0
    public override void LoadCases(int caseId)
    {
        base.LoadCases(caseId);
    }

    public override void LoadCases()
    {
       base.LoadCases();
    }

    protected override void FillTree()
	{
		DataRow newRow;
		// Ends up as the index of the row just added; it stays -1 only when the reader returns no
		// rows, which skips the final SetPercentages call.
		int previousCaseGroupRowIndex = -1;
		// Start of the group being read; when CasesDt already holds rows, the first new row lands
		// at index Rows.Count.
		int parentRowNdx = 0;
		int rowCount = 0;
		if (CasesDt.Rows.Count > 0)
			parentRowNdx = CasesDt.Rows.Count;

        phdAdo.openConnection();
		phdAdo.ExecuteReader();
		while (phdAdo.Read())
		{
			newRow = CasesDt.NewRow();
			// Reader columns map by position: reader column 4 goes to Classification (8), 5 to
			// ParentCaseId (4) and 6 to RiskOfCase (5).
			newRow[0] = phdAdo.GetString(0).Trim();
			newRow[1] = phdAdo.GetInt16(1);
			newRow[2] = phdAdo.GetInt32(2);
			newRow[3] = phdAdo.GetString(3).Trim();
			newRow[8] = phdAdo.GetString(4).Trim();
			newRow[4] = phdAdo.GetInt32(5);
			newRow[5] = phdAdo.GetDouble(6);
			CasesDt.Rows.Add(newRow);
            ++rowCount;
            previousCaseGroupRowIndex = CasesDt.Rows.Count - 1;
            // A base-level row after the first row read closes the previous group, whose
            // percentages are set before this row becomes the new group start.
            if (rowCount > 1 &&	CasesDt.Rows[previousCaseGroupRowIndex].Field<short>( 1) == IncrRecompConst.baseCaseLevel)
			{
				SetPercentages(CasesDt.Rows[parentRowNdx],false);
				parentRowNdx = previousCaseGroupRowIndex;
			}
        }
		if (previousCaseGroupRowIndex >= 0)
			SetPercentages(CasesDt.Rows[parentRowNdx],false);
		phdAdo.closeConnection();
	}
	
	// index points to a Case Group
	public override void SetPercentages(int index, bool fromDisplay)
	{
		DataRow parentRow = CasesDt.Rows[index];
		SetPercentages(parentRow,fromDisplay);
	}
	
	// dr Points to a Case Group
	public override void SetPercentages(DataRow dr, bool fromDisplay)
	{
		// Walks the group from its base row to the next base-level row or the table end. Example:
		// base risk 50 becomes 0.5, combined 0.5; a following row at another level with risk 20
		// inherits 0.5 and is stored as 20, 50 and 10.
		double parentCombined = 1.0;
		double riskOfCase;
		double combined;
		int ndx;
		short oldLinkLevel = IncrRecompConst.baseCaseLevel;
		short currentLevel;
		
		ndx = FindParentIndex(dr);
		do
		{
			riskOfCase = (double)CasesDt.Rows[ndx][5];
			// Display values are always percentages; otherwise values above 1.0 are taken as
			// percentages, so 1.0 itself is read as a fraction (100%).
			if (fromDisplay || riskOfCase > 1.0)
				//Here riskOfCase is in % (i.e. 10), not in 0-1 range (0.1).
				//We are converting from % to 0-1 range as below.
				riskOfCase /= 100.0; //divide by 100 to switch from % (i.e. 10) to 0-1 range (0.1).
			
			combined = parentCombined * riskOfCase;
			
			//set Inherits and Combined from Parents Combined
			SetDisplayValues(ndx,riskOfCase, parentCombined, combined);
			
			//Increment to next row
			ndx++;
			if (ndx >= CasesDt.Rows.Count)
				break;
			currentLevel = (short)CasesDt.Rows[ndx][1];
			// Whenever the level changes, the row just processed becomes the parent, so rows
			// sharing a level all inherit the same value.
			if (currentLevel != oldLinkLevel)
				parentCombined = combined;
            oldLinkLevel = currentLevel;
        } while (currentLevel != IncrRecompConst.baseCaseLevel);
	}
	/// <summary>
	/// Stores the three values as percentages rounded to two places in RiskOfCase, Inherited and
	/// Combined, so 0.1 is stored as 10.
	/// </summary>
	private void SetDisplayValues(int ndx, double riskOfCase, double inherited, double combined)
	{
		CasesDt.Rows[ndx].SetField<double>(5, (double)Math.Round(riskOfCase*100.0,2));
		CasesDt.Rows[ndx].SetField<double>(6, (double)Math.Round(inherited*100.0, 2));
		CasesDt.Rows[ndx].SetField<double>(7, (double)Math.Round(combined*100.0, 2));
	}
	
	// input dr points to a Case
	private int FindParentIndex(DataRow dr)
	{
		// dr must be a row of CasesDt, because IndexOf returns -1 otherwise and Rows[-1] throws;
		// the walk falls back to row 0 if no base-level row is found.
		int ndx = CasesDt.Rows.IndexOf(dr);
		while (CasesDt.Rows[ndx].Field<short>(1) != IncrRecompConst.baseCaseLevel)
		{
			ndx--;
			if (ndx < 0)
			{
				ndx = 0;
				break;
			}
		}
		return (ndx);
    }

    public void SaveRiskTree()
    {
        bool opened = false;
        if (IsLinkedChild)
            return;
        try
        {
            // The flag from OpenConnection is handed to CloseConnection in finally, which runs
            // whether SaveCases succeeds or throws.
            opened = OpenConnection(true);
            SaveCases(currentUser.ScenarioId, phdAdo);
        }
        catch (Exception e)
        {
            phdAdo.TransactionError = true;
            throw new Exception("Unable to save the Recompletion Cases.",e);
        }
        finally
        {
            CloseConnection(opened, true);
        }
    }

    protected override void fillCaseWriteTable(int scenId, DataTable dt)
    {
        dt.Rows.Clear();
        DataRow dr, cDr;
        double x;
        for (int ndx = 0; ndx < CasesDt.Rows.Count; ndx++)
        {
            dr = dt.NewRow();
            cDr = CasesDt.Rows[ndx];
            // One case at a time.
            if (OneCase && ndx > 0 && cDr.Field<short>(1) == IncrRecompConst.baseCaseLevel )
            {
                // With OneCase set, each base-level row after the first flushes the rows collected
                // so far, so each case group goes out in its own writePortion call.
                writePortion(scenId);
                dt.Rows.Clear();
            }
            dr[0] = "/1/";
            dr[1] = cDr[1]; // linkLevel
            dr[2] = (int)Incr_RecomEnum.RiskTree; // GroupType 12
            dr[3] = scenId;  // CorpSenarioId
            dr[4] = cDr[2];  // CaseId
            if (dr.Field<short>(1) == IncrRecompConst.baseCaseLevel)
                dr[5] = IncrRecompConst.IRBaseCaseParentId;
            else
                // Parent CaseId ParentId can be -1
                dr[5] = cDr[4];
            x = (double)cDr[5];
            // Column 5 holds a percentage for display; it is written as a 0-1 fraction, so 12.34
            // becomes 0.1234.
            dr[6] = Math.Round(x/100.0,4);
            dt.Rows.Add(dr);
        }
        // Writes the remaining rows, which is the whole table when OneCase is false.
        writePortion(scenId); 
    }
	protected override void MakeCaseTable(int caseId = 0)
	{
		DataColumn dc;
		// CasesDt is built once, and other methods address its columns by index (0 newPath to 9
		// FilteredOut), so this order must stay fixed; a positive caseId keeps existing rows so
		// FillTree appends after them.
		if (CasesDt == null)
		{
			CasesDt = new DataTable(Incr_RecomEnum.Recompletion.ToString());
			dc = new DataColumn("newPath",Type.GetType("System.String"));
			dc.DefaultValue = string.Empty;
			CasesDt.Columns.Add(dc);
			dc = new DataColumn("LinkLevel",Type.GetType("System.Int16"));
			dc.DefaultValue = 0;
			CasesDt.Columns.Add(dc);
			dc = new DataColumn("caseId",Type.GetType("System.Int32"));
			dc.DefaultValue = 0;
			CasesDt.Columns.Add(dc);
			dc = new DataColumn("Case Name",Type.GetType("System.String"));
			dc.DefaultValue = string.Empty;
			CasesDt.Columns.Add(dc);
			dc = new DataColumn("ParentCaseId",Type.GetType("System.Int32"));
			dc.DefaultValue = 0;
			CasesDt.Columns.Add(dc);
			dc = new DataColumn("RiskOfCase",Type.GetType("System.Double"));
			dc.DefaultValue = 0.0;
			CasesDt.Columns.Add(dc);
			dc = new DataColumn("Inherited",Type.GetType("System.Double"));
			dc.DefaultValue = 0.0;
			CasesDt.Columns.Add(dc);
			dc = new DataColumn("Combined",Type.GetType("System.Double"));
			dc.DefaultValue = 0.0;
			CasesDt.Columns.Add(dc);
			dc = new DataColumn("Classification",Type.GetType("System.String"));
			dc.DefaultValue = "";
			CasesDt.Columns.Add(dc);
			dc = new DataColumn("FilteredOut", Type.GetType("System.Boolean"));
			dc.DefaultValue = false;
			CasesDt.Columns.Add(dc);
        } 
        else if (caseId <= 0)
			CasesDt.Rows.Clear();
		// The seven columns follow the order that fillCaseWriteTable fills.
		if (AddCasesTable == null)
		{
            AddCasesTable = new DataTable("AddCases");
            dc = new DataColumn("LinkNode", Type.GetType("System.String")); //s_path
            AddCasesTable.Columns.Add(dc);
			dc = new DataColumn("LinkLevel",Type.GetType("System.Int16")); //i_level
			AddCasesTable.Columns.Add(dc);
			dc = new DataColumn("GroupType",Type.GetType("System.Int32")); //i_parentGrpType
			AddCasesTable.Columns.Add(dc);
			dc = new DataColumn("CorpScenarioId",Type.GetType("System.Int32")); //i_parentscenId
			AddCasesTable.Columns.Add(dc);
			dc = new DataColumn("CaseId",Type.GetType("System.Int32")); //i_parentCaseId
			AddCasesTable.Columns.Add(dc);
			dc = new DataColumn("ParentCaseId",Type.GetType("System.Int32")); //parentLevel
			AddCasesTable.Columns.Add(dc);
            dc = new DataColumn("RiskOfCase", Type.GetType("System.Double"));
            AddCasesTable.Columns.Add(dc);
        }
	}

    protected override void writePortion(int scenId)
    {
        // The cast to SqlCommand lets the table be added as a Structured (table-valued) parameter.
        System.Data.SqlClient.SqlCommand cmd = (System.Data.SqlClient.SqlCommand) phdAdo.Command;
        phdAdo.clearParameters();
        phdAdo.AddInputParameter<int>("inGrpType", (int)GrpType);
        phdAdo.AddInputParameter<int>("inscenId", scenId);
        phdAdo.CmdType = CommandType.StoredProcedure;
        phdAdo.CmdText = "dbo.LinksIns_AllCasesRisk";
        cmd.Parameters.AddWithValue("@inTable", AddCasesTable);
        // Index 2 assumes the two input parameters above are the command's first two entries.
        cmd.Parameters[2].SqlDbType = System.Data.SqlDbType.Structured;
        phdAdo.ExecuteNonQuery();
    }
}
}
