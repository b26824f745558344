/*
 * Loads depreciation purposes into a wide DataTable and writes changes back through stored
 * procedures on one shared IPhdAdo object. The table has four fixed columns for the cash template
 * and the investment, then one block of six columns per purpose model, and the constructor counts
 * the purposes to size it. getAll builds one row per template and investment from the first result
 * set and fills the purpose list from the second. The add, edit and delete methods run a
 * procedure, then adjust columns or rows, and usually reload through getAll. OpenConn and
 * CloseConn let a method close the connection only when it opened it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;

using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;



namespace PRIVARA.PhdSql.Tables.Tbm
{
  public class DeprPurposeClass
  {
    private PRIVARA.PhdSql.Framework.Dal.IPhdAdo _ado;
    /// <summary>
    /// Every command runs on this one object, so each method clears its parameters and resets
    /// CmdType and CmdText before it executes.
    /// </summary>
    public PRIVARA.PhdSql.Framework.Dal.IPhdAdo ado { get { return _ado; } set { _ado = value; } }

    public const string folderLabelDelimiter = "/";

    private PurposeList purposeList;
    public int NumberOfPurposes { get { return purposeList.Count; } }
    public PurposeList Purposes { get { return purposeList; } }

    private DataTable purposeDt;
    private int dynamicColumnCount;
    public int DynamicColumnCount
    {
      // Returns the number of dynamic columns, not the number of purposes: with 3 purposes it
      // gives 3 × 6 = 18.
      get { return ((dynamicColumnCount) * offSetInc); }
      internal set { dynamicColumnCount = value; }
    }
    private int dynamicStartColumn;
    public int DynamicStartColumn
    {
      get { return dynamicStartColumn; }
      internal set { dynamicStartColumn = value; }
    }
    public DataTable PurposeDt { get { return purposeDt; } }

    public DeprPurposeClass()
    {
      // The order matters. The table must exist before AddColumns runs, and setupConnection must
      // count the purposes first so that AddColumns creates one block for each purpose.
      makePurposeTable();
      setupConnection();
      AddColumns();
    }

    //================================================
    public void getAll()
    {
      bool openedCon = false;

      int pos = 0;
      DataRow dr = null;
      int mdhnModelCashTempId;
      int mchIdLookup = 0;

      string cashTemp;
      string cashTempLookup = string.Empty;
      string investment;
      string investmentLookup = string.Empty;

      // Rows are rebuilt on every load but the columns are kept, so the column blocks must already
      // match the current purpose count.
      purposeDt.Rows.Clear();

      setupSelect();

      try
      {
        // OpenConn returns false when the connection was already open, so the finally block leaves
        // a caller's open connection as it was.
        openedCon = OpenConn(false);

        ado.ExecuteReader();

        while (ado.Read())
        {
          mdhnModelCashTempId = ado.GetInt32(0);
          cashTemp = ado.GetString(1).Trim();
          investment = ado.GetString(3).Trim();

          // Consecutive reader rows with the same template id, cash template and investment fill
          // one DataRow, so the procedure's output must be grouped by these values. Any change
          // starts a new row and resets pos to the first purpose block. Clearing investmentLookup
          // makes the next check write the investment columns into the new row.
          if ((mdhnModelCashTempId != mchIdLookup) || (cashTemp != cashTempLookup) || (investment != investmentLookup))
          {
            dr = AddRow();
            mchIdLookup = mdhnModelCashTempId;
            cashTempLookup = cashTemp;
            pos = offSetStart;
            investmentLookup = string.Empty;
          }

          if (investment != investmentLookup)
          {
            AddInvestment(dr);
            investmentLookup = investment;
          }

          // Each reader row supplies one purpose block. With two purposes, the first reader row of
          // a group fills columns 4 to 9 and the second fills columns 10 to 15.
          AddPurpose(pos, dr);
          pos = pos + offSetInc;
        }
        // now grab the purposeList

        getPurposeList();


      }
      catch (Exception ex)
      { throw new Exception("Unable to load Depreciation Purposes.", ex); }

      finally
      { CloseConn(openedCon); }

    }
    //========================================================================

    private void getPurposeList()
    {
      // purposeList is created on the first load and emptied on later loads, so NumberOfPurposes
      // and the lookups see only the latest purposes.
      if (purposeList == null)
      { purposeList = new PurposeList(); }
      else
      { purposeList.Clear(); }

      // The purposes come from the second result set of the same reader, so this runs only after
      // the first set has been read to its end.
      if (ado.NextResultSet())
      {
        while (ado.Read())
        {
          purposeList.AddPurpose(ado.GetInt32(0), ado.GetString(1).Trim());
        }
      }
      
    }
    //========================================================================
    private void AddPurpose(int offset, DataRow dr)
    {
      // Copies reader columns 4 to 9 into the six block columns in the same order. Offsets 3 and 5
      // hold the two labels; the other offsets hold integers.
      dr.SetField(offset, ado.GetInt32(offSetStart));
      dr.SetField(offset + 1, ado.GetInt32(offSetStart + 1));
      dr.SetField(offset + 2, ado.GetInt32(offSetStart + 2));
      dr.SetField(offset + 3, ado.GetString(offSetStart + 3).Trim());
      dr.SetField(offset + 4, ado.GetInt32(offSetStart + 4));
      dr.SetField(offset + 5, ado.GetString(offSetStart + 5).Trim());

    }

    private void AddInvestment(DataRow dr)
    {
      dr.SetField<int>(DeprPurposeClass.InvestmentCatIdPos, ado.GetInt32(2));
      dr.SetField<string>(3, ado.GetString(3).Trim());
    }

    //========================================================================
    private DataRow AddRow()
    {
      DataRow dr = purposeDt.NewRow();
      // Reader columns 0 and 1 line up with table columns 0 and 1, so the same position constants
      // index both.
      dr.SetField(DeprPurposeClass.mct_ModelCashTemplateIdPos, ado.GetInt32(DeprPurposeClass.mct_ModelCashTemplateIdPos));
      dr.SetField(DeprPurposeClass.Cash_TemplatePos, ado.GetString(DeprPurposeClass.Cash_TemplatePos).Trim());

      purposeDt.Rows.Add(dr);
      return dr;
    }
    //========================================================================
    protected bool OpenConn(bool withTrans = false)
    {
      bool openedConn = false;

      // Opens only a connection that is not open, and starts a transaction only in that case and
      // only when withTrans is set. The result tells the caller whether it owns the connection and
      // must close it.
      if (ado.State != ConnectionState.Open)
      {
        ado.openConnection();

        if (withTrans)
        { ado.BeginTransaction(); }

        openedConn = true;
      }
      return openedConn;
    }
    //========================================================================
    protected void CloseConn(bool opened, bool withTrans = false)
    {
      // Closes only when this caller opened the connection; a false value for opened leaves the
      // owner's connection and transaction alone.
      if (opened && (ado.State != ConnectionState.Closed))
      {
        if (withTrans)
        { ado.EndTransaction(); }

        ado.closeConnection();
      }
    }

    //========================================================================
    public void SaveInvestmentsDepreciation(DataRow dr)
    {
      try
      {
        // Opens the connection and begins one transaction here. Both saves below then find it
        // open, so neither ends it, and the finally block ends the transaction once for both.
        ado.openConnection();
        ado.BeginTransaction();

        SaveInvestmentCategory(dr);
        SaveModelDepreciation(dr);
      }
      catch (Exception ex)
      {
        ado.TransactionError = true;
        throw new Exception("Update of Investments and Model Depreciation failed.", ex);
      }
      finally
      {
        if (ado.State != System.Data.ConnectionState.Closed)
        {
          ado.EndTransaction();
          ado.closeConnection();
        }
      }
    }

    //========================================================================
    //========================================================================
    public void SaveInvestmentCategory(DataRow dr)
    {
      CorpInvestmentCatClass corpConversionCatItemName = CorpInvestmentCatClass.CorpInvestmentCatClassInstance;

      bool openedCon = false;

      int pinvPIID = dr.Field<int>(pinv_PurposeInvestmentIdPos);
      int mctModelCashTemplateId = dr.Field<int>(mct_ModelCashTemplateIdPos);
      int investCatId = dr.Field<int>(InvestmentCatIdPos);




      ado.clearParameters();
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "corp.Update_PurposeInvestment";

      ado.AddInputParameter<int>("inInvestId", investCatId);
      ado.AddInputParameter<int>("inPurposeInvId", pinvPIID);

      try
      {
        // When this method is called on its own, it opens the connection and its own transaction.
        // Inside SaveInvestmentsDepreciation the connection is already open, so this step is
        // skipped.
        if (ado.State != ConnectionState.Open)
        { 
          ado.openConnection();
          ado.BeginTransaction(); 
          openedCon = true;
        }

        ado.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        ado.TransactionError = true;
        throw new Exception("Update of Investment Category failed.", ex);
      }
      finally
      {
        if (openedCon && (ado.State != ConnectionState.Closed))
        {
          ado.EndTransaction();
          ado.closeConnection();
        }
      }
    }

    //========================================================================
    public void SaveModelDepreciation(DataRow dr)
    {

      bool openedCon = false;

      int ptrID;
      int pmId;
      int pitModelDepreciationId;
      int ptModelDeprecaitonId;

      int pos = offSetStart;

     
      ado.clearParameters();
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "corp.Update_PurposeTangibles";

      pos = offSetStart;
      // inputs are set, we just change the value

      ado.AddInputParameter<int>("inPitModelId", 0);
      ado.AddInputParameter<int>("inPtModelId", 0);
      ado.AddInputParameter<int>("inPurposeInvestmentId", 0);
      ado.AddInputParameter<int>("inPurposeModelId", 0);

      try
      {
        if (ado.State != ConnectionState.Open)
        {
          ado.openConnection();
          ado.BeginTransaction();
          openedCon = true;
        }


        // The loop runs once per purpose, not once per column: dynamicColumnCount is the raw
        // count, and pos moves 6 columns each pass, for example 4 and then 10 for two purposes. A
        // block that getAll did not fill keeps its column defaults, 0 for the ids and -1 for the
        // depreciation ids, and those values are sent.
        for (int i = 0; i < dynamicColumnCount; i++)
        {



          ptrID = dr.Field<int>(pos);
          pmId = dr.Field<int>(pos + 1);
          pitModelDepreciationId = dr.Field<int>(pos + 2);
          ptModelDeprecaitonId = dr.Field<int>(pos + 4);

          ado.SetInputParameter<int>("inPitModelId", pitModelDepreciationId);
          ado.SetInputParameter<int>("inPtModelId", ptModelDeprecaitonId);
          ado.SetInputParameter<int>("inPurposeInvestmentId", pmId);
          ado.SetInputParameter<int>("inPurposeModelId", ptrID);

          // There is one execution per purpose inside the same transaction. A failure part way
          // through sets TransactionError, and the remaining purposes are not sent.
          ado.ExecuteNonQuery();
          pos = pos + offSetInc;
        }
      }
      catch (Exception ex)
      {
        ado.TransactionError = true;
        throw new Exception("Update of Model Depreciation failed.", ex);
      }
      finally
      {
        if (openedCon && (ado.State != ConnectionState.Closed))
        {
          ado.EndTransaction();
          ado.closeConnection();
        }
      }
    }
    //========================================================================
    public void AddModelCashTemplate(int id)
    {
      ado.clearParameters();
      ado.CmdType = CommandType.StoredProcedure;
      // Passes -1 as the investment id. AddInvestment calls the same procedure with a real
      // investment id.
      ado.CmdText = "corp.Upsert_PurposeInvestment";

      ado.AddInputParameter<int>("inMctId", id);
      ado.AddInputParameter<int>("inInvestmentId", -1);

      // ExecuteAdoAction either returns 1 or throws, so the table is reloaded whenever the upsert
      // succeeds.
      if (ExecuteAdoAction() > 0)
      { getAll(); }
    }

    //========================================================================
    public void AddPurpose(string label)
    {
      int labelLength;
      bool openedCon = false;

      List<string> labelList = new List<string>();
      ReportCategoryStruc reportCategoryStruc = new ReportCategoryStruc();

      string initialLabel;
      int LabelSuffix = 0;

      ado.clearParameters();
      ado.AddInputParameter<string>("inLabel", label);
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "Corp.Read_PurposeModelLikeLabel";


      try
      {
        labelLength = label.Length;
        initialLabel = label;

        // get all purposeModel labels like this
        openedCon = OpenConn(true);
        // OpenConn(true) above starts a transaction when it opens the connection, so the read, the
        // insert and the links all run inside it. The reader is closed before the ado object is
        // reused.
        ado.ExecuteReader();
        while (ado.Read())
        { labelList.Add(ado.GetString(0).Trim()); }

        ado.CloseReader();

        int anInt;
        string labelSuffix;

        // Chooses a suffix that avoids the labels found. A label no longer than the requested one
        // sets the suffix to 1. For a longer label, the text after the requested label plus one
        // more character is parsed as a number, and the suffix is raised past that number.
        // Example: for "Tax", with "Tax" and then "Tax 2" found, the suffix goes to 1 and then 3,
        // giving "Tax 3". With nothing found, the suffix stays 0 and the label is unchanged.
        for (int i = 0; i < labelList.Count; i++)
        {
          if (labelList[i].Length <= labelLength)
          { LabelSuffix = 1; }
          else
          {
            if(int.TryParse(labelList[i].Substring(labelLength + 1), out anInt))
            {
              if (anInt >= LabelSuffix)
              { LabelSuffix = anInt + 1; }
            }
          }
        }

        // make Label what it should be

        if (LabelSuffix > 0)
        { label = initialLabel + " " + LabelSuffix.ToString(); }
        else
        { label = initialLabel; }

        // new label is set now insert it use output parameter to get Id

        ado.clearParameters();
        ado.AddInputParameter<string>("inLabel", label);
        // outAutoId is the output parameter for the call below, and the value ExecuteNonQueryOut
        // returns is used as the new purpose model id.
        ado.AddOutputParameter<int>("outAutoId");

        labelSuffix = "corp.insert_PurposeModelLabel";
        int newPmId = ado.ExecuteNonQueryOut(labelSuffix, CommandType.StoredProcedure, 1);

        // link every PurposeInvestment record to the new purpose
        AddPurposeLinks(newPmId);

        ado.EndTransaction();

        // The new block takes the next index. With 2 purposes it is named _2 and fills columns 16
        // to 21, and the count then becomes 3, so the table shape matches the purposes before
        // getAll refills the rows.
        AddPurposeColumns(dynamicColumnCount);
        dynamicColumnCount = dynamicColumnCount + 1;

        // reload data
        getAll();
      }
      catch (Exception ex)
      {
        ado.TransactionError = true;
        throw new Exception("Unable to add new Depreciation Purpose.", ex);
      }
      finally
      { CloseConn(openedCon); }
    }
    //========================================================================
    private void AddPurposeLinks(int newPmId)
    {
      List<int> pInvestmentList = new List<int>();

      ado.clearParameters();
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "corp.Read_PurposeInvestment";

      try
      {
        // Runs on the caller's open connection and transaction and neither opens nor closes one.
        // All PurposeInvestment ids are read and the reader is closed first, because the same ado
        // object then runs the inserts.
        ado.ExecuteReader();
        while (ado.Read())
        { pInvestmentList.Add(ado.GetInt32(0)); }

        ado.CloseReader();

        ado.clearParameters();
        ado.AddInputParameter<int>("inNewPmId", newPmId);
        ado.AddInputParameter<int>("inInvId", 0);
        ado.CmdType = CommandType.StoredProcedure;
        ado.CmdText = "corp.Insert_InvestmentTangLinks";

        // Only inInvId changes between executions while inNewPmId stays fixed, which gives one
        // link per investment to the new purpose. An empty list inserts nothing.
        for (int i = 0; i < pInvestmentList.Count; i++)
        {
          ado.SetInputParameter<int>("inInvId", pInvestmentList[i]);
          ado.ExecuteNonQuery();
        }
      }
      catch (Exception ex)
      {
        ado.TransactionError = true;
        throw new Exception("Failed to load list of Investments.", ex);
      }
    }


    //========================================================================
    public void AddInvestment(int modelCashTemplateId, int InvestmentId)
    {

      ado.clearParameters();
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "corp.Upsert_PurposeInvestment";

      ado.AddInputParameter<int>("inMctId", modelCashTemplateId);
      ado.AddInputParameter<int>("inInvestmentId", InvestmentId);

      // Uses the same upsert as AddModelCashTemplate, but with a given investment id, and reloads
      // the table after success.
      if (ExecuteAdoAction() > 0)
      { getAll(); }


    }

    //========================================================================
    public void EditPurpose(string origLabel, string newLabel)
    {

      int labelLength;
      List<String> labelList = new List<string>();
      bool openedCon = false;
      int purposeId;
      ReportCategoryStruc reportCategoryStruc = new ReportCategoryStruc();
      int anInt;
      int LabelSuffix = 0;
      bool willChange = false;

      ado.clearParameters();
      ado.AddInputParameter<string>("inLabel", newLabel);
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "corp.Read_PurposeModelLikeLabel";

      try
      {
        labelLength = newLabel.Length;

        // get all purposeModel labels like this
        openedCon = OpenConn();
        ado.ExecuteReader();
        while (ado.Read())
        { labelList.Add(ado.GetString(0).Trim()); }

        // Closes the connection after the read when this method opened it. The CloseConn in the
        // finally block then finds it closed and does nothing.
        CloseConn(openedCon);

        if (labelList.Count > 0)
        {
          for (int i = 0; i < labelList.Count; i++)
          {
            // A suffix is added only when some label found equals the new label, ignoring case.
            // Labels that are only similar leave newLabel as given.
            if (string.Compare(newLabel, labelList[i], true) == 0)
            {
              willChange = true;
              break;
            }
          }
        }

        if (willChange)
        {
          // New Label already exists
          for (int i = 0; i < labelList.Count; i++)
          {
            // Uses the same suffix rule as AddPurpose: for "Book", with "Book" and then "Book 1"
            // found, the suffix goes to 1 and then 2, giving "Book 2".
            if (labelList[i].Length <= labelLength)
            { LabelSuffix = 1; }
            else
            {
              if (int.TryParse(labelList[i].Substring(labelLength + 1), out anInt))
              {
                if (anInt >= LabelSuffix)
                { LabelSuffix = anInt + 1; }
              }
            }
          }

          if (LabelSuffix > 0)
          { newLabel = newLabel + " " + LabelSuffix.ToString(); }
        }

        // Label now can be changed, get the purposeModelId so we can udpate it

        purposeId = getIdForEdit(origLabel);

        // new id now we can change the label

        if (purposeId > 0)
        { doUpdate(purposeId, newLabel); }

        // set the new label  

        int selected = -1;
        // Only the in-memory list is renamed here: the first item whose label matches origLabel
        // exactly gets newLabel, and PurposeDt is not reloaded.
        for (int k = 0; k < purposeList.Count; k++)
        {
          if (purposeList.Values[k].Label == origLabel)
          {
            selected = k;
            break;
          }
        }


        if (selected >= 0)
        { purposeList.Values[selected].Label = newLabel; }

      }
      catch (Exception ex)
      {
        ado.TransactionError = true;
        throw new Exception("Unable to update Depreciation Purpose.", ex);
      }
      finally
      { CloseConn(openedCon); }
    }
    //========================================================================
    private int getIdForEdit(string label)
    {
      // Fetches the purpose model id for a label through callScalar, with a return-value parameter
      // added first. EditPurpose runs the update only when the result is above 0.
      ado.clearParameters();
      ado.AddReturnValue<int>("retv", 0);
      ado.AddInputParameter<string>("inOrigLabel", label);
      return ado.callScalar<int>("corp.get_PurposeModelIdByLabel");
    }

    //========================================================================
    private void doUpdate(int purposeId, string newLabel)
    {
      bool openedCon = false;
      // Any reader left open by the earlier read is closed before the same ado object runs the
      // update. The connection is opened, and later closed, here only when it was not already
      // open.
      ado.CloseReader();
      ado.clearParameters();
      ado.AddInputParameter<int>("inPurposeModelId", purposeId);
      ado.AddInputParameter<string>("inLabel", newLabel);
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "corp.update_PurposeModelLabel";

      if (ado.State != ConnectionState.Open)
      {
        ado.openConnection();
        openedCon = true;
      }

      ado.ExecuteNonQuery();

      if (openedCon && (ado.State != ConnectionState.Closed))
      { ado.closeConnection(); }

    }
    //========================================================================
    public void DeleteModelCashTemplate(DataRow dr)
    {
      if (dr == null)
      { return; }

      // The id overload deletes the template in the database and removes every table row with this
      // template id through DeleteTableRows.
      DeleteModelCashTemplate(dr.Field<int>(DeprPurposeClass.mct_ModelCashTemplateIdPos));
      dr.Delete();
      purposeDt.AcceptChanges();
    }

    //========================================================================
    public void DeleteModelCashTemplate(int id)
    {
      ado.clearParameters();
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "corp.Delete_PurposeInvestmentByCashTempId";
      ado.AddInputParameter<int>("inModelCashTemplateId", id);
      ExecuteAdoAction();
      // The filter names the column created in AddColumns. With id 12 it reads
      // "mct_ModelCashTemplateId = 12" and matches every row for that template.
      DeleteTableRows("mct_ModelCashTemplateId = " + id.ToString());
    }

    //========================================================================
    public void DeletePurpose(string label)
    {
      ado.clearParameters();
      ado.AddInputParameter<string>("inLabel", label);
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "corp.Delete_PurposeModelByLabel";

      ExecuteAdoAction();
      // The last six columns are dropped whichever label was deleted. Because getAll refills
      // blocks in reader order starting from the first block, having one fewer block keeps the
      // table matched to the remaining purposes.
      RemoveColumns();
      dynamicColumnCount = dynamicColumnCount - 1;
      getAll();
    }

    //========================================================================
    public void DeleteInvestment(DataRow dr)
    {
      if (dr == null)
      { return; }

      // Passes the value at pinv_PurposeInvestmentIdPos to the id overload, which deletes in the
      // database and then reloads the whole table.
      DeleteInvestment(dr.Field<int>(DeprPurposeClass.pinv_PurposeInvestmentIdPos));
    }

    //========================================================================
    public void DeleteInvestment(int id)
    {
      ado.clearParameters();
      ado.AddInputParameter<int>("inInvestId", id);
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "corp.Delete_PurposeInvestmentById";
      ExecuteAdoAction();
      getAll();
    }

    //========================================================================
    private int ExecuteAdoAction()
    {
      // Returns 1 on success. A failure sets TransactionError and rethrows wrapped, so callers
      // never receive -1. The caller must set up the command before calling this.
      int retVal = 1; //success

      bool conOpened = false;

      try
      {
        conOpened = OpenConn();
        // this execute is only for non-query items
        ado.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        retVal = -1;
        ado.TransactionError = true;
        throw new Exception("Unable to delete the selected Purpose.", ex);
      }
      finally
      { CloseConn(conOpened); }

      return retVal;
    }

    //========================================================================
    private void DeleteTableRows(string seletStatement)
    {
      // Select returns an array, so deleting rows inside the loop does not disturb the
      // enumeration. AcceptChanges then removes the deleted rows from the table at once.
      foreach (DataRow dr in purposeDt.Select(seletStatement))
      { dr.Delete(); }

      purposeDt.AcceptChanges();
    }

    //========================================================================
    private void makePurposeTable()
    {
      purposeDt = new DataTable("Purpose");
    }
    //========================================================================
    private void FindDynamicColumns()
    {
      int columnCount;
      bool openedCon = false;

      ado.clearParameters();
      ado.AddReturnValue<int>("retv", 0);

      try
      {
        openedCon = OpenConn();

        // The purpose model count becomes dynamicColumnCount, which sets how many column blocks
        // AddColumns creates.
        columnCount = ado.callScalar<int>("corp.Count_PurposeModel");
        dynamicColumnCount = columnCount;

      }
      catch (Exception ex)
      { throw new Exception("Unable to count the number of dynamic columns for the Purposes.", ex); }
      finally
      {
        CloseConn(openedCon);
      }


    }
    //========================================================================
    private void AddColumns()
    {
      DataColumn[] keyColumns = new DataColumn[2];

      // The four fixed columns come first, in the order that the reader and the position constants
      // use: template id, template name, investment category id, investment name.
      DataColumn dc = new DataColumn("mct_ModelCashTemplateId", System.Type.GetType("System.Int32"));

      dc.DefaultValue = 0;

      purposeDt.Columns.Add(dc);
      dc = new DataColumn("Cash Template", System.Type.GetType("System.String"));
      dc.DefaultValue = "";
      keyColumns[0] = dc;
      purposeDt.Columns.Add(dc);

      dc = new DataColumn("InvestmentCatId", System.Type.GetType("System.Int32"));
      dc.DefaultValue = 0;
      purposeDt.Columns.Add(dc);

      dc = new DataColumn("Investment", System.Type.GetType("System.String"));
      dc.DefaultValue = "";
      keyColumns[1] = dc;

      purposeDt.Columns.Add(dc);

      for (int i = 0; i < dynamicColumnCount; i++)
      { AddPurposeColumns(i); }

    }

    //========================================================================
    private void RemoveColumns()
    {
      int iter = purposeDt.Columns.Count - 1;

      for (int i = 0; i < DeprPurposeClass.offSetInc; i++)
      {
        purposeDt.Columns.RemoveAt(iter);
        iter--;
      }
    }

    //========================================================================
    private void AddPurposeColumns(int k)
    {
      // Builds block k as six columns suffixed _k, in the order AddPurpose fills them. The ids
      // default to 0, the depreciation ids to -1 and the labels to "None".
      DataColumn blah = new DataColumn("pinv_PurposeInvestmentId_" + k.ToString().Trim()
              , System.Type.GetType("System.Int32"));

      blah.DefaultValue = 0;
      purposeDt.Columns.Add(blah);


      blah = new DataColumn("purposeModelId_" + k.ToString().Trim()
           , System.Type.GetType("System.Int32"));

      blah.DefaultValue = 0;
      purposeDt.Columns.Add(blah);

      blah = new DataColumn("pit_ModelDepreciationId_" + k.ToString().Trim()
              , System.Type.GetType("System.Int32"));
      blah.DefaultValue = -1;
      purposeDt.Columns.Add(blah);

      blah = new DataColumn("Intangible_" + k.ToString().Trim()
          , System.Type.GetType("System.String"));
      blah.DefaultValue = "None";
      purposeDt.Columns.Add(blah);

      blah = new DataColumn("pt_ModelDepreciationId_" + k.ToString().Trim()
         , System.Type.GetType("System.Int32"));
      blah.DefaultValue = -1;
      purposeDt.Columns.Add(blah);


      blah = new DataColumn("Tangible_" + k.ToString().Trim()
  , System.Type.GetType("System.String"));
      blah.DefaultValue = "None";
      purposeDt.Columns.Add(blah);

    }


    //========================================================================
    public static int mct_ModelCashTemplateIdPos = 0;
    /// <summary>
    /// Column indexes shared by the table and the reader. Positions 0 to 3 match the fixed columns
    /// made in AddColumns and read in getAll.
    /// </summary>
    public static int Cash_TemplatePos = 1;
    public static int InvestmentCatIdPos = 2;
    public static int InvestmentPos = 3;
    public static int PurposeIdPos = 4;
    public static int pinv_PurposeInvestmentIdPos = 5;
    public static int PurposePos = 5;
    public static int pit_ModelDepreciationIdPos = 6;
    public static int IntangiblePos = 7;
    public static int pt_ModelDepreciationIdPos = 8;
    public static int TangiblePos = 9;
    public static int pm_PurposeModelIdPos = 10;
    public static int md1_ModelDepreciationIdPos = 11;
    public static int md_ModelDepreciationIdPos = 12;




    /// <summary>
    /// The first purpose block starts at column 4, after the four fixed columns, in both the table
    /// and the reader.
    /// </summary>
    private static int offSetStart = 4;
    /// <summary>
    /// Each purpose takes six columns. AddPurposeColumns, AddPurpose, RemoveColumns and the
    /// DynamicColumnCount property all rely on this width.
    /// </summary>
    private static int offSetInc = 6;

    //========================================================================
    private void setupConnection()
    {
      ado = phdSqlDalCl.CreatePhdSqlDal(true, "");
      FindDynamicColumns();
      setupSelect();
    }

    //========================================================================
    private void setupSelect()
    {
      // used to load the Purpose table
      ado.clearParameters();
      // getAll calls this again before reading, because other methods leave different commands on
      // the shared ado object.
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "fiscalModels.LoadDepreciation";
    }

    //========================================================================
    public string PurposeLabel(int keyValue)
    { return purposeList.GetPurpose(keyValue).Label; }

    /// <summary>
    /// Both lookups take a list key, which is the position in which getAll read the purpose, not
    /// its PurposeId. A missing key gives an item with id -1.
    /// </summary>
    public PurposeItem Purpose(int keyValue)
    { return purposeList.GetPurpose(keyValue); }

  }
}
