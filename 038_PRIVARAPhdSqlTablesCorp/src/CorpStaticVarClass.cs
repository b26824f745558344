/*
 * Loads, caches and saves rows of the Corp.StaticVariable table as CorpStaticVariableStruc
 * records. getAll and the label lookups fill workList through ReadRows, which primes column
 * ordinals into StaticVarConst, builds one record per row with FillStaticVariableStruc and, when
 * the reader returns a second result set, flags the records whose ids appear in it as InUse. Label
 * lookups first binary-search the cached workList and query the database only on a miss. setById
 * and setAll write changes back according to each record's Status, using a merge statement for
 * inserts and updates and a plain delete for deletions. The list event handlers raise events and
 * mark the list dirty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Tables.Corp
  {
  public class CorpStaticVarClass : phdSqlBaseTable<CorpStaticVariableStruc>
    {
    /// <summary>
    /// Shared instance built with the parameterless constructor, so its NoProductVariables is
    /// false; CorpStaticVarClassNewInstance builds separate instances instead.
    /// </summary>
    private static readonly CorpStaticVarClass instance = new CorpStaticVarClass();
    private            object                   lockObj;
    /// <summary>
    /// Sorted ids taken from the second result set of a read; SetInUseFlag binary-searches it, so
    /// it must stay sorted.
    /// </summary>
    private            List<int>                inUseList;

    public             SequenceGenerator        seqGenerator;
    string                                      upsertSqlCode;
    string                                      selectSqlCode;

    public static CorpStaticVarClass CorpStaticVarClassInstance
      {
      get  { return instance; }
      }

    /// <summary>
    /// Each call builds a new instance on the named data access label with NoProductVariables set,
    /// so its getAll reads only rows with IsCashFormula = 1.
    /// </summary>
    public static CorpStaticVarClass CorpStaticVarClassNewInstance(string dalLabel)
      {
      return new CorpStaticVarClass( dalLabel);
      }

    public bool NoProductVariables { get; set; }


    #region SQL Queries and Stored Procedures

    /// <summary>
    /// IsUsedByTemplate replaces both placeholders with where clauses; the union yields one row for
    /// each table in which the id is referenced by at least one template, so an empty result means
    /// the id is unused.
    /// </summary>
    string inUseSqlCode = @"select mcotsv.CorpStaticVariableId, count(mcotsv.ModelCashTemplateId)
          from dbo.MM_CaseOverTemplateStatVar mcotsv
          #whereClause_Case#
          group by mcotsv.CorpStaticVariableId
          having count(mcotsv.ModelCashTemplateId) > 0
          union all 
          select mtsv.CorpStaticVariableId, count(mtsv.ModelCashTemplateId)
          from Cases.MM_TemplateStatVar mtsv
          #whereClause_Template#
          group by mtsv.CorpStaticVariableId
          having count(mtsv.ModelCashTemplateId) > 0 ";

    #endregion

    PRIVARA.Common.CurrentUserClass currentUser = PRIVARA.Common.CurrentUserClass.Instance;

    internal CorpStaticVarClass() : base()
      {
      setupSqlStatements();
      lockObj = new object();
      NoProductVariables = false;
      }

    internal CorpStaticVarClass(string dalLabel) : base( dalLabel)
      {
      setupSqlStatements();
      lockObj = new object();
      NoProductVariables = true;
      }

    public override phdBaseListCl<CorpStaticVariableStruc> getAll()
      {
      bool openHere = false;

      // NoProductVariables picks a fixed select limited to IsCashFormula = 1 and ordered by label;
      // otherwise the corp.ReadStaticVariables stored procedure is used.
      if (NoProductVariables)
        {
        PrepReadNoProducts();
        }

      else
        {
        PrepRead();
        }

      Clear();

      try
        {
        // The flag returned by OpenConn is handed back to CloseConn in finally, so the close
        // decision is made the same way even when reading throws.
        openHere = OpenConn();
        ReadRows();
        }
      catch (Exception excep)
        {
        throw new Exception("Unable to read the Static Variable table.", excep);
        }
      finally
        {
        CloseConn(openHere);
        }
      return workList;
      }


    public override phdBaseListCl<CorpStaticVariableStruc> getByLabel(CorpStaticVariableStruc struc)
      {
      CorpStaticVariableStruc tmpStruc = new CorpStaticVariableStruc();
      phdBaseListCl<CorpStaticVariableStruc> retlist = new phdBaseListCl<CorpStaticVariableStruc>();
      bool openHere = false;
      // BinarySearch compares by Label through CompareTo, so it only gives correct answers while
      // workList is sorted by label. A hit is copied into a new record with only id, label, type
      // and cash formula set, so changes to the returned record do not touch the cached one.
      int index = workList.BinarySearch ( struc);
      if (index >= 0)
        {
        tmpStruc.CorpStaticVariableId = workList[index].CorpStaticVariableId;
        tmpStruc.Label = workList[index].Label;
        tmpStruc.TypeOf = workList[index].TypeOf;
        tmpStruc.IsCashFormula = workList[index].IsCashFormula;
        retlist.AddFromRead(tmpStruc);
        }

      else
        {
        // On a miss the rows are read straight into retlist and are not added to workList, so a
        // later lookup for the same label queries the database again.
        PrepRead( struc.Label);

        try
          {
          openHere = OpenConn();

          PhdAdoClass.ExecuteReader();
          // Passing null primes the ordinals from PhdAdoClass, which has just executed the reader.
          primeStaticVarOrdinals ( null);

          while (PhdAdoClass.Read())
            {
            FillStaticVariableStruc();
            retlist.AddFromRead(workStruct);
            }
          }
        catch (Exception excep)
          {
          throw new Exception("Unable to read the Static Variable table.", excep);
          }
        finally
          {
          CloseConn(openHere);
          }
        }
      return retlist;
      }


    public CorpStaticVariableStruc getByLabel(string inLabel)
      {
      CorpStaticVariableStruc tmpStruc = new CorpStaticVariableStruc();
      bool openHere = false;

      tmpStruc.Label = inLabel;

      int index = workList.BinarySearch ( tmpStruc);

      if (index >= 0)
        {
        // A hit returns the cached record itself, not a copy.
        tmpStruc = workList[index];
        }

      else
        {

        PrepRead (inLabel);

        try
          {
          openHere = OpenConn();
          // ReadRows appends the matching rows to workList, so after this call the missed label is
          // cached.
          ReadRows();
          }
        catch (Exception excep)
          {
          throw new Exception("Unable to read the Static Variable table.", excep);
          }
        finally
          {
          CloseConn( openHere);
          }

        // Sorting restores label order after the append so the second search, and later ones, can
        // find the row. For example, a cache of [A, C] that reads B becomes [A, C, B], and sorting
        // gives [A, B, C].
        workList.Sort();
        tmpStruc.Label = inLabel;

        index = workList.BinarySearch ( tmpStruc);
        if (index >= 0)
          {
          tmpStruc = workList[index];
          }

        else
          {
          // When no row has that label, the returned record is cleared to id -1 and an empty label
          // rather than being null.
          tmpStruc.Clear();
          }
        }
      return tmpStruc;
      }


    /// <summary>
    /// Runs on the caller's ado without opening or closing a connection. If no row matches,
    /// workStruct is not replaced and the record it held before is returned.
    /// </summary>
    public CorpStaticVariableStruc GetByPkValue(int id, IPhdAdo ado)
      {
      ado.clearParameters();
      ado.AddInputParameter<int>( "inId", id);
      ado.CmdType = CommandType.Text;
      ado.CmdText = selectSqlCode + " where (csv.CorpStaticvariableId = @inId);";
      ado.ExecuteReader();
      primeStaticVarOrdinals(ado);
      if (ado.Read())
        {
        FillStaticVariableStruc(ado);
        }
      return workStruct;
      }


    public bool IsUsedByTemplate(int corpStaticVariabelId)
      {
      bool openHere = false;
      bool returnValue = false;

      PhdAdoClass.clearParameters();
      // Both parameters carry the same id because the case half and the template half of the query
      // each use their own named parameter.
      PhdAdoClass.AddInputParameter<int>("inCaseLevelId", corpStaticVariabelId);
      PhdAdoClass.AddInputParameter<int>("inTemplateLevelId", corpStaticVariabelId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = inUseSqlCode.Replace("#whereClause_Case#", " where mcotsv.CorpStaticVariableId = @inCaseLevelId ")
            .Replace("#whereClause_Template#", " where mtsv.CorpStaticVariableId = @inTemplateLevelId ");

      try
        {
        openHere = OpenConn();

        PhdAdoClass.ExecuteReader();
        while (PhdAdoClass.Read())
          {
          // Each row holds one table's reference count, and any count above zero makes the result
          // true.
          if (PhdAdoClass.GetInt32(0) > 0)
            {
            returnValue = true;
            }
          }
        }
      catch (Exception excep)
        {
        throw new Exception( "Unable to load list of static variables that are in use by other templates.", excep);
        }
      finally
        {
        CloseConn( openHere);
        }

      return returnValue;
      }

    // Used when calling from BusinessEngine or when inside a transaction opened externally.
    public CorpStaticVariableStruc setById(IPhdAdo ado, CorpStaticVariableStruc struc)
      {
      // The caller's ado is swapped in for the duration of the call and then put back, even if
      // setById throws.
      IPhdAdo tmpAdo = PhdAdoClass;
      PhdAdoClass = ado;
      CorpStaticVariableStruc retStruc;
      try
        {
        retStruc = setById(struc);
        }
      finally
        {
        PhdAdoClass = tmpAdo;
        }

      return retStruc;
      }


    /// <summary>
    /// Applies one record according to its Status: Insert stores the id produced by the merge,
    /// Change keeps the existing id, Delete removes the row by id, and Clean does nothing.
    /// </summary>
    public override CorpStaticVariableStruc setById(CorpStaticVariableStruc struc)
      {
      bool openHere = false;
      try
        {
        openHere = OpenConn(true);

        switch (struc.Status)
          {
          case RecordStatus.Insert:
            // The returned id is the scope_identity from the merge insert, or -1 when none is
            // produced.
            struc.CorpStaticVariableId = UpsertTable(ref struc, PhdAdoClass);
            break;

          case RecordStatus.Change:
            UpsertTable(ref struc, PhdAdoClass);
            break;

          case RecordStatus.Delete:
            DeleteByPk(ref struc);
            break;

          case RecordStatus.Clean:
            break;
          }
        }
      catch (Exception excep)
        {

        // The failure is recorded on the ado in TransactionError before the wrapped exception is
        // thrown.
        PhdAdoClass.TransactionError = true;
        throw new Exception("Unable to update Corp. Static Variables.", excep);
        }
      finally
        {
        CloseConn( openHere, true);
        }

      return (struc);
      }


    public override void setAll()
      {
      CorpStaticVariableStruc struc = new CorpStaticVariableStruc();
      bool openHere = false;
      // lockObj keeps two setAll calls on the same instance from interleaving their deletes and
      // writes on the shared list and connection.
      lock (lockObj)
        {
        try
          {
          openHere = OpenConn();
          // Deletions queued by ListChangeEventHandler run first. DeletedList is cleared only
          // after all of them succeed, so a failure leaves them queued.
          for (int i = 0; i < workList.DeletedList.Count; i++)
            {
            struc = workList.DeletedList[i];
            DeleteByPk(ref struc);
            }

          workList.DeletedList.Clear();
          for (int i = 0; i < workList.Count; i++)
            {
            struc = workList[i];
            // setById sets the record's Status to Clean after an upsert and returns the same
            // object, which is stored back at its index.
            setById(struc);
            workList[i] = struc;
            }
          }
        catch (Exception excep)
          {
          PhdAdoClass.TransactionError = true;
          throw new Exception(excep.Message);
          }
        finally
          {

          CloseConn(openHere);
          }
        }
      }


    /// <summary>
    /// Saves an outside list by swapping it in as workList for the duration of setAll and restoring
    /// the cached list afterwards, even on failure.
    /// </summary>
    public void setAll(phdBaseListCl<CorpStaticVariableStruc> staticVarList)
      {
      phdBaseListCl<CorpStaticVariableStruc> tmpList = workList;
      workList = staticVarList;
      try
        {
        setAll();
        }
      finally
        {
        workList = tmpList;
        }
      }

    private void DeleteByPk(ref CorpStaticVariableStruc struc)
      {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inId", struc.CorpStaticVariableId);
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = "delete from corp.StaticVariable where corpStaticVariableId = @inId;";

      PhdAdoClass.ExecuteNonQuery();
      }

    private void SetupUpdate(CorpStaticVariableStruc struc, IPhdAdo phdAdo)
      {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inCorpStaticVariableId", struc.CorpStaticVariableId);
      phdAdo.AddInputParameter<string>("inLabel", struc.label);
      phdAdo.AddInputParameter<byte>("inTypeOf", (byte)struc.TypeOf);
      phdAdo.AddInputParameter<bool>("inIsCashFormula", struc.IsCashFormula);
      phdAdo.AddInputParameter<int>("inModelDeckId", struc.ModelDeckId);
      phdAdo.AddInputParameter<string>("inXmal", struc.xmal);
      phdAdo.AddInputParameter<bool>("inCanOverride", struc.CanOverride);
      phdAdo.AddOutputParameter<int>("outAutoId");
      }

    private int UpsertTable(ref CorpStaticVariableStruc struc, IPhdAdo phdAdo)
      {
      SetupUpdate(struc, phdAdo);
      // The last argument is the index of the output parameter, which SetupUpdate adds last: with
      // eight parameters it is index 7.
      int returnValue = phdAdo.ExecuteNonQueryOut(upsertSqlCode, CommandType.Text, phdAdo.Command.Parameters.Count - 1);

      // Marking the record Clean means a later setAll skips it unless it is changed again.
      struc.Status = RecordStatus.Clean;
      return returnValue;
      }

    // Reads only records that are Variables.
    private void PrepReadNoProducts()
      {
      PhdAdoClass.clearParameters();
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = @"select csv.CorpStaticVariableId, csv.Label, csv.TypeOf, csv.IsCashFormula, csv.xmal, csv.canOverride, csv.ModelDeckId
          from Corp.StaticVariable csv 
          where csv.IsCashFormula = 1
          order by csv.Label; ";
      }
    /// <summary>
    /// An empty label reads through the stored procedure. Any other label is matched in its stored
    /// form, with spaces turned into underscores: 'Net Cash' is queried as 'Net_Cash'.
    /// </summary>
    private void PrepRead(string inLabel = "")
      {
      PhdAdoClass.clearParameters();

      if (inLabel == string.Empty)
        {
        PhdAdoClass.CmdType = CommandType.StoredProcedure;
        PhdAdoClass.CmdText = "corp.ReadStaticVariables";
        }

      else
        {
        PhdAdoClass.CmdType = CommandType.Text;
        PhdAdoClass.AddInputParameter<string>("inLabel", inLabel.Replace( ' ', '_'));
        PhdAdoClass.CmdText = selectSqlCode + " where (csv.Label = @inLabel);";
        }
      }

    private void loadInUseByTemplate()
      {
      if (inUseList == null)
        {
        inUseList = new List<int>();
        }
      else
        {
        inUseList.Clear();
        }

      try
        {
        // Reads the current result set, which SetInUseFlag has already advanced to, and takes
        // column 0 as a static variable id.
        while (PhdAdoClass.Read())
          {
          inUseList.Add( PhdAdoClass.GetInt32(0));
          }

        inUseList.Sort();
        }
      catch (Exception excep)
        {
        throw new Exception("Unable to load list of static variables that are in use by other templates.", excep);
        }
      }


    private void ReadRows()
      {
      PhdAdoClass.ExecuteReader();

      primeStaticVarOrdinals();

      while (PhdAdoClass.Read())
        {
        FillStaticVariableStruc();
        workList.AddFromRead(workStruct);
        }

      SetInUseFlag();
      }


    private void SetInUseFlag()
      {
      // InUse is updated only when the reader has a second result set; without one, the flags on
      // the records stay as they were.
      if (PhdAdoClass.NextResultSet())
        {
        loadInUseByTemplate();

        for (int i = 0; i < workList.Count; i++)
          {
          // For example, an inUseList of [3, 7] marks the record with id 7 as in use and the
          // record with id 5 as not.
          if (inUseList.BinarySearch(workList[i].CorpStaticVariableId) >= 0)
            {
            workList[i].InUse = true;
            }
          else
            {
            workList[i].InUse = false;
            }
          }
        }
      }

    private void FillStaticVariableStruc(IPhdAdo ado = null)
      {
      IPhdAdo theAdo = ado ?? PhdAdoClass;

      workStruct = new CorpStaticVariableStruc();

      workStruct.CorpStaticVariableId = theAdo.GetInt32(StaticVarConst.CorpStaticVariableIdPos);
      workStruct.Label = theAdo.GetString(StaticVarConst.LabelPos).Trim();
      workStruct.TypeOf = (StaticVarTypeEnum)theAdo.GetByte(StaticVarConst.TypeOfPos);
      workStruct.IsCashFormula = theAdo.GetBoolean(StaticVarConst.IsCashFormulaPos);
      // ModelDeckId is looked up by name on every row because its position differs between the
      // fixed no-products select and selectSqlCode.
      workStruct.ModelDeckId = theAdo.GetInt32(theAdo.GetOrdinal("ModelDeckId"));
      workStruct.xmal = theAdo.GetString ( StaticVarConst.xmalPos);
      // CanOverride is read from the column right after xmal, which is where it sits in both
      // select texts shown here.
      workStruct.CanOverride = theAdo.GetBoolean ( StaticVarConst.xmalPos + 1);
      }

    protected override void fillWorkStruct()
      {
      CorpLinkDateStruc tmpStruc = new CorpLinkDateStruc();
      FillStaticVariableStruc();
      }

    private void primeStaticVarOrdinals(IPhdAdo ado = null)
      {
      if (ado == null)
        {
        // Ordinals are stored in StaticVarConst fields and reused by FillStaticVariableStruc, so
        // this must run after each ExecuteReader and before the first row is filled.
        StaticVarConst.CorpStaticVariableIdPos = PhdAdoClass.GetOrdinal("CorpStaticVariableId");
        StaticVarConst.LabelPos = PhdAdoClass.GetOrdinal ( "Label");
        StaticVarConst.TypeOfPos = PhdAdoClass.GetOrdinal("TypeOf");
        StaticVarConst.IsCashFormulaPos = PhdAdoClass.GetOrdinal("IsCashFormula");
        StaticVarConst.xmalPos = PhdAdoClass.GetOrdinal("xmal");
        }

      else
        {
        StaticVarConst.CorpStaticVariableIdPos = ado.GetOrdinal("CorpStaticVariableId");
        StaticVarConst.LabelPos = ado.GetOrdinal("Label");
        StaticVarConst.TypeOfPos = ado.GetOrdinal("TypeOf");
        StaticVarConst.IsCashFormulaPos = ado.GetOrdinal("IsCashFormula");
        StaticVarConst.xmalPos = ado.GetOrdinal("xmal");
        }
      }

    private void setupSqlStatements()
      {
      TableName = "StaticVariable";

      selectSqlCode = @"select csv.CorpStaticVariableId, csv.Label, csv.TypeOf, csv.IsCashFormula, csv.ModelDeckId, csv.xmal, csv.CanOverride 
            from Corp.[StaticVariable] csv ";
    // The merge matches on id: an existing id updates that row, and any other id, such as -1 on a
    // new record, inserts a row. outAutoId is set from scope_identity and forced to -1 when it is
    // null or not positive.
    upsertSqlCode = @"merge Corp.StaticVariable as target using 
           (select @inCorpStaticVariableId, @inLabel, @inTypeOf, @inIsCashFormula, @inModelDeckId, @inxmal, @inCanOverride) as 
           source(CorpStaticVariableId, Label, TypeOf, IsCashFormula, ModelDeckId, xmal, CanOverride) on 
           target.CorpStaticVariableId = source.CorpStaticVariableId 
           when matched then 
             update set 
               target.Label = source.Label, 
               target.TypeOf = source.TypeOf, 
           	target.IsCashFormula = source.IsCashFormula, 
           	target.ModelDeckId = source.ModelDeckId, 
           	target.xmal = source.xmal, 
           	target.CanOverride = source.CanOverride 
           when not matched then 
             insert(Label, TypeOf, IsCashFormula, ModelDeckId, xmal, CanOverride) 
             values(source.Label, source.TypeOf, source.IsCashFormula, source.ModelDeckId, source.xmal, source.CanOverride); 
             set @outAutoId = scope_identity();
           if (@outAutoId is null) or (@outAutoId <= 0) begin 
             set @outAutoId = -1;
           end; ";
    seqGenerator = new SequenceGenerator(-1, -1);
      }

    protected override void ListAddEventHandler(object sender, CorpStaticVariableStruc data)
      {
      PhdDbEventArgs<CorpStaticVariableStruc> evArgs = new PhdDbEventArgs<CorpStaticVariableStruc>(data, "CorpStaticVariableList");

      evMgr.Fire(CorpStaticVariableEvEnum.CorpStaticVariableListAdded, this, evArgs);

      workList.ListDirty = true;
      }

    protected override void ListChangeEventHandler(object sender, CorpStaticVariableStruc data)
      {
      PhdDbEventArgs<CorpStaticVariableStruc> evArgs = new PhdDbEventArgs<CorpStaticVariableStruc>(data, "CorpStaticVariableList");

      evMgr.Fire(CorpStaticVariableEvEnum.CorpStaticVariableListChanged, this, evArgs);

      // A record whose status has changed to Delete is queued in the deleted list, so setAll
      // removes it from the table.
      if (data.Status == RecordStatus.Delete)
        {
        WorkList.saveToDeleted(data);
        }
      workList.ListDirty = true;
      }

    protected override void ListDeleteEventHandler(object sender, CorpStaticVariableStruc data)
      {
      PhdDbEventArgs<CorpStaticVariableStruc> evArgs = new PhdDbEventArgs<CorpStaticVariableStruc>(data, "CorpStaticVariableList");

      evMgr.Fire(CorpStaticVariableEvEnum.CorpStaticVariableListDeleted, this, evArgs);

      workList.ListDirty = true;
      }
    protected void buildTableSchema()
      {
      createDataTable("CorpStaticVariable");
      buildTableSchema("CorpStaticVariableId", "int", true);
      buildTableSchema("Label", "string");
      buildTableSchema("TypeOf", "int");
      buildTableSchema("IsCashFormula", "bit");
      buildTableSchema("RowAction", "int");
      }
    }
  }
