/*
 * Holds the investment rows and inflation-model rows of the current case in memory, loads them
 * from the database through one shared IPhdAdo, and writes edits back to it. Reads run a stored
 * procedure, map column names to positions with PrimeOrdinals, and build each row with
 * fillWorkStruct, including its link-date part through CaseLinkDates. A write deletes pending rows
 * first and writes the inflation model. It then inserts, updates or deletes each row, writing the
 * link date before the investment because the investment row carries the link-date id. When the
 * edited rows belong to a qualifier other than the user's own, CheckQualiferWrite turns the write
 * into a copy into the user's qualifier. Scenario, case and investment qualifier ids come from the
 * CurrentUserClass singleton at call time, and a listener on the event manager marks the list
 * dirty as rows change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Projects;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// PURPOSE: This is the Current Case Investment table class
    /// </summary>
    internal class CaseInvestments
    {
       /// <summary>
       /// Set to true by InvestmentChanged when a change arrives while QualifierUserIsOn differs
       /// from QualifierThatHasData.
       /// </summary>
       internal bool updateHasDataA;
       /// <summary>
       /// Compared with QualifierUserIsOn in InvestmentChanged; assigned by callers.
       /// </summary>
       internal int QualifierThatHasData;
       /// <summary>
       /// Assigned by callers; InvestmentChanged also stamps it on inserted rows whose
       /// CorpQualifierId is 0.
       /// </summary>
       internal int QualifierUserIsOn;

       internal bool IsIncremental;

       /// <summary>
       /// Reads and writes the link-date part of each row; its column ordinals are primed together
       /// with this class's ordinals.
       /// </summary>
       private CaseLinkDates linkDates;

       /// <summary>
       /// One connection and command object shared by every read and write here, which is why each
       /// query clears the parameters before adding its own.
       /// </summary>
       private IPhdAdo phdAdo;

       /// <summary>
       /// Main list of loaded rows; its DeletedList holds removed rows that writeCaseInvestment
       /// deletes on the server.
       /// </summary>
       internal phdBaseListCl<CaseInvestmentStruc> investmentList;

       /// <summary>
       /// Kept in a field so the finalizer can remove the same delegate that the constructor
       /// registered.
       /// </summary>
       private InvestmentChanged investmentChange;

       /// <summary>
       /// Inflation-model rows read with qualifier 0; writeInvestmentInflation accepts at most one
       /// non-clean row in it.
       /// </summary>
       internal phdBaseListCl<CaseInvestmentInflationStruc> inflationList;
       /// <summary>
       /// Filled by the two-argument readInflation for a chosen qualifier, and used as the source
       /// by copyInflationList.
       /// </summary>
       public phdBaseListCl<CaseInvestmentInflationStruc> qualifierInflationList;

       /// <summary>
       /// Replaced by a new list on each readInvestmentByQualifier call; copyQualifier copies its
       /// rows into the main list.
       /// </summary>
       internal phdBaseListCl<CaseInvestmentStruc> qualifierDisplayList;   
        // a copy of the primary qualifier investment data. A temp list used by the UI 
        // for displaying the primary qualifier's data when the UI is NOT on the primary qualifier.

       internal bool dispalyQualifierActive = false;
       /// <summary>
       /// When set, and the main list is empty at write time, writeCaseInvestment clears the user's
       /// qualifier on the server and resets this flag.
       /// </summary>
       internal bool clearPrimary;

       /// <summary>
       /// Chains to the IPhdAdo constructor with the object returned by
       /// phdSqlDalCl.CreatePhdSqlDal.
       /// </summary>
       internal CaseInvestments()
           : this(phdSqlDalCl.CreatePhdSqlDal(true, ""))    
       {
       }

       private CurrentUserClass currentUser = CurrentUserClass.Instance;
       /// <summary>
       /// Field initializers run before any constructor body, so evMgr is already set when the
       /// constructor subscribes.
       /// </summary>
       private PhdEventMgrCl evMgr = PhdEventMgrCl.EventManager;

       internal CaseInvestments(IPhdAdo ado)
       {
           phdAdo = ado;
           linkDates = new CaseLinkDates();
           // The list must exist before the subscription below, because its ChangeEvLabel names
           // the event to listen to.
           this.NewInvestmentList();

           investmentChange = new InvestmentChanged(InvestmentChanged);
           evMgr.addEventListner(investmentList.ChangeEvLabel, investmentChange);
       }

       ~CaseInvestments()
       {
           // Removes the listener with the same label and delegate that were used to add it.
           evMgr.removeEventListener(investmentList.ChangeEvLabel, investmentChange);
       }

       /// <summary>
       /// Handles row events from the main list: it marks the list dirty, flags updateHasDataA, and
       /// gives inserted rows a qualifier. For example, with QualifierUserIsOn 5 and
       /// QualifierThatHasData 3, any handled event sets updateHasDataA.
       /// </summary>
       internal void InvestmentChanged(Object sender, PhdDbEventArgs<CaseInvestmentStruc> inData)
       {
           // Only Change events are dropped while ChangeEventsOff is set; inserts and deletes
           // still mark the list dirty.
           if (inData.DbData.Status == RecordStatus.Change && this.investmentList.ChangeEventsOff == true)
           {
               return;
           }
           // A dirty list keeps the CaseInvestmentList getter from reloading over unsaved edits.
           investmentList.ListDirty = true;
           if (QualifierUserIsOn != QualifierThatHasData)
           {
               updateHasDataA = true;
           }

           //set the qualifier id for change effort if it's 0 if not blank.
           if (inData.DbData.Status == RecordStatus.Insert && inData.DbData.CorpQualifierId == 0)
           {
               // The row is updated in place on the event data, so an insert with qualifier 0 is
               // saved under the qualifier the user is on.
               inData.DbData.CorpQualifierId = QualifierUserIsOn;
           }
       }

       /// <summary>
       /// Loads lazily, and reloads only when the list is null or is empty with no pending
       /// deletions and is not dirty. For example, after the user deletes every row, Count is 0 but
       /// DeletedList is not, so the getter keeps those deletions instead of re-reading.
       /// </summary>
       public phdBaseListCl<CaseInvestmentStruc> CaseInvestmentList
       {
           get
           {
               //load all case investments for the case at one time, for the user, for Area Approach
               if ((investmentList == null) || ((investmentList.Count <= 0) && (investmentList.DeletedList.Count <= 0) && (investmentList.ListDirty == false)))
               {
                   // Loads with qualifier 0 and the incremental flag set.
                   this.getInvestments(true);
               }
               return investmentList;
           }
       }

       /// <summary>
       /// k must be a valid index into the main list.
       /// </summary>
       public RecordStatus checkRecordStatus(int k)
       {
           return investmentList[k].Status;
       }

       public int getInvestmentId(int k)
       {
           return investmentList[k].CaseInvestmentId;
       }
       /// <summary>
       /// k indexes DeletedList, not the main list.
       /// </summary>
       public int getDeletedId(int k)
       {
           return investmentList.DeletedList[k].CaseInvestmentId;
       }

       /// <summary>
       /// Writes the pending changes of the main list. qualWd is compared with the user's
       /// investment qualifier to decide whether the rows are saved as they are or copied into the
       /// user's qualifier. When no connection is open, it opens one and a transaction and ends
       /// them in finally. When the caller's connection is already open, the caller's transaction
       /// is used and left for the caller to end.
       /// </summary>
       internal void writeCaseInvestment(int qualWd)
       {
           // modified records whether any row reached the server, so the link-date guid is updated
           // at most once per call.
           bool modified = false;
           bool copyToQualifier = false;
           // True only when this call opened the connection, meaning it owns the transaction and
           // must end it.
           bool closeConn = false;
           int qualId = 0;

           //test for the existance of the invstement list 
           if (investmentList == null) { return; }

           try
           {
               if (phdAdo.State != System.Data.ConnectionState.Open)
               {
                   phdAdo.openConnection();
                   phdAdo.BeginTransaction();
                   closeConn = true;
               }

               //do deletions first.
               for (int k = (investmentList.DeletedList.Count - 1); k >= 0; k--)
               {
                   DeleteByPk(investmentList.DeletedList[k]);
               }

               // An empty list with clearPrimary set clears the user's qualifier on the server and
               // returns early; the finally block still ends the transaction this call opened.
               if ((investmentList.Count <= 0) && this.clearPrimary==true)
               {
                   this.clearPrimaryQualifier();
                   this.clearPrimary = false;
                   return;
               }
               
               // True when the edits must become new rows in the user's own qualifier; qualId
               // stays 0 otherwise.
               copyToQualifier=CheckQualiferWrite(qualWd);
               if (copyToQualifier == true)
               {
                   qualId= currentUser.InvestmentQualifierId;
               }
              // Inflation is written before the rows, inside the same transaction and with the
              // same copy flag.
              this.writeInvestmentInflation(copyToQualifier);

              for (int k = 0; k < investmentList.Count; k++)
              {
                 // Changes made through record change the list element itself, because the
                 // element's members are assigned through the list indexer elsewhere in this
                 // class.
                 var record = investmentList[k];

                //reset fields to use a qualifier id, if you need to.
                 if ((copyToQualifier == true) && (record.Status != RecordStatus.Delete))
                 {
                    record.CaseInvestmentId = -1;
                    record.Status = RecordStatus.Insert;
                    record.CorpQualifierId = qualId;
                 }

                 switch (record.Status)
                 {
                    case RecordStatus.Insert:
                       //set the case id if less than zero in case inserted is in a local list, not the phd list
                       if (record.CaseCaseId <= 0)
                       {
                          record.CaseCaseId = currentUser.CurrentCaseId;
                       }
                       //set the Link date to an Inserted Status if it isn't Inserted (for phdbase requirements to record the change)
                       if(record.LinkDate.Status != RecordStatus.Insert)
                       {
                          record.LinkDate.Status = RecordStatus.Insert;
                       }
                       //-(1) Write the link dates to link dates (if any) to get new id
                       record.LinkDateId = linkDates.writeLinkDates(phdAdo, ref record, copyToQualifier); 
                       //-(2) Write the record
                       record.CaseInvestmentId = UpsetCaseInvestments(ref record);
                       modified = true;
                       break;


                    // An update keeps the row's existing id and LinkDateId; only the link-date
                    // content is rewritten.
                    case RecordStatus.Change:
                       //set the Link date to an update Status if it isn't (for phdbase requirements to record the change)
                       if(record.LinkDate.Status != RecordStatus.Change)
                       {
                          record.LinkDate.Status = RecordStatus.Change;
                       }
                       //-(1) Update the link dates, we don't have to check for ids here because the link dates table can't be
                       //     updated directly by the user, so it will change when inserted or deleted
                       linkDates.writeLinkDates(phdAdo, ref record, copyToQualifier); 
                       //-(2) Write the record
                       UpsetCaseInvestments(ref record);
                       modified = true;
                       break;

                    case RecordStatus.Delete:
                       //if we're not copying to a qualifier, delete, otherwise do nothing.
                       if (copyToQualifier == false)
                       {
                          DeleteByPk(record);
                          modified = true;
                       }
                       break;

                    default: //nothing to do except loop the array
                       break;
                 }
              }
              if (modified == true)
              {
                  // Runs once per write for the user's scenario, after all rows are written.
                  DependUpdateClass.UpdateLinkDateGuid(phdAdo, currentUser.ScenarioId);
              }
              //read or reload the display if we wrote to the qualifier or currently display a qualifier's data
              
                  if (copyToQualifier == true || this.dispalyQualifierActive == true)
                  {
                      this.updateInvestmentWithData(qualId);   //id read will be the qualifier id
                  } 
           }
           catch (Exception exc)
           {
               // Marks the shared transaction as failed before the finally block ends it; the
               // original exception is kept as the inner exception.
               phdAdo.TransactionError = true;
               throw new System.Exception("Current Case, CaseInvestment Write Investments failed.", exc);
           }
           finally
           {
               //close local open and transactions only
               if (closeConn == true)
               {
                   phdAdo.EndTransaction();
                   if (phdAdo.State != System.Data.ConnectionState.Closed)
                   {
                       phdAdo.closeConnection();
                   }
                   // The display flag is reset only when this call owned the connection.
                   this.dispalyQualifierActive = false;
               }
           }
           // Reached after a successful write, so the getter treats the list as matching the
           // server.
           investmentList.ListDirty = false;
       }

        /// <summary>
        /// Replaces the main list's contents with copies of qualifierDisplayList saved under the
        /// user's qualifier. Rows already in the user's qualifier are dropped from the list
        /// directly, while other rows go through deleteElement. Walking backwards keeps RemoveAt
        /// from shifting rows that have not been visited yet.
        /// </summary>
        internal void copyQualifier()
       {
           CaseInvestmentStruc qualRecord;
            

            for (int k = (investmentList.Count - 1); k >= 0; k--)
           {
                if (investmentList[k].CorpQualifierId == currentUser.InvestmentQualifierId)
                {
                    investmentList[k].Status = RecordStatus.Delete;
                    investmentList.RemoveAt(k);
                }
                else
                {
                    investmentList.deleteElement(investmentList[k]);
                }
           }

         for (int k = 0; k < qualifierDisplayList.Count; k++)
          {
              qualRecord = qualifierDisplayList[k];
              // Each copied row becomes an insert with id -1 under the user's qualifier, so the
              // next write creates new rows for it.
              qualRecord.Status = RecordStatus.Insert;
              qualRecord.CaseInvestmentId = -1;
              qualRecord.CorpQualifierId = currentUser.InvestmentQualifierId;
              investmentList.AddFromRead(qualRecord);
          }
           // Set explicitly so the getter does not reload and the next write sends the copies.
           investmentList.ListDirty = true;

           // The inflation models are copied as well, so both lists follow the same qualifier.
           this.copyInflationList();
       }

        /// <summary>
        /// Rebuilds inflationList from qualifierInflationList while keeping the user's one pending,
        /// assigned model in its position. For example, [A clean, B changed and assigned] keeps B
        /// at index 1; copying [A, B, C] adds A and C only, since B has the same model id, and
        /// inserting B at 1 gives [A, B, C].
        /// </summary>
        private void copyInflationList()
        {
            CaseInvestmentInflationStruc inflationRecord;
            CaseInvestmentInflationStruc assignedRecord = null;
            int assignedIdx=-1;

            //find any changed, assigned inflation model
            // remember it and its position
            // clear the inflation list
            // copy the primary's list, leaving out the assigned model, then put the assigned record back
            for (int k = (inflationList.Count - 1); k >= 0; k--)
            {
                //found it. Bail the loop
                if ((inflationList[k].Status != RecordStatus.Clean) && (inflationList[k].assigned == true))
                {
                    assignedRecord = inflationList[k];
                    // The kept row is moved to the user's qualifier so that it is written there.
                    assignedRecord.CorpQualifierId = PRIVARA.Common.CurrentUserClass.Instance.InvestmentQualifierId;
                    assignedIdx=k;
                    break;
                }
            }
            //delete the list
            inflationList.Clear();

            // read the qualifier list and add each qualifier where the model is NOT the assigned record (if it exists...it might not)
            // or where the assignedRecord is not assigned.
            for (int k = 0; k < qualifierInflationList.Count; k++)
            {
                inflationRecord = ((List<CaseInvestmentInflationStruc>)qualifierInflationList)[k];
                // Because assignedRecord is only set for rows with assigned true, a record is
                // skipped exactly when it has the same model id as the kept row.
                if ((assignedRecord == null) || (assignedRecord.InflationModelId != inflationRecord.InflationModelId || assignedRecord.assigned==false))
                {
                    // The records are shared with qualifierInflationList, because the type is a
                    // class, so this qualifier id change shows in both lists.
                    inflationRecord.CorpQualifierId = PRIVARA.Common.CurrentUserClass.Instance.InvestmentQualifierId;
                    inflationList.Add(inflationRecord);
                }
            }
            //put the assigned record in the right spot.
            if (assignedIdx > -1)
            {
                // Putting the record back at its old index keeps its position from before the
                // copy.
                inflationList.Insert(assignedIdx, assignedRecord);
            }
            
        }

       /// <summary>
       /// This clears the investment data of the user's qualifier on the server. It runs on the
       /// connection and transaction that writeCaseInvestment already has open.
       /// </summary>
       private void clearPrimaryQualifier()
       {
           // Sends the user's scenario, case and investment qualifier ids to the clearing
           // procedure.
           phdAdo.clearParameters();
           phdAdo.AddInputParameter<int>("inScenId", PRIVARA.Common.CurrentUserClass.Instance.ScenarioId);
           phdAdo.AddInputParameter<int>("inCaseId", PRIVARA.Common.CurrentUserClass.Instance.CurrentCaseId);
           phdAdo.AddInputParameter<int>("inQualifierId", PRIVARA.Common.CurrentUserClass.Instance.InvestmentQualifierId);
           phdAdo.CmdType = CommandType.StoredProcedure;  
           phdAdo.CmdText = "QualifierSb.clearInvestment";

           try
           {
               phdAdo.ExecuteNonQuery();
               phdAdo.CloseReader();
           }
           catch (Exception exc)
           {
               // Wrapped so the caller's catch marks the transaction failed.
               throw new System.Exception("Clearing of the primary Investment Qualifier failed.", exc);
           }
       }
        
       /// <summary>
       /// Deletes one row by its database id; an id that matches no row, such as -1 for a row that
       /// was never saved, deletes nothing.
       /// </summary>
       private void DeleteByPk(CaseInvestmentStruc struc)
       {
          phdAdo.clearParameters();
          phdAdo.AddInputParameter<int>("inId", struc.CaseInvestmentId);
          phdAdo.CmdType = CommandType.Text;
          phdAdo.CmdText = "delete from cases.Investment where (@inId = CaseInvestmentId);";
          phdAdo.ExecuteNonQuery();
       }
        
       //check for any modifed or deleted rows and invstment qualifier == 0 meaning primary.
       private bool CheckQualiferWrite(int qualWd)
       {
           CaseInvestmentStruc struc;

           int userId =  currentUser.InvestmentQualifierId;
           bool ret = false;

           for (int k = 0; k < investmentList.Count; k++)
           {
               struc = investmentList[k];
               if ((struc.Status == RecordStatus.Insert) && (struc.CorpQualifierId <= 0))
               {
                   if (qualWd == userId)
                   {
                       struc.CorpQualifierId = qualWd;
                   }
                   else 
                   {
                       ret = true;
                       break; 
                   } 
               }

               if ((qualWd != userId) && (struc.Status !=RecordStatus.Clean))
               {
                   ret = true;
                   break;
               }

               if ((qualWd != userId) && (struc.LinkDate.Status != RecordStatus.Clean))
               {
                   ret = true;
                   break;
               }
           }
           // Checked only when no investment row already requires a copy.
           if (ret == false)
           {
             ret = checkInflationforRollforward(qualWd);
           }
           return ret;
       }

       /// <summary>
       /// True when any non-clean inflation row belongs to a qualifier other than the user's
       /// investment qualifier.
       /// </summary>
       internal bool checkInflationforRollforward(int qualWd)
       {
           bool ret = false;
           int userId = currentUser.InvestmentQualifierId;

           CaseInvestmentInflationStruc struc = null;
           for (int k = 0; k < inflationList.Count; k++)
           {
               struc = inflationList[k];
               if ((struc.Status != RecordStatus.Clean) &&
                   struc.CorpQualifierId != userId)
               {
                   ret = true;
                   break;
               }
           }
        

           return ret;
       }
       
       private void updateInvestmentWithData(int qualId)
       {
           // Only positive qualifier ids are accepted; 0 or below throws before any server call.
           if (qualId <= 0)
           {
               throw new System.Exception("Attempt to use an invalid Qualifier Id, Current Case Investments.");
           }

           phdAdo.clearParameters();
           phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
           phdAdo.AddInputParameter<int>("inCaseId", currentUser.CurrentCaseId);
           // The label tells the procedure that investment data is being recorded.
           phdAdo.AddInputParameter<string>("inQualTypeLabel", "Investments");
           phdAdo.AddInputParameter<int>("inQualId", qualId);
           phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
           phdAdo.CmdText = "qualWd.Update_CaseQualifierWithData";
           phdAdo.ExecuteNonQuery();
       }

       /// <summary>
       /// Inserts or updates one row through a stored procedure and returns the id from the output
       /// parameter. The user's qualifier is sent as inQualifierId and the row's own qualifier as
       /// inCorpQualifierId.
       /// </summary>
       private int UpsetCaseInvestments(ref CaseInvestmentStruc struc)
       {

           phdAdo.clearParameters();
           phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
           phdAdo.AddInputParameter<int>("inQualifierId", currentUser.InvestmentQualifierId);
           phdAdo.AddInputParameter<int>("inCaseInvestmentId", struc.CaseInvestmentId);
           phdAdo.AddInputParameter<int>("inCaseCaseId", struc.CaseCaseId);
           phdAdo.AddInputParameter<int>("inCorpQualifierId", struc.CorpQualifierId);
           phdAdo.AddInputParameter<int>("inCorpLinkDateId", struc.LinkDateId);
           phdAdo.AddInputParameter<int>("inDepreciationCatId", struc.DepreciationCatId);
           phdAdo.AddInputParameter<string>("inLabel", struc.Label);
           phdAdo.AddInputParameter<int>("inEcoIndicators", struc.EcoIndicators);
           phdAdo.AddInputParameter<int>("inInService", struc.InService);
           phdAdo.AddInputParameter<double>("inInTangibleValue", struc.InTangibleValue);
           phdAdo.AddInputParameter<double>("inTangibleValue", struc.TangibleValue);
           // A row with custom interest disabled sends 0.0, whatever CustomWorkingInterest holds.
           if (struc.CustomInterestEnabled == false)
           {
               phdAdo.AddInputParameter<double>("inCustomInterest", 0.0);
           }
           else
           {
               phdAdo.AddInputParameter<double>("inCustomInterest", struc.CustomWorkingInterest);
           }
           phdAdo.AddInputParameter<bool>("inCustomInterestEnabled", struc.CustomInterestEnabled);
           phdAdo.AddInputParameter<double>("inInvestmentMultiplier", struc.InvestmentMultiplier); 
           // The output parameter must be added last, because its index is passed below as Count -
           // 1.
           phdAdo.AddOutputParameter<int>("outAutoId");
           var id=phdAdo.ExecuteNonQueryOut("dbo.Upsert_CaseInvestment", CommandType.StoredProcedure, (phdAdo.Command.Parameters.Count - 1));

           // Marking the row clean here means the next write skips it unless it changes again.
           struc.Status = RecordStatus.Clean;
           return id;
       }

       /// <summary>
       /// Opens the connection, so readInflation sees it open and leaves closing to this method. A
       /// call with two arguments comes here, and the call to readInflation binds to the
       /// two-argument overload that fills qualifierInflationList.
       /// </summary>
       public void refreshInflation(int caseId, int qualId=0)
       {
           phdAdo.openConnection();
           this.readInflation(caseId, qualId);
           phdAdo.closeConnection();
       }

       /// <summary>
       /// Provides the read of current case investments from the database.
       /// </summary>
       /// <returns></returns>
       internal void readCaseInvestment()
       {
           NewInvestmentList();
           try
           {
               readRows(phdAdo);
               investmentList.ListDirty = false;
           }
           catch (Exception exc)
           {
               throw new System.Exception("Current Case, CaseInvestment ReadRows failed.", exc);
           }
       }

       /// <summary>
       /// Reads the investment inflation models of the case into the inflation list.
       /// </summary>
       /// <returns></returns>
       public void refreshInflation(int caseId)
       {
           phdAdo.openConnection();
           this.readInflation(caseId);
           phdAdo.closeConnection();
       }
      
       /// <summary>
       /// Reads the case's inflation models with qualifier 0 into inflationList, opening and
       /// closing the connection only when none is open, so a caller's transaction stays intact.
       /// </summary>
       internal  void readInflation(int caseId)
       {
           CaseInvestmentInflationStruc struc;

           bool closeConn = false;
           if (inflationList == null)
           {
               inflationList = new phdBaseListCl<CaseInvestmentInflationStruc>();
           }
           else
           {
               inflationList.Clear();
           }

           //local connection...we're probably in a transaction.
           if (phdAdo.State != System.Data.ConnectionState.Open)
           {
               phdAdo.openConnection();
               closeConn = true;
           }

           //read
           phdAdo.clearParameters();
           phdAdo.AddInputParameter<int>("inScenId", PRIVARA.Common.CurrentUserClass.Instance.ScenarioId);
           phdAdo.AddInputParameter<int>("inCaseId", caseId);
           phdAdo.AddInputParameter<int>("inQualId", 0);
           phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
           phdAdo.CmdText = "cases.readInvestmentInflation";
           phdAdo.ExecuteReader();
          
           //fill
           while (phdAdo.Read())
           {
               struc = new CaseInvestmentInflationStruc();

               // Columns are read by position: case id, qualifier id, model id, label and assigned
               // flag.
               struc.CaseCaseId = phdAdo.GetInt32(0);
               struc.CorpQualifierId = phdAdo.GetInt32(1);
               struc.InflationModelId= phdAdo.GetInt32(2);
               struc.ModelLabel = phdAdo.GetString(3).Trim();
               struc.assigned = phdAdo.GetBoolean(4);
               struc.Status = RecordStatus.Clean;

               inflationList.AddFromRead(struc);
           }

           //local connection was opened..(not in a transaction), we'll close it.
           if (closeConn==true)
           {
               phdAdo.closeConnection();
           }
       }

       /// <summary>
       /// Same read as the one-argument overload, but for the given qualifier and into
       /// qualifierInflationList.
       /// </summary>
       internal void readInflation(int caseId, int qualId=0)
       {
           CaseInvestmentInflationStruc struc;

           bool closeConn = false;
           if (qualifierInflationList == null)
           {
               qualifierInflationList = new phdBaseListCl<CaseInvestmentInflationStruc>();
           }
           else
           {
               qualifierInflationList.Clear();
           }

           //local connection...we're probably in a transaction.
           if (phdAdo.State != System.Data.ConnectionState.Open)
           {
               phdAdo.openConnection();
               closeConn = true;
           }

           //read
           phdAdo.clearParameters();
           phdAdo.AddInputParameter<int>("inScenId", PRIVARA.Common.CurrentUserClass.Instance.ScenarioId);
           phdAdo.AddInputParameter<int>("inCaseId", caseId);
           phdAdo.AddInputParameter<int>("inQualId", qualId);
           phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
           phdAdo.CmdText = "cases.readInvestmentInflation";
           phdAdo.ExecuteReader();
          
           //fill
           while (phdAdo.Read())
           {
               struc = new CaseInvestmentInflationStruc();

               struc.CaseCaseId = phdAdo.GetInt32(0);
               struc.CorpQualifierId = phdAdo.GetInt32(1);
               struc.InflationModelId= phdAdo.GetInt32(2);
               struc.ModelLabel = phdAdo.GetString(3).Trim();
               struc.assigned = phdAdo.GetBoolean(4);
               struc.Status = RecordStatus.Clean;

               qualifierInflationList.AddFromRead(struc);
           }

           //local connection was opened..(not in a transaction), we'll close it.
           if (closeConn==true)
           {
               phdAdo.closeConnection();
           }
       }
       /// <summary>
       /// Writes at most one inflation row and throws when two or more rows are not clean. With no
       /// changed row and rollforward set, the first assigned row is written under the user's
       /// qualifier. Otherwise a single changed row is written under its own qualifier. For
       /// example, [clean, clean and assigned] with rollforward writes index 1, while the same list
       /// without rollforward writes nothing.
       /// </summary>
       internal void writeInvestmentInflation(bool rollforward)
       {
           int assignedCount = 0;
           int assignedIdx = -1;  

           CaseInvestmentInflationStruc struc=null;

           for (int k = 0; k < inflationList.Count; k++)
           {
               struc = inflationList[k];
               if (struc.Status != RecordStatus.Clean)
               {
                   // Counts non-clean rows whether or not they are assigned; assignedIdx ends on
                   // the last one found.
                   assignedCount++;
                   assignedIdx = k;
                   if (assignedCount > 1)
                   {
                       throw new System.Exception("Two or more rows in the Inflation Model list were marked for update.  There must be only one row marked.");
                   }
               }
           }
           // if we're rolling forward and there were no rows that changed, write out the one that is assinged.
           if(assignedIdx<0)
           {
               if (rollforward == true && assignedCount<=0)
               {
                   for (int k = 0; k < inflationList.Count; k++)
                   {
                       struc = inflationList[k];
                       if (struc.assigned == true)
                       {
                           assignedCount++;
                           assignedIdx = k;
                           break;
                       }
                   }
               }
           }
           //if this is a rollforward, the Status of the records is UnChanged and we want to write only the assigned record to the
           // primary qualifier, but if it is a qualifier, we do expect a single rows that changed.
           if ((rollforward == true || assignedCount == 1) && assignedIdx >= 0)
           {
               struc = inflationList[assignedIdx];

               phdAdo.clearParameters();
               phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
               phdAdo.AddInputParameter<int>("inCaseId", struc.CaseCaseId);
               if (rollforward == false)
               {
                   phdAdo.AddInputParameter<int>("inQualId", struc.CorpQualifierId);
               }
               else
               {
                   phdAdo.AddInputParameter<int>("inQualId", currentUser.InvestmentQualifierId);
               }
               phdAdo.AddInputParameter<int>("inModelId", struc.InflationModelId);
               phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
               phdAdo.CmdText = "cases.upsert_InvestmentInflation";

               phdAdo.ExecuteNonQuery();
           }
          
       }
       //read all investments of the case
       internal void getInvestments(bool isIncremental)
       {
           NewInvestmentList();
           readInvestments(0, isIncremental);
           dispalyQualifierActive = false;
       }
       
       //reads all user investments only, of course if qualId ==0
       private void readInvestments(int qualId, bool isIncremental)
       {
           phdAdo.clearParameters();
           phdAdo.AddInputParameter<int>("InScenId", currentUser.ScenarioId);
           phdAdo.AddInputParameter<int>("InQualId", qualId);
           phdAdo.AddInputParameter<int>("InCaseId", currentUser.CurrentCaseId);
           phdAdo.AddInputParameter<bool>("InIsIncremental", isIncremental);

           phdAdo.CmdText = "cases.Load_CaseInvestment";

           phdAdo.CmdType = System.Data.CommandType.StoredProcedure;

           try
           {
               phdAdo.openConnection();
               phdAdo.ExecuteReader();

               //prime the ordinals by name
               this.PrimeOrdinals();
               this.readRows(phdAdo);

               //clear list dirty incase it was set 
               investmentList.ListDirty = false;
           }
           catch (Exception exc)
           {
               throw new System.Exception(exc.Message);
           }
           finally
           {
               if(phdAdo.State==System.Data.ConnectionState.Open)
                   phdAdo.closeConnection();
           }
       }
        
       /// <summary>
       /// Appends every remaining row of the current reader to the main list without clearing it;
       /// callers clear the list first.
       /// </summary>
       internal phdBaseListCl<CaseInvestmentStruc> readRows(IPhdAdo ado)
       {
           this.PrimeOrdinals();
           while (ado.Read())
           {
               var struc = fillWorkStruct(phdAdo);
               investmentList.AddFromRead(struc);
           }
           return investmentList;
       }
       
       /// <summary>
       /// Builds one row from the current reader row using the positions cached by PrimeOrdinals,
       /// which must have run on the same result set. CustomInterestEnabled is read from the column
       /// just after CustomWorkingInterest, so the result set's column order matters there.
       /// </summary>
       protected CaseInvestmentStruc fillWorkStruct(IPhdAdo PhdAdoClass)
       {
           CaseInvestmentStruc struc = new CaseInvestmentStruc();
           CorpLinkDateStruc linkStruc = new CorpLinkDateStruc();

           struc.CaseInvestmentId = PhdAdoClass.GetInt32(CaseInvestmentConst.CaseInvestmentIdPos);
           struc.CaseCaseId = PhdAdoClass.GetInt32(CaseInvestmentConst.ci_CaseCaseIdPos);
           struc.CorpQualifierId = PhdAdoClass.GetInt32(CaseInvestmentConst.CorpQualifierIdPos);
           struc.LinkDateId = PhdAdoClass.GetInt32(CaseInvestmentConst.ci_CorpLinkDateIdPos);
           struc.DepreciationCatId = PhdAdoClass.GetInt32(CaseInvestmentConst.DepreciationCatIdPos);
           struc.Label = PhdAdoClass.GetString(CaseInvestmentConst.LabelPos).Trim();
           struc.EcoIndicators = PhdAdoClass.GetInt32(CaseInvestmentConst.EcoIndicatorsPos);
           struc.InvestmentCatLabel = PhdAdoClass.GetString(CaseInvestmentConst.InvestmentCatLabelPos).Trim();
           struc.InService = PhdAdoClass.GetInt32(CaseInvestmentConst.InServicePos);
           struc.QualifierWithData = PhdAdoClass.GetInt32(CaseInvestmentConst.QualWithDataIdPos);
           struc.InTangibleValue = PhdAdoClass.GetDouble(CaseInvestmentConst.InTangiblePos);
           struc.TangibleValue = PhdAdoClass.GetDouble(CaseInvestmentConst.TangiblePos);
           struc.CustomWorkingInterest = PhdAdoClass.GetDouble(CaseInvestmentConst.CustomWorkingInterestPos);
           struc.CustomInterestEnabled = PhdAdoClass.GetBoolean(CaseInvestmentConst.CustomWorkingInterestPos+1);
           
           struc.InvestmentMultiplier = PhdAdoClass.GetDouble(CaseInvestmentConst.InvestmentMultiplierPos);
          
           // The link-date part is filled from the same reader row with the ordinals that
           // linkDates primed.
           linkDates.fillWorkStruct(PhdAdoClass, ref linkStruc);
           struc.LinkDate = linkStruc;

           return struc;
       }

       /// <summary>
       /// Looks up column positions by name and stores them in CaseInvestmentConst fields, which
       /// every reader in this class relies on until they are primed again. Some column names
       /// contain spaces and must match the result set exactly.
       /// </summary>
       private void PrimeOrdinals()
       {
           CaseInvestmentConst.CaseInvestmentIdPos = phdAdo.GetOrdinal("CaseInvestmentId");
           CaseInvestmentConst.ci_CaseCaseIdPos = phdAdo.GetOrdinal("ci_CaseCaseId");
           CaseInvestmentConst.CorpQualifierIdPos = phdAdo.GetOrdinal("CorpQualifierId");
           CaseInvestmentConst.ci_CorpLinkDateIdPos = phdAdo.GetOrdinal("ci_CorpLinkDateId");
           CaseInvestmentConst.DepreciationCatIdPos = phdAdo.GetOrdinal("DepreciationCatId");
           CaseInvestmentConst.LabelPos = phdAdo.GetOrdinal("Label");
           CaseInvestmentConst.EcoIndicatorsPos = phdAdo.GetOrdinal("EcoIndicators");
           CaseInvestmentConst.InvestmentCatLabelPos = phdAdo.GetOrdinal("InvestmentCatLabel");
           CaseInvestmentConst.InServicePos = phdAdo.GetOrdinal("InService");
           CaseInvestmentConst.QualWithDataIdPos = phdAdo.GetOrdinal("QualWithDataId");
           CaseInvestmentConst.InTangiblePos = phdAdo.GetOrdinal("Intangible Value");
           CaseInvestmentConst.TangiblePos = phdAdo.GetOrdinal("Tangible Value");
           CaseInvestmentConst.CustomWorkingInterestPos = phdAdo.GetOrdinal("CustomWorkingInterest");
           CaseInvestmentConst.InvestmentMultiplierPos = phdAdo.GetOrdinal("InvestmentMultiplier");

           linkDates.PrimeOrdinals(phdAdo);
       }

       /// <summary>
       /// Keeps the existing list object and only clears it, so references held elsewhere,
       /// including the event label the constructor registered, stay tied to it.
       /// </summary>
       private void NewInvestmentList()
       {
           if (investmentList == null)
           { investmentList = new phdBaseListCl<CaseInvestmentStruc>(); }
           else
           { investmentList.Clear(); }
       }
       /// <summary>
       /// Drops rows of the user's qualifier from the main list, walking backwards so RemoveAt does
       /// not skip any row; rows of other qualifiers stay.
       /// </summary>
       internal void markListDeleted()
       {
           for (int k = (investmentList.Count - 1); k >= 0; k--)
           {
               if (investmentList[k].CorpQualifierId == currentUser.InvestmentQualifierId)
               {
                   investmentList[k].Status = RecordStatus.Delete;
                   investmentList.RemoveAt(k);
               }
           }
       }
       //for qualifier reads
       internal phdBaseListCl<CaseInvestmentStruc> readQualifierRows(IPhdAdo ado)
       {
           this.PrimeOrdinals();
           while (ado.Read())
           {
               var struc = fillWorkStruct(phdAdo);
               this.qualifierDisplayList.AddFromRead(struc);
           }
           return qualifierDisplayList;
       }
       //for qualifier reads
       internal phdBaseListCl<CaseInvestmentStruc> readInvestmentByQualifier(qualifierStatusBarStruc struc)
       {
           phdAdo.clearParameters();

        
           phdAdo.AddInputParameter<int>("InScenId", currentUser.ScenarioId);
           phdAdo.AddInputParameter<int>("InQualId", struc.QualifierId);
           phdAdo.AddInputParameter<int>("InCaseId", currentUser.CurrentCaseId);
           phdAdo.AddInputParameter<bool>("InIsIncremental", false);

           phdAdo.CmdText = "cases.Load_CaseInvestment";

           phdAdo.CmdType = System.Data.CommandType.StoredProcedure;
           // A new list on each call means earlier returned references keep their old rows.
           this.qualifierDisplayList = new phdBaseListCl<CaseInvestmentStruc>();

           try
           {
               phdAdo.openConnection();
               phdAdo.ExecuteReader();

               //prime the ordinals by name
               this.PrimeOrdinals();
               this.readQualifierRows(phdAdo);

           }
           catch (Exception exc)
           {
               throw new System.Exception(exc.Message);
           }
           finally
           {
               if(phdAdo.State==System.Data.ConnectionState.Open)
                   phdAdo.closeConnection();
           }
           return qualifierDisplayList;
       }
    }
}
