/*
 * Loads, edits and saves the ownership records of the current case, each with its link date and
 * its adjustment records, through a shared IPhdAdo data access object. Reads run the
 * cases.LoadOwnership stored procedure and fold result rows that share a CaseOwnershipId into one
 * record plus its adjustments. writeCaseOwnership deletes removed records, upserts inserted or
 * changed ones with their link dates and adjustments, and then refreshes link-date dependencies. A
 * change event on the main list marks it dirty, and the dirty flag gates writing. A second list
 * holds another qualifier's records, which copyQualifier moves into the main list as new inserts.
 */
using System;
using System.Data;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// Holds the main ownership list for the current user's scenario and case, plus a reusable
  /// display list for another qualifier's records; every database call goes through the one phdAdo
  /// instance given at construction.
  /// </summary>
  class CaseOwnership
  {
    /// <summary>
    /// Reads and writes the link-date columns that come in the same result rows as each ownership
    /// record.
    /// </summary>
    CaseLinkDates linkDates;
    internal bool isIncrmental;

    /// <summary>
    /// Shared by every read and write in this class, so parameters are cleared and reset before
    /// each command.
    /// </summary>
    IPhdAdo phdAdo;
    CaseAdjOwnership adjOwnership;
    OwnerShipChanged ownershipChange;

    CurrentUserClass currentUser = CurrentUserClass.Instance;

    /// <summary>
    /// Main list; ListDirty is set by the list's change event and cleared after a load or a
    /// successful write.
    /// </summary>
    internal phdBaseListCl<CaseOwnershipStruc> ownershipList;

    PhdEventMgrCl evMgr;

    /// <summary>
    /// Reused by both qualifier reads and returned by reference, so a caller's earlier result is
    /// cleared by the next read.
    /// </summary>
    internal phdBaseListCl<CaseOwnershipStruc> qualifierDisplayList;

    internal bool clearPrimary;

    /// <summary>
    /// Constructor, for case ownership, during initialazation of the entire models.
    /// </summary>
    internal CaseOwnership() : this(PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "")) { }

    /// <summary>
    /// Constructor that can set the Phd Ado class.
    /// </summary>
    /// <param name="ado">IPhdAdo.</param>
    internal CaseOwnership(IPhdAdo ado)
    {
      // The same ado is handed to the adjustment reader/writer, so both work on one connection and
      // command.
      this.phdAdo = ado;
      this.linkDates = new CaseLinkDates();

      this.ownershipList = new phdBaseListCl<CaseOwnershipStruc>();

      this.adjOwnership = new CaseAdjOwnership(phdAdo);

      this.evMgr = PhdEventMgrCl.EventManager;

      // Subscribing here, with the matching removal in the finalizer, ties ListDirty to changes
      // raised under the list's change label.
      this.ownershipChange += new OwnerShipChanged(ownerChanged);
      this.evMgr.addEventListner(this.ownershipList.ChangeEvLabel, this.ownershipChange);
    }

    ~CaseOwnership()
    {
      if (this.ownershipList != null)
      {
        this.evMgr.removeEventListener(this.ownershipList.ChangeEvLabel, this.ownershipChange);
      }
    }

    /// <summary>
    /// Any change raised for the main list marks it dirty, so writeCaseOwnership will not skip it.
    /// </summary>
    internal void ownerChanged(object sender, PhdDbEventArgs<CaseOwnershipStruc> inData)
    {
      this.ownershipList.ListDirty = true;
    }

    /// <summary>
    /// Property for holding the current ownership records.  If there are no records, the list will read the db.
    /// </summary>
    public phdBaseListCl<CaseOwnershipStruc> CaseOwnershipList
    {
      get
      {
        // An empty result also counts as not loaded, so a case with no ownership rows queries the
        // database on every access.
        if (this.ownershipList == null || this.ownershipList.Count <= 0)
        {
          this.LoadCaseOwnership();
        }
        return this.ownershipList;
      }
    }

    /// <summary>
    /// These index the field directly, not the property, so they never trigger a load; an index out
    /// of range throws.
    /// </summary>
    public RecordStatus checkRecordStatus(int k)
    {
      return this.ownershipList[k].Status;
    }

    public int getRecordId(int k)
    {
      return this.ownershipList[k].CaseOwnershipId;
    }

    public int getDeletedId(int k)
    {
      return this.ownershipList.DeletedList[k].CaseOwnershipId;
    }

    /// <summary>
    /// Reads from whatever reader phdAdo already holds and sets no parameters and executes nothing,
    /// so the caller must have run the query first.
    /// </summary>
    internal void readCaseOwnership()
    {
      try
      {
        this.readRows(this.phdAdo, ref this.ownershipList);
        this.ownershipList.ListDirty = false;
        this.clearPrimary = false;
      }
      catch (Exception ex)
      {
        throw new Exception("Current Case, Case Ownership Reading the Rows failed.", ex);
      }
    }

    /// <summary>
    /// Loads the ownership records of the qualifier chosen on the status bar for the current
    /// scenario and case into the display list.
    /// </summary>
    internal phdBaseListCl<CaseOwnershipStruc> readCaseOwnership(qualifierStatusBarStruc struc)
    {
      try
      {
        if (this.qualifierDisplayList == null)
        {
          this.qualifierDisplayList = new phdBaseListCl<CaseOwnershipStruc>();
        }
        else
        {
          this.qualifierDisplayList.Clear();
        }

        this.setupSpCall(this.currentUser.ScenarioId, struc.QualifierId, this.currentUser.CurrentCaseId);
        // Unlike the private readRows, this opens the connection unconditionally and closes it in
        // finally whenever it is not already closed.
        this.phdAdo.openConnection();
        this.phdAdo.ExecuteReader();
        this.readRows(this.phdAdo, ref this.qualifierDisplayList);
      }
      catch (Exception ex)
      {
        throw new Exception("Ownership from the status bar, Reading the Rows failed.", ex);
      }
      finally
      {
        if (this.phdAdo.State != ConnectionState.Closed)
        {
          this.phdAdo.closeConnection();
        }
      }

      return this.qualifierDisplayList;
    }

    /// <summary>
    /// Reloads the main list for the current case; a qualifier id of 0 is passed to the procedure
    /// in place of a specific qualifier.
    /// </summary>
    internal void LoadCaseOwnership(bool isIncremental = false)
    {
      this.NewOwenrshipList();
      this.setupSpCall(this.currentUser.ScenarioId, 0, this.currentUser.CurrentCaseId, isIncremental);
      this.readRows(ref this.ownershipList);
      this.ownershipList.ListDirty = false;
    }

    /// <summary>
    /// Same procedure as above, but with caller-supplied ids and results put into the display list
    /// instead of the main list.
    /// </summary>
    internal phdBaseListCl<CaseOwnershipStruc> LoadCaseOwnership(int scenId, int qualId, int caseId)
    {
      this.setupSpCall(scenId, qualId, caseId);
      if (this.qualifierDisplayList == null)
      {
        this.qualifierDisplayList = new phdBaseListCl<CaseOwnershipStruc>();
      }
      else
      {
        this.qualifierDisplayList.Clear();
      }

      this.readRows(ref this.qualifierDisplayList);

      return this.qualifierDisplayList;
    }

    /// <summary>
    /// Rows must arrive ordered by CaseOwnershipId: a new id starts a record, and every row also
    /// yields a possible adjustment. Example: rows with ids 5, 5, 7 and adjustment ids 11, 0, 12
    /// give two records; record 5 gets adjustment 11 only, because an id of 0 is not added, and
    /// record 7 gets 12.
    /// </summary>
    internal void readRows(IPhdAdo phdAdo, ref phdBaseListCl<CaseOwnershipStruc> readList)
    {
      CaseOwnershipStruc own = null;
      int currId = 0;
      CaseAdjOwnershipStruc adjStruc;

      //ok, the pos have to be primed after calling the OpenRecordSet.
      this.PrimeOrdinals();

      bool row = phdAdo.Read();
      // Add events stay off for the whole load and are switched back on only after the last row.
      readList.AddEventsOff = true;
      while (row)
      {
        int accId = phdAdo.GetInt32(CaseOwnershipConst.CaseOwnershipIdPos);
        if (accId != currId)
        {
          own = this.fillWorkStruct(phdAdo);
          readList.AddFromRead(own);
          currId = accId;
        }

        adjStruc = this.adjOwnership.fillWorkstruct(phdAdo);
        if (adjStruc.CaseAdjOwnershipId > 0)
        {
          own.adjOwnership.Add(adjStruc);
        }
        row = phdAdo.Read();
      }
      readList.AddEventsOff = false;
    }

    /// <summary>
    /// Builds one ownership record from the current row; InitialBalance is not read and is always
    /// set to 0.0.
    /// </summary>
    protected CaseOwnershipStruc fillWorkStruct(IPhdAdo phdAdo)
    {
      CaseOwnershipStruc strOwn = new CaseOwnershipStruc();
      CorpLinkDateStruc linkstruc = new CorpLinkDateStruc();
      strOwn.CaseOwnershipId = phdAdo.GetInt32(CaseOwnershipConst.CaseOwnershipIdPos);
      strOwn.CorpQualifierId = phdAdo.GetInt32(CaseOwnershipConst.CorpQualifierIdPos);
      strOwn.CaseCaseId = phdAdo.GetInt32(CaseOwnershipConst.CaseCaseIdPos);
      strOwn.Sequence = phdAdo.GetInt16(CaseOwnershipConst.SequencePos);
      strOwn.ReversionType = phdAdo.GetInt32(CaseOwnershipConst.ReversionTypePos);
      strOwn.InitialBalance = 0.0;
      strOwn.Wi = phdAdo.GetDouble(CaseOwnershipConst.WiPos);
      strOwn.Ri = phdAdo.GetDouble(CaseOwnershipConst.RiPos);
      strOwn.Nri = phdAdo.GetDouble(CaseOwnershipConst.NriPos);
      strOwn.Npi = phdAdo.GetDouble(CaseOwnershipConst.NpiPos);
      strOwn.DiscountRate = phdAdo.GetDouble(CaseOwnershipConst.DiscountRatePos);
      strOwn.InterestRate = phdAdo.GetDouble(CaseOwnershipConst.InterestRatePos);
      strOwn.IncludeInvestments = phdAdo.GetBoolean(CaseOwnershipConst.IncludeInvestmentsPos);
      strOwn.ReversionValue = phdAdo.GetDouble(CaseOwnershipConst.ReversionValuePos);
      strOwn.InterestType = phdAdo.GetInt32(CaseOwnershipConst.InterestTypePos);
      strOwn.CorpProductId = phdAdo.GetInt32(CaseOwnershipConst.CorpProductIdPos);
      strOwn.ORRI = phdAdo.GetDouble(CaseOwnershipConst.ORRIPos);
      strOwn.NPIAdjNetVolume = phdAdo.GetBoolean(CaseOwnershipConst.NPIAdjNetVolumePos);
      strOwn.Action = phdAdo.GetInt32(CaseOwnershipConst.ActionPos);
      strOwn.ProductLabel = phdAdo.GetString(CaseOwnershipConst.ProductLabelPos).Trim();

      strOwn.LinkDateId = phdAdo.GetInt32(CaseOwnershipConst.CorpLinkDateIdPos);
      // The link date comes from the same row, using the ordinals that linkDates primed in
      // PrimeOrdinals.
      this.linkDates.fillWorkStruct(phdAdo, ref linkstruc);
      strOwn.LinkDate = linkstruc;
      // Starts empty; readRows adds the adjustment records from this and following rows with the
      // same id.
      strOwn.adjOwnership = new CaseAdjOwnershipList();

      // Marked Clean so a freshly read record is not written back unless it is edited.
      strOwn.Status = RecordStatus.Clean;

      return strOwn;

    }

    /// <summary>
    /// Column positions are stored on CaseOwnershipConst, so they are shared by all code that reads
    /// through those constants and must be reprimed for every result set.
    /// </summary>
    private void PrimeOrdinals()
    {
      CaseOwnershipConst.CaseOwnershipIdPos = this.phdAdo.GetOrdinal("CaseOwnershipId");
      CaseOwnershipConst.CaseCaseIdPos = this.phdAdo.GetOrdinal("CaseCaseId");
      CaseOwnershipConst.CorpQualifierIdPos = this.phdAdo.GetOrdinal("CorpQualifierId");
      CaseOwnershipConst.SequencePos = this.phdAdo.GetOrdinal("Sequence");
      CaseOwnershipConst.ReversionTypePos = this.phdAdo.GetOrdinal("ReversionType");
      // The ownership interest columns carry an "Owner " prefix in the result set.
      CaseOwnershipConst.WiPos = this.phdAdo.GetOrdinal("Owner Wi");
      CaseOwnershipConst.RiPos = this.phdAdo.GetOrdinal("Owner Ri");
      CaseOwnershipConst.NriPos = this.phdAdo.GetOrdinal("Owner Nri");
      CaseOwnershipConst.NpiPos = this.phdAdo.GetOrdinal("Owner Npi");
      CaseOwnershipConst.DiscountRatePos = this.phdAdo.GetOrdinal("DiscountRate");
      CaseOwnershipConst.InterestRatePos = this.phdAdo.GetOrdinal("InterestRate");
      CaseOwnershipConst.IncludeInvestmentsPos = this.phdAdo.GetOrdinal("IncludeInvestments");
      CaseOwnershipConst.ReversionValuePos = this.phdAdo.GetOrdinal("ReversionValue");
      CaseOwnershipConst.InterestTypePos = this.phdAdo.GetOrdinal("InterestType");
      CaseOwnershipConst.CorpProductIdPos = this.phdAdo.GetOrdinal("CorpProductId");
      CaseOwnershipConst.ORRIPos = this.phdAdo.GetOrdinal("Owner Orri");
      CaseOwnershipConst.NPIAdjNetVolumePos = this.phdAdo.GetOrdinal("NPIAdjNetVolume");
      CaseOwnershipConst.ActionPos = this.phdAdo.GetOrdinal("Action");
      CaseOwnershipConst.ProductLabelPos = this.phdAdo.GetOrdinal("ProductLabel");
      CaseOwnershipConst.CorpLinkDateIdPos = this.phdAdo.GetOrdinal("co_LinkDateId");
      linkDates.PrimeOrdinals(this.phdAdo);
    }

    /// <summary>
    /// All four parameters are always sent; isIncremental defaults to false for every caller except
    /// LoadCaseOwnership.
    /// </summary>
    private void setupSpCall(int scenId, int qualId, int caseId, bool isIncremental = false)
    {
      this.phdAdo.clearParameters();

      this.phdAdo.AddInputParameter<int>("InScenId", scenId);
      this.phdAdo.AddInputParameter<int>("InQualId", qualId);
      this.phdAdo.AddInputParameter<int>("InCaseId", caseId);
      this.phdAdo.AddInputParameter<bool>("InIsIncremental", isIncremental);

      this.phdAdo.CmdText = "cases.LoadOwnership";
      this.phdAdo.CmdType = CommandType.StoredProcedure;
    }

    /// <summary>
    /// Clears the target list, then runs the command already set up by setupSpCall; it closes the
    /// connection only if it opened it here, so a caller's open connection stays open.
    /// </summary>
    private void readRows(ref phdBaseListCl<CaseOwnershipStruc> readList)
    {
      bool bOpened = false;

      if (readList != null)
      {
        readList.Clear();
      }

      try
      {
        if (this.phdAdo.State != ConnectionState.Open)
        {
          this.phdAdo.openConnection();
          bOpened = true;
        }

        this.phdAdo.ExecuteReader();
        this.readRows(this.phdAdo, ref readList);
      }
      catch (Exception ex)
      {
        throw new Exception("Load Case Ownership procedure call failed.", ex);
      }
      finally
      {
        if (bOpened && this.phdAdo.State == ConnectionState.Open)
        {
          this.phdAdo.closeConnection();
        }

      }
    }

    /// <summary>
    /// Two paths. If the first record's qualifier equals the user's OwnershipQualifierId, removed
    /// records are deleted and Insert/Change records are upserted. Otherwise every record and
    /// adjustment is re-inserted under the user's qualifier. Example: the user's qualifier is 42
    /// and list[0] has 17, so every record gets id -1, qualifier 42 and Insert status, no deletes
    /// run, and Update_CaseQualifierWithData is then called with 42.
    /// </summary>
    internal void writeCaseOwnership()
    {
      bool doUpdate = false;
      int updateId = 0;
      // This local decides the path and is separate from the clearPrimary field.
      bool clearPrimary = false;

      if (this.ownershipList == null)
      {
        return;
      }

      // Nothing is written unless the list is dirty and has at least one record.
      if (!this.ownershipList.ListDirty || this.ownershipList.Count < 1)
      {
        return;
      }

      if (this.currentUser.OwnershipQualifierId != this.ownershipList[0].CorpQualifierId)
      {
        clearPrimary = true;
        updateId = currentUser.OwnershipQualifierId;
      }


      try
      {
        if (!clearPrimary)
        {
          // Deleting first also takes Delete-status records out of the list before the loop walks
          // it, and doUpdate is set so the link-date refresh runs on this path even if no record
          // changes.
          this.DeleteByPk();
          doUpdate = true;
        }

        CaseOwnershipStruc struc;
        for (int i = 0; i < this.ownershipList.Count; i++)
        {
          struc = this.ownershipList[i];

          if (clearPrimary)
          {
            struc.CaseOwnershipId = -1;
            struc.CorpQualifierId = updateId;
            struc.Status = RecordStatus.Insert;
          }

          // Records that are Clean or Delete fall through without an owner write; only their
          // adjustments are handled below.
          switch (struc.Status)
          {
            case RecordStatus.Insert:
              if (!clearPrimary)
              {
                struc.CorpQualifierId = this.currentUser.OwnershipQualifierId;
              }

              if (struc.LinkDate.Status != RecordStatus.Insert)
              {
                struc.LinkDate.Status = RecordStatus.Insert;
              }
              // The link date is written before the owner upsert, which then sends
              // struc.LinkDateId.
              this.linkDates.writeLinkDates(this.phdAdo, ref struc, clearPrimary);

              // A missing sequence takes the list position: a record at index 2 with sequence 0
              // gets 2, and a record at index 0 keeps 0.
              if (struc.Sequence <= 0)
              {
                struc.Sequence = (short)i;
              }
              // The new id from the upsert replaces the -1 or old id on the record.
              struc.CaseOwnershipId = this.UpsetCaseOwnership(ref struc);
              this.ownershipList[i] = struc;
              doUpdate = true;
              break;

            case RecordStatus.Change:
              if (struc.LinkDate.Status != RecordStatus.Change)
              {
                struc.LinkDate.Status = RecordStatus.Change;
              }
              this.linkDates.writeLinkDates(this.phdAdo, ref struc, clearPrimary);
              // For a change the returned id is not used; the record keeps its existing
              // CaseOwnershipId.
              this.UpsetCaseOwnership(ref struc);
              this.ownershipList[i] = struc;
              doUpdate = true;
              break;

          }

          if (struc.adjOwnership != null)
          {
            if (clearPrimary)
            {
              // When the qualifier is switched, every adjustment is re-inserted as new under its
              // re-inserted owner.
              for (int j = 0; j < struc.adjOwnership.Count; j++)
              {
                struc.adjOwnership[j].CaseAdjOwnershipId = -1;
                struc.adjOwnership[j].Status = RecordStatus.Insert;
              }
            }

            if (this.adjOwnership.writeAdjOwnership(ref struc))
            {
              doUpdate = true;
            }
          }
          this.ownershipList[i] = struc;
        }

        if (doUpdate)
        {
          // Runs once after the loop, only if something was written or deleted.
          DependUpdateClass.UpdateLinkDateGuid(this.phdAdo, this.currentUser.ScenarioId);
        }

        if (clearPrimary)
        {
          this.updateOwnershipWithData(updateId);
        }


      }
      catch (Exception ex)
      {
        throw new Exception("Current Case, Update CaseOwnership Failed.", ex);
      }

      // Reached only when no exception was thrown, so a failed write leaves the list dirty for the
      // next try.
      this.ownershipList.ListDirty = false;
    }

    /// <summary>
    /// Builds one comma-separated id string from the list's DeletedList plus any records still
    /// marked Delete, then deletes them in one statement. Example: deleted ids 3 and 4 and a
    /// Delete-status record 9 give "3, 4, 9".
    /// </summary>
    private void DeleteByPk()
    {
      //first concat all IDS to delete
      System.Text.StringBuilder dIds = new System.Text.StringBuilder();
      for (int d = 0; d < this.CaseOwnershipList.DeletedList.Count; d++)
      {
        if (dIds.Length > 0)
        {
          dIds.Append(", ");
        }
        dIds.Append(this.CaseOwnershipList.DeletedList[d].CaseOwnershipId.ToString());
      }

      // Walks backwards so that RemoveAt does not shift records still to be checked.
      for (int i = this.CaseOwnershipList.Count - 1; i >= 0; i--)
      {
        if (this.CaseOwnershipList[i].Status == RecordStatus.Delete)
        {
          if (dIds.Length > 0)
          {
            dIds.Append(", ");
          }
          dIds.Append(this.CaseOwnershipList[i].CaseOwnershipId.ToString());
          this.CaseOwnershipList.RemoveAt(i);
        }
      }

      if (dIds.Length > 0)
      {
        this.phdAdo.clearParameters();
        this.phdAdo.CmdType = System.Data.CommandType.Text;
        this.phdAdo.AddInputParameter<string>("idStr", dIds.ToString());
        // The id string is split on commas by dbo.DelimitedSplit and joined on CaseOwnershipId, so
        // only listed ids are deleted.
        this.phdAdo.CmdText = "delete from Cases.Ownership\r\n          from Cases.Ownership t \r\n          inner join dbo.DelimitedSplit(@idStr, ',') ds on \r\n            ds.Item = t.CaseOwnershipId; ";
        this.phdAdo.ExecuteNonQuery();
      }
      // Cleared even when nothing was deleted, so the same ids are never sent twice.
      CaseOwnershipList.DeletedList.Clear();
    }

    private void updateOwnershipWithData(int qualId)
    {
      //this is specific to only the ownership list
      if (qualId <= 0)
      {
        // Checked before any parameters are set, so no command is run with a qualifier id of zero
        // or below.
        throw new Exception("Attempt to use an invalid Qualifier Id, Current Case Ownership.");
      }

      this.phdAdo.clearParameters();
      this.phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
      this.phdAdo.AddInputParameter<int>("inCaseId", currentUser.CurrentCaseId);
      this.phdAdo.AddInputParameter<string>("inQualTypeLabel", "Ownership");
      this.phdAdo.AddInputParameter<int>("inQualId", qualId);
      this.phdAdo.CmdType = CommandType.StoredProcedure;
      this.phdAdo.CmdText = "qualWd.Update_CaseQualifierWithData";
      this.phdAdo.ExecuteNonQuery();
    }



    /// <summary>
    /// Sends every field of the record to dbo.Upsert_CaseOwnership, returns the id from the output
    /// parameter and marks the record Clean.
    /// </summary>
    private int UpsetCaseOwnership(ref CaseOwnershipStruc struc)
    {
      this.phdAdo.clearParameters();
      this.phdAdo.AddInputParameter<int>("inCaseOwnershipId", struc.CaseOwnershipId);
      this.phdAdo.AddInputParameter<int>("inCaseCaseId", struc.CaseCaseId);
      this.phdAdo.AddInputParameter<int>("inCorpQualifierId", struc.CorpQualifierId);
      this.phdAdo.AddInputParameter<short>("inSequence", struc.Sequence);
      this.phdAdo.AddInputParameter<int>("inReversionType", struc.ReversionType);
      this.phdAdo.AddInputParameter<double>("inWi", struc.Wi);
      this.phdAdo.AddInputParameter<double>("inRi", struc.Ri);
      this.phdAdo.AddInputParameter<double>("inNri", struc.Nri);
      this.phdAdo.AddInputParameter<double>("inNpi", struc.Npi);
      this.phdAdo.AddInputParameter<double>("inDiscountRate", struc.DiscountRate);
      this.phdAdo.AddInputParameter<double>("inInterestRate", struc.InterestRate);
      this.phdAdo.AddInputParameter<bool>("inIncludeInvestments", struc.IncludeInvestments);
      this.phdAdo.AddInputParameter<double>("inReversionValue", struc.ReversionValue);
      this.phdAdo.AddInputParameter<int>("inInterestType", struc.InterestType);
      this.phdAdo.AddInputParameter<int>("inCorpProductId", struc.CorpProductId);
      this.phdAdo.AddInputParameter<double>("inORRI", struc.ORRI);
      this.phdAdo.AddInputParameter<bool>("inNPIAdjNetVolume", struc.NPIAdjNetVolume);
      this.phdAdo.AddInputParameter<int>("inCorpLinkDateId", struc.LinkDateId);
      this.phdAdo.AddInputParameter<int>("inAction", struc.Action);

      // Added last, so its index is Parameters.Count - 1, the index passed to ExecuteNonQueryOut
      // below.
      this.phdAdo.AddOutputParameter<int>("outAutoId");


      int id = this.phdAdo.ExecuteNonQueryOut("dbo.Upsert_CaseOwnership", CommandType.StoredProcedure, (this.phdAdo.Command.Parameters.Count - 1));

      struc.Status = RecordStatus.Clean;
      return id;
    }

    /// <summary>
    /// Drops every record whose ReversionType is not 0, clears the adjustments of the first
    /// remaining record and resets it to the default reversion values. Example: types 0, 1, 2 leave
    /// only the type 0 record. At least one type 0 record must remain, or the index 0 access
    /// throws.
    /// </summary>
    internal void markListDeleted()
    {
      for (int i = this.ownershipList.Count - 1; i >= 0; i--)
      {
        if (this.ownershipList[i].ReversionType != 0)
        {
          this.ownershipList.RemoveAt(i);
        }
      }

      for (int i = this.ownershipList[0].adjOwnership.Count - 1; i >= 0; i--)
      {
        this.ownershipList[0].adjOwnership.RemoveAll();
      }

      this.reloadReversionDefaults(this.ownershipList[0]);

      // Marked Change so writeCaseOwnership upserts the reset record.
      this.ownershipList[0].Status = RecordStatus.Change;

    }

    /// <summary>
    /// Replaces the main list's contents with the records held in the display list, turned into new
    /// inserts.
    /// </summary>
    internal void copyQualifier()
    {
      CaseOwnershipStruc struc = new CaseOwnershipStruc();
      CaseAdjOwnershipStruc adjStruc = new CaseAdjOwnershipStruc();
      //if qualifier disp is empty get out
      if (this.qualifierDisplayList == null || this.qualifierDisplayList.Count <= 0)
      {
        // With nothing loaded to copy, the main list is left untouched.
        return;
      }

      //for the loaded list delete the current qualifier from status
      for (int i = this.ownershipList.Count - 1; i >= 0; i--)
      {
        //delete if the qualifier is the current qualifier when the 
        if (this.ownershipList[i].CorpQualifierId == this.currentUser.OwnershipQualifierId)
        {
          // Records under the user's own ownership qualifier are marked Delete and removed
          // outright; all other records go through the list's deleteElement.
          this.ownershipList[i].Status = RecordStatus.Delete;
          this.ownershipList.RemoveAt(i);
        }
        else
        {
          this.ownershipList.deleteElement(this.ownershipList[i]);
        }

      }


      // The display records themselves are moved, not cloned: each gets Insert status, ids of -1
      // and qualifier 0, so the write assigns new ids.
      for (int i = 0; i < this.qualifierDisplayList.Count; i++)
      {
        struc = this.qualifierDisplayList[i];

        for (int j = 0; j < struc.adjOwnership.Count; j++)
        {
          adjStruc = struc.adjOwnership[j];
          adjStruc.Status = RecordStatus.Insert;
          adjStruc.CaseOwnershipId = -1;
          adjStruc.CaseAdjOwnershipId = -1;
          struc.adjOwnership[j] = adjStruc;
        }

        struc.Status = RecordStatus.Insert;
        struc.CaseOwnershipId = -1;
        struc.LinkDate.LinkDateId = -1;
        struc.LinkDate.Status = RecordStatus.Insert;
        struc.CorpQualifierId = 0;

        this.ownershipList.Add(struc);
      }
      // Clearing empties only the display list; the moved records stay in the main list.
      this.qualifierDisplayList.Clear();
    }

    /// <summary>
    /// Runs cases.loadDefaultReversion with no parameters and copies only its first row into struc;
    /// with no row, struc is left unchanged.
    /// </summary>
    private void reloadReversionDefaults(CaseOwnershipStruc struc)
    {
      CaseOwnershipStruc defStruc = new CaseOwnershipStruc();
      this.phdAdo.clearParameters();
      this.phdAdo.CmdType = CommandType.StoredProcedure;
      this.phdAdo.CmdText = "cases.loadDefaultReversion";

      // Opens the connection itself and closes it after reading, without a finally block.
      this.phdAdo.openConnection();
      this.phdAdo.ExecuteReader();

      this.primeDefautlOrdinals();

      if (this.phdAdo.Read())
      {
        this.fillDefaults(ref struc);
      }

      this.phdAdo.closeConnection();
    }

    /// <summary>
    /// The default procedure names its columns differently from the ownership procedure, so it has
    /// its own set of ordinals.
    /// </summary>
    private void primeDefautlOrdinals()
    {
      CaseOwnershipConst.defSequencePos = this.phdAdo.GetOrdinal("Sequence");
      CaseOwnershipConst.defReversionTypePos = this.phdAdo.GetOrdinal("ReversionType");
      CaseOwnershipConst.defwiPos = this.phdAdo.GetOrdinal("wi");
      CaseOwnershipConst.defRIPos = this.phdAdo.GetOrdinal("ri");
      CaseOwnershipConst.defNRIPos = this.phdAdo.GetOrdinal("nri");
      CaseOwnershipConst.defNPIPos = this.phdAdo.GetOrdinal("npi");
      CaseOwnershipConst.defDiscountRatePos = this.phdAdo.GetOrdinal("DiscountRate");
      CaseOwnershipConst.defInterestRatePos = this.phdAdo.GetOrdinal("InterestRate");
      CaseOwnershipConst.defIncludeInvestmentsPos = this.phdAdo.GetOrdinal("IncludeInvestments");
      CaseOwnershipConst.defReversionValuePos = this.phdAdo.GetOrdinal("ReversionValue");
      CaseOwnershipConst.defInterestTypePos = this.phdAdo.GetOrdinal("InterestType");
      CaseOwnershipConst.defCorpProductIdPos = this.phdAdo.GetOrdinal("CorpProductId");
      CaseOwnershipConst.defORRIPos = this.phdAdo.GetOrdinal("ORRI");
      CaseOwnershipConst.defNPIAdjNetVolumePos = this.phdAdo.GetOrdinal("NPIAdjNetVolume");
      CaseOwnershipConst.defActionPos = this.phdAdo.GetOrdinal("Action");
    }

    /// <summary>
    /// Overwrites the sequence and all reversion values, marks the record and its link date Change,
    /// and sets the link date to the current time as a hard link.
    /// </summary>
    private void fillDefaults(ref CaseOwnershipStruc defStruc)
    {
      defStruc.Sequence = this.phdAdo.GetInt16(CaseOwnershipConst.defSequencePos);
      defStruc.ReversionType = this.phdAdo.GetInt32(CaseOwnershipConst.defReversionTypePos);
      defStruc.Wi = this.phdAdo.GetDouble(CaseOwnershipConst.defwiPos);
      defStruc.Ri = this.phdAdo.GetDouble(CaseOwnershipConst.defRIPos);
      defStruc.Nri = this.phdAdo.GetDouble(CaseOwnershipConst.defNRIPos);
      defStruc.Npi = this.phdAdo.GetDouble(CaseOwnershipConst.defNPIPos);
      defStruc.DiscountRate = this.phdAdo.GetDouble(CaseOwnershipConst.defDiscountRatePos);
      defStruc.InterestRate = this.phdAdo.GetDouble(CaseOwnershipConst.defInterestRatePos);
      defStruc.IncludeInvestments = this.phdAdo.GetBoolean(CaseOwnershipConst.defIncludeInvestmentsPos);
      defStruc.ReversionValue = this.phdAdo.GetDouble(CaseOwnershipConst.defReversionValuePos);
      defStruc.InterestType = this.phdAdo.GetInt32(CaseOwnershipConst.defInterestTypePos);
      defStruc.CorpProductId = this.phdAdo.GetInt32(CaseOwnershipConst.defCorpProductIdPos);
      defStruc.ORRI = this.phdAdo.GetDouble(CaseOwnershipConst.defORRIPos);
      defStruc.NPIAdjNetVolume = this.phdAdo.GetBoolean(CaseOwnershipConst.defNPIAdjNetVolumePos);
      defStruc.Action = this.phdAdo.GetInt32(CaseOwnershipConst.defActionPos);
      defStruc.Status = RecordStatus.Change;
      defStruc.LinkDate.LinkDate = DateTime.Now;
      defStruc.LinkDate.Status = RecordStatus.Change;
      defStruc.LinkDate.LinkType = Link_DatesEnum.Link_Hard;

    }

    /// <summary>
    /// Clears the user's ownership qualifier for the current scenario and case through
    /// QualifierSb.clearOwnership.
    /// </summary>
    private void clearPrimaryQualifier()
    {
      this.phdAdo.clearParameters();
      this.phdAdo.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
      this.phdAdo.AddInputParameter<int>("inCaseId", CurrentUserClass.Instance.CurrentCaseId);
      this.phdAdo.AddInputParameter<int>("inQualifierId", CurrentUserClass.Instance.OwnershipQualifierId);
      this.phdAdo.CmdType = CommandType.StoredProcedure;
      this.phdAdo.CmdText = "QualifierSb.clearOwnership";
      try
      {
        this.phdAdo.ExecuteNonQuery();
        this.phdAdo.CloseReader();
      }
      catch (Exception ex)
      {
        throw new Exception("Clearing of the primary Investment Qualifier failed.", ex);
      }
      finally
      {
        // The field is reset even when the call fails.
        this.clearPrimary = false;
      }


    }

    /// <summary>
    /// Creates the list only when it is missing; readRows clears an existing one before loading.
    /// </summary>
    private void NewOwenrshipList()
    {
      if (this.ownershipList == null)
      {
        this.ownershipList = new phdBaseListCl<CaseOwnershipStruc>();
      }
    }
  }
}
