using System;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using System.Data;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp
{
  /// <summary>
  /// A singleton class thats sole purpose is to use to setup Corp.CurrencyPrefix
  /// </summary>
  public class CorpCurrencyPrefixClass : phdSqlBaseTable<CorpCurrencyPrefixStruc>
  {
    /// <summary>
    /// Serializes setAll and setById on this instance.
    /// </summary>
    private object lockObj;

    /// <summary>
    /// Sequence generator
    /// </summary>
    public SequenceGenerator seqGenerator;

    /// <summary>
    /// Built through the parameterless constructor when the type is first used.
    /// </summary>
    private static readonly CorpCurrencyPrefixClass instance = new CorpCurrencyPrefixClass();

    /// <summary>
    /// The one and only Singleton for this class
    /// </summary>
    public static CorpCurrencyPrefixClass CorpCurrencyPrefixClassInstance
    {
      get { return instance; }
    }

    /// <summary>
    /// Returns a New Instance of CorpCurrencyPrefixClass class.
    /// </summary>
    /// <returns></returns>
    public static CorpCurrencyPrefixClass CorpCurrencyPrefixClassNewInstance(string dalLabel)
    {
      return new CorpCurrencyPrefixClass(dalLabel);
    }

    /// <summary>
    /// Privtate Constructor. Can only be called from within the PRIVARA.PhdSql.Tables.Corp.CorpCurrencyPrefixClass.
    /// </summary>
    internal CorpCurrencyPrefixClass()
    {
      setupSqlStatements();
      lockObj = new object();  // Lock Object used to achieve the Singleton effect
    }

    /// <summary>
    /// Private Constructor used for new instance of this class
    /// </summary>
    /// <param name="dalLabel"></param>
    internal CorpCurrencyPrefixClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new object();  // Lock Object used to achieve the Singleton effect
    }

    /// <summary>
    /// Used to Get all Currency Prefixes
    /// </summary>
    /// <returns></returns>
    public override phdBaseListCl<CorpCurrencyPrefixStruc> getAll()
    {
      bool opened = false;

      //Clear Work structure
      PrepRead();
      Clear();

      try
      {
        // This class has its own OpenConn with no transaction, so each upsert commits on its own.
        opened = OpenConn();
        ReadRows();
      }
      catch (Exception exc)
      {
        throw new Exception("Unable to read the Corp.CurrencyPrefix table.", exc);
      }
      finally
      {
        CloseConn(opened);
      }

      return workList;

    }//END OF Function getAll --------------------------------------------------

    /// <summary>
    /// Used to update the Currency Prefixes within the workList via appliction.
    /// </summary>
    public override void setAll()
    {
      bool opened = false;
      CorpCurrencyPrefixStruc prefixStruct = new CorpCurrencyPrefixStruc();

      lock (lockObj)
      {
        try
        {
          // No transaction is opened, so rows written before a failure stay written, even though
          // TransactionError is set in the catch.
          opened = OpenConn();

          //Now handle Upserts
          for (int i = 0; i < workList.Count; i++)
          {
            prefixStruct = workList[i];
            switch (prefixStruct.Status)
            {
              // Insert rows are written back without being saved to the database.
              case RecordStatus.Insert:
                workList[i] = prefixStruct;
                break;

              case RecordStatus.Change:
                UpsertTable(ref prefixStruct, base.PhdAdoClass);
                workList[i] = prefixStruct;
                break;
            }
              
          }
        }
        catch (Exception exc)
        {
          // There is no transaction here for this flag to roll back.
          base.PhdAdoClass.TransactionError = true;
          throw new Exception(exc.Message);
        }
        finally
        {
          CloseConn(opened);
        }
      }

    }//END OF Function setAll ---------------------------------------------------

    /// <summary>
    /// Used to update the Currency Prefix identified in the CorpCurrencyPrefix structure passed in.
    /// </summary>
    /// <param name="struc">CorpCurrencyPrefix structure used to identify the Currency Prefix to update.</param>
    /// <returns></returns>
    public override CorpCurrencyPrefixStruc setById(CorpCurrencyPrefixStruc struc)
    {
      bool opened = false;

      object obj = lockObj;
      lock (obj)
      {
        try
        {
          opened = OpenConn();

          switch (struc.Status)
          {
            case RecordStatus.Insert:
              // Insert and Update both call the same upsert procedure; a Delete status is ignored.
              UpsertTable(ref struc, base.PhdAdoClass);
              break;

            case RecordStatus.Change:
              UpsertTable(ref struc, base.PhdAdoClass);
              break;
          }
        }
        catch (Exception exc)
        {
          base.PhdAdoClass.TransactionError = true;
          throw new Exception(exc.Message);
        }
        finally
        {
          CloseConn(opened);
        }
      }

      return struc;

    }//END OF Function setById ---------------------------------------------------


    /// <summary>
    /// setup the parameters for the Corp.Upsert_CurrencyPrefix Stored Procedure.
    /// </summary>
    /// <param name="struc"></param>
    private void SetupUpdate(CorpCurrencyPrefixStruc struc, IPhdAdo phdAdo)
    {
      phdAdo.clearParameters();

      phdAdo.AddInputParameter<string>("inPrefix", struc.Prefix);
      phdAdo.AddInputParameter<double>("inFactor", struc.Factor);
      phdAdo.AddInputParameter<int>("inDoNotDelete", struc.DoNotDelete);
      phdAdo.AddInputParameter<int>("inCurrentDefault", struc.CurrentDefault);
      // Four input parameters, matching the 4 passed to ExecuteNonQueryOut in UpsertTable.
      // outAutoId is added as well, but the returned value is discarded.
      phdAdo.AddOutputParameter<int>("outAutoId");
    }


    /// <summary>
    /// Used to Upsert the Corp.CurrencyPrefix identified by the structure passed in.
    /// </summary>
    /// <param name="struc">CorpCurrencyPrefixStruc used to identify the Corp.CurrencyPrefix to Upsert.</param>
    /// <param name="phdAdo">IPhdAdo to use in database access.</param>
    /// <returns></returns>
    private int UpsertTable(ref CorpCurrencyPrefixStruc struc, IPhdAdo phdAdo)
    {
      SetupUpdate(struc, phdAdo);

      int retValue = phdAdo.ExecuteNonQueryOut("Corp.Upsert_CurrencyPrefix", CommandType.StoredProcedure, 4);
      struc.Status = RecordStatus.Clean;
      return retValue;
    }

    /// <summary>
    /// Setups up the database reads.
    /// </summary>
    private void PrepRead()
    {
      base.PhdAdoClass.clearParameters();
      base.PhdAdoClass.CmdType = CommandType.Text;
       
      // Rows come back ordered by prefix, in the same column order that fillWorkStruct reads.
      base.PhdAdoClass.CmdText = "select cp.Prefix, cp.Factor, cp.DoNotDelete, cp.CurrentDefault\r\n" +
                                 "          from Corp.CurrencyPrefix cp \r\n" +
                                 "          order by cp.prefix;";
    }


    /// <summary>
    /// Used to setup and Read the Corp.CurrencyPrefix table.
    /// </summary>
    private void ReadRows()
    {
      base.PhdAdoClass.ExecuteReader();
      while (base.PhdAdoClass.Read())
      {
        CorpCurrencyPrefixStruc struc  = fillWorkStruct();
        this.workList.AddFromRead(struc);
      }
    }



    /// <summary>
    /// Fill workStruct with values from the database
    /// </summary>
    /// <returns></returns>
    protected CorpCurrencyPrefixStruc fillWorkStruct()
    {
      CorpCurrencyPrefixStruc struc = new CorpCurrencyPrefixStruc();

      // Trimmed because a fixed-width column can pad the stored value with trailing spaces;
      // without it, Equals and Compare would see the padding.
      struc.Prefix = base.PhdAdoClass.GetString(0).Trim();
      // Factor is read as an int, matching the struct and the schema.
      struc.Factor = base.PhdAdoClass.GetInt32(1);
      struc.DoNotDelete = base.PhdAdoClass.GetInt32(2);
      struc.CurrentDefault = base.PhdAdoClass.GetInt32(3);

      return struc;
    }////End of  Function FillWorkStruct-------------------------------------------------------

    private bool OpenConn()
    {
      bool opened = false;
      if (base.PhdAdoClass.State != System.Data.ConnectionState.Open)
      {
        base.PhdAdoClass.openConnection();
        opened = true;
      }
      return opened;
    }//----------------------------------------------------------------------------------

    private void CloseConn(bool opened)
    {
      // Closes the connection only if this call opened it and it is still open.
      if (opened && PhdAdoClass.State == System.Data.ConnectionState.Open)
      {
        PhdAdoClass.closeConnection();
      }
    }//End of Function CloseConn ---------------------------------------------------------

    /// <summary>
    /// Setups up the table class for use.
    /// </summary>
    private void setupSqlStatements()
    {
      // TableId and TableName are not set here, unlike in the exchange class.
      buildTableSchema();
      seqGenerator = new SequenceGenerator(-1, -1);
    }


    /// <summary>
    /// Method to create event when an PhdEvents instance is added to DB table
    /// </summary>
    /// <param name="sender">object creating event</param>
    /// <param name="data">CorpCurrencyPrefixStruc signalling that the list has been changed.</param>
    protected override void ListAddEventHandler(object sender, CorpCurrencyPrefixStruc data)
    {
      PhdDbEventArgs<CorpCurrencyPrefixStruc> ev = new PhdDbEventArgs<CorpCurrencyPrefixStruc>(data, "CorpCurrencyPrefixList");
      this.evMgr.Fire(CorpCurrencyPrefixEvEnum.CorpCurrencyPrefixListAdded, this, ev);
      workList.ListDirty = true;
    }


    /// <summary>
    /// Method to create event when an Corp.CurrencyPrefix record is changed.
    /// </summary>
    /// <param name="sender">object creating event</param>
    /// <param name="data">CorpCurrencyPrefixStruc signalling that the list has been changed.</param>
    protected override void ListChangeEventHandler(object sender, CorpCurrencyPrefixStruc data)
    {
      PhdDbEventArgs<CorpCurrencyPrefixStruc> ev = new PhdDbEventArgs<CorpCurrencyPrefixStruc>(data, "CorpCurrencyPrefixList");
      this.evMgr.Fire(CorpCurrencyPrefixEvEnum.CorpCurrencyPrefixListChanged, this, ev);

      // A row marked Delete is moved to DeletedList, but setAll in this class never reads that
      // list.
      if (data.Status == RecordStatus.Delete)
      {
        base.WorkList.saveToDeleted(data);
      }

      this.workList.ListDirty = true;
    }


    /// <summary>
    /// Method to create event when an Corp.CurrencyPrefix record is deleted.
    /// </summary>
    /// <param name="sender">object creating event</param>
    /// <param name="data">CorpCurrencyPrefixStruc signalling that the list has been changed.</param>
    protected override void ListDeleteEventHandler(object sender, CorpCurrencyPrefixStruc data)
    {
      PhdDbEventArgs<CorpCurrencyPrefixStruc> ev = new PhdDbEventArgs<CorpCurrencyPrefixStruc>(data, "CorpCurrencyPrefixList");
      this.evMgr.Fire(CorpCurrencyPrefixEvEnum.CorpCurrencyPrefixListDeleted, this, ev);
      workList.ListDirty = true;
    }

    protected void buildTableSchema()
    {
      base.createDataTable("CorpCurrencyPrefix");

      base.buildTableSchema("Prefix", "string");
      base.buildTableSchema("Factor", "int");
      base.buildTableSchema("DoNotDelete", "int");
      base.buildTableSchema("CurrentDefault", "int");
      base.buildTableSchema("RowAction", "int");
    }

  }//End of Class CorpCurrencyPrefixClass------------------------------------
}
