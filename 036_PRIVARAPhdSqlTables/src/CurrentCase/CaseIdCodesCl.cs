using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// Cooridinates all IdCodes for the Case.
  /// </summary>
  internal class CaseIdCodesCl
  {
    /// <summary>
    /// ReadExtended decides whether fillWorkStruct also reads columns 7 to 9.
    /// </summary>
    IPhdAdo phdAdo;
    private bool ReadExtended = true;
    internal phdBaseListCl<CaseIdCodeEntryStruc> idCodeList;

    CurrentUserClass currentUser = CurrentUserClass.Instance;

    /// <summary>
    /// internal constructor, Do not call.
    /// </summary>
    internal CaseIdCodesCl() : this(phdSqlDalCl.CreatePhdSqlDal(true, ""))
    {}

    /// <summary>
    /// internal constructor, Do not call.
    /// </summary>
    /// <param name="ado">a Provider object</param>
    internal CaseIdCodesCl(IPhdAdo ado) 
    {
      phdAdo = ado;
      NewIdCodeList();
    }

    /// <summary>
    /// Returns a count of the number of rows in the Case Id Codes List.
    /// </summary>
    internal int CaseidCodesCount
    {
      // Creates an empty list when none exists, so the count is 0 instead of throwing.
      get 
      {
        if (idCodeList == null)
        {
          idCodeList = new phdBaseListCl<CaseIdCodeEntryStruc>();
        }
        return idCodeList.Count;
      }
    }

    /// <summary>
    /// A public access to the Case Id Codes List.
    /// </summary>
    public phdBaseListCl<CaseIdCodeEntryStruc> CaseIdCodesList
    {
      // Reloads from the database whenever the list is empty, so a case with no id codes runs the
      // query again on every access.
      get
      {
        if (idCodeList == null
            || idCodeList.Count <= 0)
        {
          LoadCaseIdCodes();
        }

        return idCodeList;
      }
    }

    /// <summary>
    /// Clears the Case Id Codes List and the associated deleted list.
    /// </summary>
    internal void Clear()
    {
      idCodeList.Clear();
      idCodeList.DeletedList.Clear();
    }

    /// <summary>
    /// Write any Case Id Codes that are flagged as Dirty.
    /// </summary>
    internal void writeCaseIdCodes()
    {
      // Returns early when nothing is dirty or the list is empty, so Deleted rows that were
      // already removed from the list are never written.
      if (!idCodeList.ListDirty
            || idCodeList.Count <= 0)
      {
        return;
      }

      var workStruct = new CaseIdCodeEntryStruc();
      try
      {
        // loop backwards to delete.
        for (int i = idCodeList.Count - 1; i >= 0; i--)
        {
          workStruct = idCodeList[i];

          switch (workStruct.Status)
          {
            case RecordStatus.Insert:
              // workStruct is a copy taken from the list, so the new key and Clean status are
              // stored back into idCodeList.
              workStruct.CaseIdCodeEntryId = UpsertCaseIdCodeEntry(ref workStruct); // new inserted row.
              idCodeList[i] = workStruct;
              break;
            case RecordStatus.Change:
              UpsertCaseIdCodeEntry(ref workStruct);  // changed row
              idCodeList[i] = workStruct;
              break;
            case RecordStatus.Delete:
              DeleteByPk(ref workStruct);
              break;
            default:
              break;
          }
        }
        // Skipped if any write throws, so the list stays dirty and the next call tries again.
        idCodeList.ListDirty = false;
      }

      catch (Exception e)
      {
        throw new Exception("Current Case, Case ID Codes Update Failed.", e);
      }
    }

    /// <summary>
    /// Deletes the object from the table in the database.
    /// Assumes: that the Struc has a valid PK to use as a where clause.
    /// </summary>
    private void DeleteByPk(ref CaseIdCodeEntryStruc struc)
    {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter("inIdCodeId", struc.CaseIdCodeEntryId);
      phdAdo.CmdType = CommandType.Text;
      phdAdo.CmdText = @"delete from Cases.IdCodeEntry where @inIdCodeId = CaseIdCodeEntryId;";

      phdAdo.ExecuteNonQuery();
    }

    /// <summary>
    /// Write an IdCodeEntry to the database, does an insert or an update.
    /// This method modifies the struc you pass in, marks its status as OK.
    /// </summary>
    /// <param name="struc">the object to write to the database</param>
    /// <returns>Returns 0 or the PK if added</returns>
    private int UpsertCaseIdCodeEntry(ref CaseIdCodeEntryStruc struc)
    {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter("inCaseIdCodeEntryId", struc.CaseIdCodeEntryId);
      phdAdo.AddInputParameter("inCaseCaseId", struc.CaseCaseId);
      phdAdo.AddInputParameter("inCorpIdCodeId", struc.CorpIdCodeId);
      phdAdo.AddInputParameter("inDateValue", struc.DateValue);
      phdAdo.AddInputParameter("inDoubleValue", struc.DoubleValue);
      phdAdo.AddInputParameter("inStringValue", struc.StringValue);
      phdAdo.AddInputParameter("inCorpIdCodeType", (int)struc.CorpIdCodeType);
      phdAdo.AddOutputParameter<int>("outAutoId");

      // The 7 passed with the procedure name goes to ExecuteNonQueryOut together with the single
      // outAutoId output; the return value is used as the new key.
      int autoId = phdAdo.ExecuteNonQueryOut("dbo.Upsert_CaseIdCodeEntry", CommandType.StoredProcedure, 7);

      // we are done with it so mark it as such.
      struc.Status = RecordStatus.Clean;
      return autoId;
    }

    /// <summary>
    /// read all Case Id Codes and load them into the Case Id Codes list.
    /// </summary>
    internal void readCaseIdCodes()
    {
      // Create a new List.
      NewIdCodeList();

      try
      {
        // Extended columns are read only during this call and then switched off again; if readRows
        // throws, the flag stays true.
        ReadExtended = true;
        readRows(phdAdo);
        idCodeList.ListDirty = false;
        ReadExtended = false;
      }
      catch (Exception e)
      {
        throw new Exception("Current Case, CaseIdCodes ReadRows failed.", e);
      }
    }

    /// <summary>
    /// Loads all CaseIdCodes
    /// </summary>
    internal void LoadCaseIdCodes()
    {
      // Leaves ReadExtended as it is, so the result set from cases.Load_CaseIdCodes has to match
      // whatever column layout the flag currently expects.
      phdAdo.clearParameters();
      phdAdo.AddInputParameter("InCaseId", currentUser.CurrentCaseId);
      phdAdo.CmdText = "cases.Load_CaseIdCodes";
      phdAdo.CmdType = CommandType.StoredProcedure;

      try
      {
        phdAdo.openConnection();

        phdAdo.ExecuteReader();

        readRows(phdAdo);
        idCodeList.ListDirty = false;
      }

      catch (Exception e)
      {
        // Only the message is rethrown, so the inner exception and its stack trace are lost.
        throw new Exception(e.Message);
      }

      finally
      {
        if (phdAdo.State == ConnectionState.Open)
        {
          phdAdo.closeConnection();
        }
      }
    }

    /// <summary>
    /// Read the Case Id Codes table.
    /// </summary>
    /// <param name="ado"></param>
    internal void readRows(IPhdAdo ado)
    {
      // One struct is reused for every row; AddFromRead receives each row's values after they are
      // filled in.
      CaseIdCodeEntryStruc workStruct = new CaseIdCodeEntryStruc();

      while (ado.Read())
      {
        fillWorkStruct(ref workStruct);
        idCodeList.AddFromRead(workStruct);
      }
    }

    /// <summary>
    /// Reads from the instance phdAdo, not from the ado passed to readRows, so the two must refer
    /// to the same reader.
    /// </summary>
    protected void fillWorkStruct(ref CaseIdCodeEntryStruc workStruct)
    {
      workStruct.CaseIdCodeEntryId = phdAdo.GetInt32(0);
      workStruct.CaseCaseId = phdAdo.GetInt32(1);
      workStruct.CorpIdCodeId = phdAdo.GetInt32(2);
      workStruct.DateValue = phdAdo.GetDateTime(3);
      workStruct.DoubleValue = phdAdo.GetDouble(4);
      workStruct.StringValue = phdAdo.GetString(5).Trim();
      // Column 6 is an integer flag: 0 gives false and any other value gives true.
      workStruct.HasValue = Convert.ToBoolean(phdAdo.GetInt32(6));

      // new, for Case Id Codes add more info to it
      if (ReadExtended == true)
      {
        workStruct.CorpIdCodeType = (PhdVariantType)phdAdo.GetInt32(7);
        workStruct.CorpIdCodeLabel = phdAdo.GetString(8).Trim();
        workStruct.GroupLabel = phdAdo.GetString(9).Trim();
      }
    }

    /// <summary>
    /// Create the Id Code List if it does not exist yet.
    /// </summary>
    private void NewIdCodeList()
    {
      if (idCodeList == null)
      {
        idCodeList = new phdBaseListCl<CaseIdCodeEntryStruc>();
      }
    }
  }

  /// <summary>
  /// Polls for whether the current user still holds the case, using named wait handles that other
  /// code can signal.
  /// </summary>
  public class CaseLockCl
  {
    IPhdAdo phdAdo;
    public int caseId { get; set; }
    CurrentUserClass currentUser = CurrentUserClass.Instance;
    int processId;
    internal EventWaitHandle caseRWLockDelay;
    internal EventWaitHandle caseRWLockPause;
    internal int timeDelay;

    public CaseLockCl()
    {
      phdAdo = phdSqlDalCl.CreatePhdSqlDal(true, "CaseLockCl");
    }
      
    /// <summary>
    /// The finalizer hands phdAdo back to TableIdCl when the object is collected.
    /// </summary>
    ~CaseLockCl()
    {
      TableIdCl.removeFromList(phdAdo);
    }

    internal CaseLockCl(int caseId, int processId, string whName)
    {
      // Named handles are shared with any other handle created under the same name; Reset clears a
      // signal left over from an earlier holder.
      caseRWLockDelay = new EventWaitHandle(true, EventResetMode.ManualReset, whName + "delay");
      caseRWLockDelay.Reset();
      caseRWLockPause = new EventWaitHandle(false, EventResetMode.ManualReset, whName + "pause");
      caseRWLockPause.Reset();
      phdAdo = phdSqlDalCl.CreatePhdSqlDal(true, "CaseLockCl");
      this.caseId = caseId;
      this.processId = processId;
      // PollingDelay is read from the registry in seconds, with 15 as the default, then turned
      // into milliseconds: 15 gives 15000.
      timeDelay = Convert.ToInt32(Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\PRIVARA Consultants\\PHD", "PollingDelay", "15"));
      timeDelay *= 1000;
    }

    /// <summary>
    /// Background polling for cases locks.  If the case becomes open then terminated, abort, oops.
    /// </summary>
    internal void CaseLockPolling(BackgroundWorker bgw)
    {
      bool runIt = true;
      while (runIt == true)
      {
        // Blocks until the pause handle is set, so polling stops while it is reset.
        caseRWLockPause.WaitOne();
        if (bgw.CancellationPending)
        {
          runIt = false;
        }
        else if (caseRWLockDelay.WaitOne(timeDelay, true) == false)
        {
          // we timed out, so now hit the databse to see if the case is locked.
          // if it is locked then quit, it has been delayed first.
          if (caseRWLockPause.WaitOne(0) && pollTheDb() == true)
          {
            // send progress report / message.....
            bgw.ReportProgress(1);
            // After reporting once, the pause handle is reset so the loop blocks at the top until
            // it is set again.
            caseRWLockPause.Reset();
          }
        }
        else
        {
          if (bgw.CancellationPending)
          {
            runIt = false;
          }
        }
      }
    }

    /// <summary>
    /// Check the database to see if another user is opening the case you are tryopen to open.
    /// First poster gets to open the case, any one else who attempts needs to wait.
    /// </summary>
    /// <returns>false=ok to open, true = error, have some body else wait.</returns>
    private bool pollTheDb()
    {
      Guid guid = Guid.Empty;
      bool retVal = false;
      phdAdo.clearParameters();
      phdAdo.AddInputParameter("inCaseId", currentUser.CurrentCaseId);
      phdAdo.CmdType = CommandType.Text;
      // Returns the LoginGuid of the first logged-in row for the case, ordered by user id, case id
      // and sequence.
      phdAdo.CmdText = @"select top 1 liu.LoginGuid
          from PhdUser.LoggedInUsers liu
          where liu.CaseId = @inCaseId
          order by liu.UserId, liu.caseId, liu.Sequence; ";

      try
      {
        phdAdo.openConnection();

        phdAdo.ExecuteReader();
        if (phdAdo.Read())
        {
          guid = phdAdo.GetGuid(0);
        }
        // retVal becomes true only when that first row belongs to this login; with no rows the
        // guid stays Guid.Empty.
        if (guid == currentUser.LoginGuid)
        {
          retVal = true;
        }
      }

      catch (Exception e)
      {
        throw new Exception("Database check for logged in users failed.", e);
      }

      finally
      {
        if (phdAdo.State != ConnectionState.Closed)
        {
          phdAdo.closeConnection();
        }
      }

      return retVal;
    }

    /// <summary>
    /// The case counts as locked when at least one LoggedInUsers row has that case id.
    /// </summary>
    public bool IsCaseLocked(int caseId)
    {
      bool retVal = false;
      string sql = @"select count(liu.CaseId)
          from PhdUser.LoggedInUsers liu
          where (liu.CaseId = @inCaseId)";

      phdAdo.clearParameters();
      phdAdo.AddInputParameter("inCaseId", caseId);

      try
      {
        phdAdo.openConnection();
        int ret = phdAdo.ExecuterScalar<int>(sql, CommandType.Text);
        if (ret > 0)
        {
          retVal = true;
        }
      }

      catch (Exception e)
      {
        throw new Exception("Unable to determine if the cases or cases is locked.", e);
      }

      finally
      {
        if (phdAdo.State != ConnectionState.Closed)
        {
          phdAdo.closeConnection();
        }
      }
      return retVal;
    }
  }

  internal class CaseAdjOwnership
  {
    IPhdAdo phdAdo;
    phdBaseListCl<CaseAdjOwnershipStruc> ownerAdjshipList;

    // handle the phdAdo you are passed.
    internal CaseAdjOwnership(IPhdAdo ado)
    {
      phdAdo = ado;
    }

    /// <summary>
    /// write the Adj Ownershp list 
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    internal bool writeAdjOwnership(ref CaseOwnershipStruc struc)
    {
      bool retVal = false;

      ownerAdjshipList = struc.adjOwnership;
      CaseAdjOwnershipStruc workStruct = new CaseAdjOwnershipStruc();

      // Do the deletes first.
      retVal = DeleteByPk();

      for (int i = 0; i < ownerAdjshipList.Count; i++)
      {
        workStruct = ownerAdjshipList[i];
        if (workStruct.Status != RecordStatus.Clean && workStruct.CaseAdjOwnershipId <= 0)
        {
          workStruct.Status = RecordStatus.Insert;
        }

        switch (workStruct.Status)
        {
          case RecordStatus.Insert:
            // New rows take the parent CaseOwnershipId, and the key returned by the upsert is
            // stored back into the list.
            workStruct.CaseOwnershipId = struc.CaseOwnershipId;
            workStruct.CaseAdjOwnershipId = UpsetCaseAdjOwnership(ref workStruct);
            ownerAdjshipList[i] = workStruct;
            retVal = true;
            break;
          case RecordStatus.Change:
            UpsetCaseAdjOwnership(ref workStruct);
            ownerAdjshipList[i] = workStruct;
            retVal = true;
            break;
          default:
            break;
        }
      }
      return retVal;
    }

    /// <summary>
    /// Puts the keys from DeletedList and from Deleted-status rows into one comma-separated string,
    /// e.g. "12, 15", and deletes them in a single statement via dbo.DelimitedSplit.
    /// </summary>
    private bool DeleteByPk()
    {
      bool retval = false;
      System.Text.StringBuilder sb = new System.Text.StringBuilder();

      for (int i = 0; i < ownerAdjshipList.DeletedList.Count; i++)
      {
        if (sb.Length > 0)
        {
          sb.Append(", ");
        }
        sb.Append(ownerAdjshipList.DeletedList[i].CaseAdjOwnershipId.ToString());
      }
      for (int i = ownerAdjshipList.Count - 1; i >= 0; i--)
      {
        if (ownerAdjshipList[i].Status == RecordStatus.Delete)
        {
          if (sb.Length > 0)
          {
            sb.Append(", ");
          }
          sb.Append(ownerAdjshipList[i].CaseAdjOwnershipId.ToString());
          ownerAdjshipList.RemoveAt(i);
        }
      }

      if (sb.Length > 0)
      {
        retval = true;
        phdAdo.clearParameters();
        phdAdo.CmdType = CommandType.Text;
        phdAdo.AddInputParameter("idStr", sb.ToString());

        phdAdo.CmdText = @"delete from Cases.AdjOwnership
          from Cases.AdjOwnership t 
          inner join dbo.DelimitedSplit(@idStr, ',') ds on 
            ds.Item = t.CaseAdjOwnershipId; ";

        phdAdo.ExecuteNonQuery();
      }


      // DeletedList is emptied even when there was nothing to delete.
      ownerAdjshipList.DeletedList.Clear();

      return retval;
    }

    private int UpsetCaseAdjOwnership(ref CaseAdjOwnershipStruc struc)
    {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter("inCaseAdjOwnershipId", struc.CaseAdjOwnershipId);
      phdAdo.AddInputParameter("inCaseOwnershipId", struc.CaseOwnershipId);
      phdAdo.AddInputParameter("inCorpProductId", struc.CorpProductId);
      phdAdo.AddInputParameter("inRi", struc.Ri);
      phdAdo.AddInputParameter("inOrri", struc.Orri);
      phdAdo.AddInputParameter("inNri", struc.Nri);
      phdAdo.AddInputParameter("inWi", struc.Wi);
      phdAdo.AddOutputParameter<int>("outAutoId");

      int autoId = phdAdo.ExecuteNonQueryOut("dbo.Upsert_CaseAdjOwnership", CommandType.StoredProcedure, 7);

      // we are done with it so mark it as such.
      struc.Status = RecordStatus.Clean;
      return autoId;
    }

    /// <summary>
    /// read and fill a structure.
    /// </summary>
    /// <param name="phdAdo"></param>
    /// <returns></returns>
    internal CaseAdjOwnershipStruc fillWorkstruct(IPhdAdo phdAdo)
    {
      CaseAdjOwnershipStruc workStruct = new CaseAdjOwnershipStruc();
      workStruct.CaseAdjOwnershipId = phdAdo.GetInt32(21);
      workStruct.CaseOwnershipId = phdAdo.GetInt32(22);
      workStruct.CorpProductId = phdAdo.GetInt32(23);
      workStruct.Nri = phdAdo.GetDouble(24);
      workStruct.Orri = phdAdo.GetDouble(25);
      workStruct.Ri = phdAdo.GetDouble(26);
      workStruct.Wi = phdAdo.GetDouble(27);
      workStruct.ProductLabel = phdAdo.GetString(28).Trim();
      workStruct.ProductType = (Product_TypesEnum)phdAdo.GetInt32(29);

      return workStruct;
    }
  }
}
