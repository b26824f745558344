using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using System.Data;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp
{
  /// <summary>
  /// A singleton class thats sole purpose is to use to setup Corp.CurrencyExchange
  /// </summary>
  public class CorpCurrencyExchangeClass : phdSqlBaseTable<CorpCurrencyExchangeStruc>
  {
    /// <summary>
    /// Guards the save and update paths so only one thread runs a transaction on this instance at a
    /// time; each instance has its own lock, so separate instances do not block each other.
    /// </summary>
    private object lockObj;

    /// <summary>
    /// Sequence generator
    /// </summary>
    public SequenceGenerator seqGenerator;

    /// <summary>
    /// Built once when the type is first used. It uses the parameterless constructor, so it runs on
    /// the base class's default setup rather than a dalLabel.
    /// </summary>
    private static readonly CorpCurrencyExchangeClass instance = new CorpCurrencyExchangeClass();

    /// <summary>
    /// The one and only Singleton for this class
    /// </summary>
    public static CorpCurrencyExchangeClass CorpCurrencyExchangeClassInstance
    {
      get { return instance; }
    }

    /// <summary>
    /// Returns a New Instance of CorpCurrencyExchangeClass class.
    /// </summary>
    /// <returns></returns>
    public static CorpCurrencyExchangeClass CorpCurrencyExchangeClassNewInstance(string dalLabel)
    {
      // Each call builds a separate instance with its own work list, lock and connection settings;
      // it is not shared with the singleton.
      return new CorpCurrencyExchangeClass(dalLabel);
    }

    /// <summary>
    /// Privtate Constructor. Can only be called from within the PRIVARA.PhdSql.Tables.Corp.CorpCurrencyExchangeClass.
    /// </summary>
    internal CorpCurrencyExchangeClass()
    {
      setupSqlStatements();
      lockObj = new object();  // Lock Object used to achieve the Singleton effect
    }

    /// <summary>
    /// Private Constructor used for new instance of this class
    /// </summary>
    /// <param name="dalLabel"></param>
    internal CorpCurrencyExchangeClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new object();  // Lock Object used to achieve the Singleton effect
    }

    /// <summary>
    /// Used to get all Currency Exchanges from database.
    /// </summary>
    /// <returns></returns>
    public override phdBaseListCl<CorpCurrencyExchangeStruc> getAll()
    {
       bool opened=false;

       //Clear Work structure
       PrepRead();
       Clear();

       try
       {
         opened = base.OpenConn();
         ReadRows();
       }
       catch (PhdDbException exc)
       {
         throw new Exception("Unable to read the Corp.CurrencyExchange table.",exc);
       }
       finally
       {
         base.CloseConn(opened);
       }

       return workList;

    }//END OF Function getAll --------------------------------------------------




    /// <summary>
    /// Upsert all Corp.Currency records identified in the list passed in. Assumes the IPhdAdo
    /// passed in has a connection.
    /// </summary>
    /// <param name="exchList">The list of Exchange Rates to be updated.</param>
    /// <param name="ado">The IPhdAdo connection.</param>
    /// <param name="newId">The CorpCurrencyId for all of the Exchange Structures (if new or not set)</param>
    internal void setAll(phdBaseListCl<CorpCurrencyExchangeStruc> exchList, int newId, IPhdAdo ado)
    {
      // Swaps in the caller's connection and list for this one save, so the save can join the
      // caller's open transaction. Both are restored afterwards, also when setAll(newId) throws.
      lock (lockObj)
      {
        IPhdAdo temp = base.PhdAdoClass;
        base.PhdAdoClass = ado;
        phdBaseListCl<CorpCurrencyExchangeStruc> saveList = workList;
        workList = exchList;
        try
        {
          setAll(newId);
        }
        finally
        {
          workList = saveList;

          base.PhdAdoClass = temp;
        }
      }
    }

    /// <summary>
    /// Upsert all Corp.Currency records identified in the list passed in.
    /// </summary>
    /// <param name="exchList">The list of Exchange Rates to be updated.</param>
    /// <param name="newId">The CorpCurrencyId for all of the Exchange Structures (if new or not set)</param>
    internal void setAll(phdBaseListCl<CorpCurrencyExchangeStruc> exchList, int newId)
    {
      // Same swap as the overload above, but on this instance's own connection. The old work list
      // is restored even if the save throws.
      phdBaseListCl<CorpCurrencyExchangeStruc> saveList = workList;
      workList = exchList;
      try
      {
        setAll(newId);
      }
      finally
      {
        workList = saveList;
      }
    }

    /// <summary>
    /// Used to update the Exchanges within the workList via appliction.
    /// </summary>
    public override void setAll()
    {
      // Passes -1, so an inserted row whose CorpCurrencyId is zero or less is sent with -1 as its
      // currency id.
      setAll(-1);
    }

    /// <summary>
    /// Used to update the Exchanges within the workList via appliction.
    /// CorpCurrencyId for all of the Exchange Structures (if new or not set)
    /// </summary>
    /// <param name="newId"></param>
    internal void setAll (int newId = 0)
    {
      bool opened = false;
      CorpCurrencyExchangeStruc exchStruct = new CorpCurrencyExchangeStruc();

      lock (lockObj)
      {
        try
        {
          // The true flag begins a transaction, so all deletes and upserts below commit or roll
          // back together in the finally block.
          opened = base.OpenConn(true);  //Open Connection and Begin Transaction 

          //Handle all removed Exchanges
          for(int i = workList.DeletedList.Count - 1; i >= 0; i --)
          {
            // Rows in DeletedList were already taken out of the visible list by saveToDeleted, so
            // their keys are only deleted here.
            exchStruct = workList.DeletedList[i];
            DeleteByPk(exchStruct);
          }

          //Identify all Fields to be deleted.
          for (int i = workList.Count - 1; i >= 0; i --)
          {
            exchStruct = workList[i];
            if (exchStruct.Status == RecordStatus.Delete)
            {
              DeleteByPk(exchStruct);
              workList.RemoveAt(i);
            }
          }
          //Clear the Deleted List.
          workList.DeletedList.Clear();


          //Set the Exchange Item Sequence
          for (int i = 0; i < workList.Count; i++)
          {
               workList[i].Sequence = i;
               if (workList[i].Status != RecordStatus.Insert)
               {
                   workList[i].Status = RecordStatus.Change;
               }
          }

          //Now handle Upserts
          for (int i = 0; i < workList.Count; i ++)
          {
            exchStruct = workList[i];
            switch (exchStruct.Status)
            {
              case RecordStatus.Insert:
                // A new exchange takes the parent currency id passed in only when it has none of
                // its own, so a caller can save a new currency and its rates in one transaction.
                if (exchStruct.CorpCurrencyId <= 0)
                {
                  exchStruct.CorpCurrencyId = newId;
                }
                // The output parameter from the procedure becomes the row's key. The row is
                // written back so the caller's list holds the new id and the Unchanged status.
                exchStruct.CorpCurrencyExchangeId = UpsertTable(ref exchStruct, base.PhdAdoClass);
                workList[i] = exchStruct;
                  break;

              case RecordStatus.Change:
                UpsertTable(ref exchStruct, base.PhdAdoClass);
                workList[i] = exchStruct;
                break;
            }
          }
        }
        catch (Exception exc)
        {
          // Marks the transaction failed so CloseConn rolls back instead of committing. The
          // rethrow keeps only the message; the original exception type and stack trace are lost.
          base.PhdAdoClass.TransactionError = true;
          throw new Exception(exc.Message);
        }
        finally
        {
          base.CloseConn(opened, true);//Commit or Rollback Transaction and  closeconnection
        }
      }

    }//END OF Function setAll ---------------------------------------------------

    /// <summary>
    /// Used to update the Exchange identified in the CorpCurrencyExchange structure passed in.
    /// </summary>
    /// <param name="struc">CorpCurrencyExchange structure used to identify the Exchange to update.</param>
    /// <returns></returns>
    public override CorpCurrencyExchangeStruc setById(CorpCurrencyExchangeStruc struc)
    {
      bool opened = false;

      // Locks the same object as setAll, so a single-row save cannot interleave with a list save
      // on this instance.
      object obj = lockObj;
      lock (obj)
      {
        try
        {
          opened = base.OpenConn(true);

          switch (struc.Status)
          {
            case RecordStatus.Insert:
              struc.CorpCurrencyExchangeId = UpsertTable(ref struc, base.PhdAdoClass);
              break;

            case RecordStatus.Change:
              UpsertTable(ref struc, base.PhdAdoClass);
              break;

            case RecordStatus.Delete:
              DeleteByPk(struc);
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
          base.CloseConn(opened, true);
        }
      }

      return struc;

    }//END OF Function setById ---------------------------------------------------



    /// <summary>
    /// Used to get Delete the Corp.CurrencyExchange record identified by the structure passed in.
    /// </summary>
    /// <param name="struc">CorpCurrencyExchangeStruc used to identify the Corp.CurrencyExchange to be deleted.</param>
    private void DeleteByPk(CorpCurrencyExchangeStruc struc)
    {
      base.PhdAdoClass.clearParameters();

      base.PhdAdoClass.AddInputParameter<int>("inId", struc.CorpCurrencyExchangeId);

      base.PhdAdoClass.CmdType = CommandType.Text;
      // Deletes by primary key only; a key that matches no row deletes nothing and raises no
      // error.
      base.PhdAdoClass.CmdText = "delete from Corp.CurrencyExchange "
                               + "where CorpCurrencyExchangeId = @inId;";

      base.PhdAdoClass.ExecuteNonQuery();

    }//End of Function DeleteByPk-------------------------------------------------------


    /// <summary>
    /// setup the parameters for the Corp.Upsert_CurrencyExchange Stored Procedure.
    /// </summary>
    /// <param name="struc"></param>
    private void SetupUpdate(CorpCurrencyExchangeStruc struc, IPhdAdo phdAdo)
    {
      phdAdo.clearParameters();

      phdAdo.AddInputParameter<int>("inCorpCurrencyExchangeId", struc.CorpCurrencyExchangeId);
      phdAdo.AddInputParameter<int>("inCorpCurrencyId", struc.CorpCurrencyId);
      phdAdo.AddInputParameter<int>("inSequence", struc.Sequence);
      phdAdo.AddInputParameter<int>("inNumberOfMonths", struc.NumberOfMonths);
      phdAdo.AddInputParameter<double>("inExchangeRate", struc.ExchangeRate);
      // Five parameters including outAutoId; this count must match the 5 passed to
      // ExecuteNonQueryOut in UpsertTable.
      phdAdo.AddOutputParameter<int>("outAutoId");
    }


    /// <summary>
    /// Used to Upsert the Corp.CurrencyExchange identified by the structure passed in.
    /// </summary>
    /// <param name="struc">CorpCurrencyExchangeStruc used to identify the Corp.CurrencyExchange to Upsert.</param>
    /// <param name="phdAdo">IPhdAdo to use in database access.</param>
    /// <returns></returns>
    private int UpsertTable(ref CorpCurrencyExchangeStruc struc, IPhdAdo phdAdo)
    {
      SetupUpdate(struc, phdAdo);

      // The 5 is the parameter count set in SetupUpdate. Status is reset only after the call
      // returns, so a failed write leaves the row marked for a retry.
      int retValue = phdAdo.ExecuteNonQueryOut("Corp.Upsert_CurrencyExchange", CommandType.StoredProcedure, 5);
      struc.Status = RecordStatus.Clean;
      return retValue;
    }



    /// <summary>
    /// Setups up the database reads.
    /// </summary>
    private void PrepRead()
    {
      base.PhdAdoClass.clearParameters();
      base.PhdAdoClass.CmdType = CommandType.StoredProcedure;
      base.PhdAdoClass.CmdText = "Load.CorpCurrencyExchange";
    }


    /// <summary>
    /// Used to setup and Read the Corp.CurrencyExchange table.
    /// </summary>
    private void ReadRows()
    {
      base.PhdAdoClass.ExecuteReader();
      while (base.PhdAdoClass.Read())
      {
        fillWorkStruct();
        // workStruct is replaced with a fresh object on each row, so each row added to the list is
        // a separate object.
        this.workList.AddFromRead(workStruct);
      }
    }



    /// <summary>
    /// Fill workStruct with values from the database
    /// </summary>
    /// <returns></returns>
    protected override void fillWorkStruct()
    {
      workStruct = new CorpCurrencyExchangeStruc();

      // The ordinals 0 to 4 must follow the column order returned by Load.CorpCurrencyExchange.
      workStruct.CorpCurrencyExchangeId = base.PhdAdoClass.GetInt32(0);
      workStruct.CorpCurrencyId = base.PhdAdoClass.GetInt32(1);
      workStruct.Sequence = base.PhdAdoClass.GetInt32(2);
      workStruct.NumberOfMonths = base.PhdAdoClass.GetInt32(3);
      workStruct.ExchangeRate = base.PhdAdoClass.GetDouble(4);
      
    }////End of  Function FillWorkStruct-------------------------------------------------------

        /// <summary>
    /// Setups up the table class for use.
    /// </summary>
    private void setupSqlStatements()
    {
      base.TableId = TableIdCl.TableId("CurrencyExchange");
      base.TableName = "CurrencyExchange"; 

      buildTableSchema();

      // Both arguments are -1, the same values the prefix class uses.
      seqGenerator = new SequenceGenerator(-1, -1);
    }


    /// <summary>
    /// Method to create event when an PhdEvents instance is added to DB table
    /// </summary>
    /// <param name="sender">object creating event</param>
    /// <param name="data">CorpCurrencyExchangeStruc signalling that the list has been changed.</param>
    protected override void ListAddEventHandler(object sender, CorpCurrencyExchangeStruc data)
    {
      PhdDbEventArgs<CorpCurrencyExchangeStruc> ev = new PhdDbEventArgs<CorpCurrencyExchangeStruc>(data, "CorpCurrencyExchangeList");
      this.evMgr.Fire(CorpCurrencyExchangeEvEnum.CorpCurrencyExchangeListAdded, this, ev);
      // Any add marks the list dirty so the caller knows a save is pending.
      workList.ListDirty = true;
    }


    /// <summary>
    /// Method to create event when an Corp.CurrencyExchange record is changed in Corp.CurrencyExchange.
    /// </summary>
    /// <param name="sender">object creating event</param>
    /// <param name="data">CorpCurrencyExchangeStruc signalling that the list has been changed.</param>
    protected override void ListChangeEventHandler(object sender, CorpCurrencyExchangeStruc data)
    {
      PhdDbEventArgs<CorpCurrencyExchangeStruc> ev = new PhdDbEventArgs<CorpCurrencyExchangeStruc>(data, "CorpCurrencyExchangeList");
      this.evMgr.Fire(CorpCurrencyExchangeEvEnum.CorpCurrencyExchangeListChanged, this, ev);

      // A row marked Delete is moved to DeletedList so the next setAll still deletes its key after
      // it leaves the list.
      if (data.Status == RecordStatus.Delete)
      {
          base.WorkList.saveToDeleted(data);
      }
          
      this.workList.ListDirty = true;
    }


    /// <summary>
    /// Method to create event when an Corp.CurrencyExchange record is deleted in Corp.CurrencyExchange
    /// </summary>
    /// <param name="sender">object creating event</param>
    /// <param name="data">CorpCurrencyExchangeStruc signalling that the list has been changed.</param>
    protected override void ListDeleteEventHandler(object sender, CorpCurrencyExchangeStruc data)
    {
      PhdDbEventArgs<CorpCurrencyExchangeStruc> ev = new PhdDbEventArgs<CorpCurrencyExchangeStruc>(data, "CorpCurrencyExchangeList");
      this.evMgr.Fire(CorpCurrencyExchangeEvEnum.CorpCurrencyExchangeListDeleted, this, ev);
      workList.ListDirty = true;
    }

    protected void buildTableSchema()
    {
      base.createDataTable("CorpCurrencyExchange");

      // The true flag applies only to the id column; RowAction is a schema column with no matching
      // field in the struct.
      base.buildTableSchema("CorpCurrencyExchangeId", "int", true);
      base.buildTableSchema("CorpCurrencyId", "int");
      base.buildTableSchema("Sequence", "int");
      base.buildTableSchema("NumberOfMonths", "int");
      base.buildTableSchema("ExchangeRate", "float");
      base.buildTableSchema("RowAction", "int");
    }

    /// <summary>
    /// Used to get the sequence count for the Currency Exchanges associated with a particular Currency.
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public int ExchSequenceCount(CorpCurrencyExchangeStruc struc)
    {
      string temp = base.PhdSqlCode.getStatement("ExchSequenceCount");

      bool opened = false;
      int count = 0;

      // Closes the connection only if this method opened it, so a caller's open connection or
      // transaction is left as it was.
      if (base.PhdAdoClass.State != ConnectionState.Open)
      {
        base.PhdAdoClass.openConnection();
        opened = true;
      }
      try
      {
        base.PhdAdoClass.clearParameters();

        base.PhdAdoClass.AddInputParameter<int>("InId", struc.CorpCurrencyId);
        base.PhdAdoClass.AddInputParameter<int>("InseqNumber", struc.Sequence);
        base.PhdAdoClass.AddOutputParameter<int>("RetV");

        // The result is taken from the RetV output parameter of the statement named
        // ExchSequenceCount.
        count = base.PhdAdoClass.ExecuteNonQueryOut(temp, CommandType.Text, base.PhdAdoClass.Command.Parameters.Count - 1);

      }
      catch (PhdDbException exc)
      {
        throw new PhdDbException(exc.Message);
      }
      finally
      {
        if (opened)
        {
          base.PhdAdoClass.closeConnection();
        }
      }
      return count;
    }//End of ExchSequenceCount---------------------------------




    /// <summary>
    /// Upsert all Corp.CurrencyExchange records identified in the list passed in.
    /// </summary>
    public void setAll(int newId = 0, IPhdAdo ado = null)
    {
      bool opened = false;
      CorpCurrencyExchangeStruc exchStruct = new CorpCurrencyExchangeStruc();
      IPhdAdo temp = null;

      lock (lockObj)
      {
        if (ado != null)
        {
          temp = base.PhdAdoClass;
          base.PhdAdoClass = ado;
        }

        try
        {
          opened = base.OpenConn(true);  //Open Connection and Begin Transaction 

          //Handle all removed exchanges
          for (int i = workList.DeletedList.Count - 1; i >= 0; i--)
          {
            exchStruct = workList.DeletedList[i];
            DeleteByPk(exchStruct);
          }

          //Now handle Deletes, Upserts
          for (int i = workList.Count - 1; i >= 0; i--)
          {
            exchStruct = workList[i];
            switch (exchStruct.Status)
            {
              case RecordStatus.Insert:
                if (exchStruct.CorpCurrencyId <= 0)
                {
                  exchStruct.CorpCurrencyId = newId;
                }
                exchStruct.CorpCurrencyExchangeId = UpsertTable(ref exchStruct, base.PhdAdoClass);
                workList[i] = exchStruct;
                break;

              case RecordStatus.Change:
                UpsertTable(ref exchStruct, base.PhdAdoClass);
                workList[i] = exchStruct;
                break;

              case RecordStatus.Delete:
                DeleteByPk(exchStruct);
                break;
            }
          }
          workList.DeletedList.Clear();   
        }
        catch (Exception exc)
        {
          base.PhdAdoClass.TransactionError = true;
          throw new Exception(exc.Message);
        }
        finally
        {
          base.CloseConn(opened, true);//Commit or Rollback Transaction and  closeconnection
          // Restores the caller's connection even on failure, after CloseConn has committed or
          // rolled back.
          if (ado != null)
          {
            base.PhdAdoClass = temp;
          }
        }
      }
    }//End of  setAll-------------------------------------------------------------

    /// <summary>
    /// Used to update the Corp.CurrencyExchange identified in the CorpCurrencyExchange structure passed in.
    /// </summary>
    /// <param name="struc">CorpCurrencyExchange structure used to identify the  Corp.CurrencyExchange to update.</param>
    /// <returns></returns>
    public override CorpCurrencyExchangeStruc setById(CorpCurrencyExchangeStruc struc, IPhdAdo ado =null)
    {
      bool opened = false;

      // The connection is swapped for the call and restored in finally; the singleton's own
      // connection is never replaced permanently.
      IPhdAdo temp = null;
      lock (lockObj)
      {
        if (ado != null)
        {
          temp = base.PhdAdoClass;
          base.PhdAdoClass = ado;
        }

        try
        {
          opened = base.OpenConn(true);  //Open Connection and Begin Transaction 
          switch (struc.Status)
          {
            case RecordStatus.Insert:
              struc.CorpCurrencyExchangeId = UpsertTable(ref struc, base.PhdAdoClass);
              break;

            case RecordStatus.Change:
              UpsertTable(ref struc, base.PhdAdoClass);
              break;

            case RecordStatus.Delete:
              DeleteByPk(struc);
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
          base.CloseConn(opened, true);//Commit or Rollback Transaction and  closeconnection
          if (ado != null)
          {
            base.PhdAdoClass = temp;
          }
        }
      }

      return struc;

    }//END OF Function setById ---------------------------------------------------


  }//End of Class CorpCurrencyExchangeClass------------------------------------
}
