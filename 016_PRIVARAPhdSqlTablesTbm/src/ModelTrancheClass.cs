#region Using Directives

using System;
using System.Text;


using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

using System.Data;
using PRIVARA.Constants;

#endregion

namespace PRIVARA.PhdSql.Tables.Tbm
{
   /// <summary>
   /// This class is to manipulate a list of ModelTrancheStruc objects as 
   /// records from the database table.
   /// </summary>
   public class ModelTrancheClass : phdSqlBaseTable<ModelTrancheStruc>
   {
      /// <summary>
      /// Built when the type is first used, before any caller can pass a dal label; new instances
      /// go through ModelTrancheClassNewInstance.
      /// </summary>
      private static readonly ModelTrancheClass instance = new ModelTrancheClass();

      /// <summary>
      /// Per instance, so two instances can run setAll against the same tables at once.
      /// </summary>
      private object lockObj;
      public SequenceGenerator seqGenerator;

//==============================================================================

      #region Constructors 

      /// <summary>
      /// Internal construction used by the singleton.
      /// </summary>
      internal ModelTrancheClass()
      {
         setupSqlStatements();

         lockObj = new object();
      }

      internal ModelTrancheClass(string dalLabel)
         : base(dalLabel)
      {
         this.setupSqlStatements();

         lockObj = new object();   
      }

      #endregion

//==============================================================================

      #region Public Properties

      /// <summary>
      /// Returns the singleton instance object.
      /// </summary>
      public static ModelTrancheClass ModelTrancheClassInstance
      {
         get
         {
            return instance;
         }
      }

      /// <summary>
      /// Returns a new instance object.
      /// </summary>
      public static ModelTrancheClass ModelTrancheClassNewInstance(string dalLabel)
      {
         return new ModelTrancheClass(dalLabel);
      }

      #endregion

//==============================================================================

      #region Public Methods

//--------------------------------------

      /// <summary>
      /// Get all of the ModelTranche records (if any) from the database and set 
      /// them up in the work list. (total list read!)
      /// </summary>
      /// <returns> list class with struds read from db table </returns>
      public override phdBaseListCl<ModelTrancheStruc> getAll() 
      { 
         // Tracks whether this call opened the connection, so only the opener closes it and an
         // outer caller's connection stays open.
         bool weOpenedIt = false;

         // The command is prepared before the list is cleared, so ReadRows fills a fresh list.
         PrepRead();
         // build again in case of swap rows
         base.Clear();
         
         try
         {
            weOpenedIt = base.OpenConn(false);

            ReadRows();
            
         }
         catch(PhdDbException e)
         {
            // Only PhdDbException is wrapped; any other exception passes through unwrapped.
            throw new Exception("Unable to read the Model.Tranche table.", e);
         }
         finally
         {
            base.CloseConn(weOpenedIt);
         }        
 
         return workList; 
      }

      /// <summary>
      /// Get all of the ModelTrancheStruc records (if any) for a cash template from 
      /// the database and set them up in the work list.
      /// </summary>
      /// <returns> list class with struds read from db table </returns>
      public virtual phdBaseListCl<ModelTrancheStruc> getAll(int modelCashTemplateId) 
      { 
         bool weOpenedIt = false;

         PrepRead(modelCashTemplateId);

         base.Clear();

         try
         {
            weOpenedIt = base.OpenConn(false);

            ReadRows();
            
         }
         catch(PhdDbException e)
         {
            throw new Exception("Unable to read the Model.Tranche table.", e);
         }
         finally
         {
            base.CloseConn(weOpenedIt);
         }        
         
         return workList; 
      }

      /// <summary>
      /// Get the ModelTranche record matching the template and label, from the 
      /// work list or else from the database.
      /// </summary>
      /// <returns> the struc found, or a cleared struc </returns>
      public ModelTrancheStruc getByLabel(ModelTrancheStruc struc)
      {
         ModelTrancheStruc retStruc = new ModelTrancheStruc();
         bool weOpenedIt = false;

         retStruc.ModelCashTemplateId = struc.ModelCashTemplateId;
         retStruc.Label = struc.Label;

         int index = 0;
         // first, see if we already have it
         index = workList.BinarySearch(retStruc);
         if (index >= 0)
         {
            retStruc = workList[index];
         }
         else
         {

            // The list is not cleared here, so rows read from the database are appended to what is
            // already loaded before the sort below.
            PrepRead(struc.ModelCashTemplateId, struc.Label);

            try
            {
               weOpenedIt = base.OpenConn(false);

               ReadRows();
            
            }
            catch(PhdDbException e)
            {
               throw new Exception("Unable to read the ModelTranche table.", e);
            }
            finally
            {
               base.CloseConn(weOpenedIt);
            }        
            
            // now try again
            workList.Sort();

            // Reset because the search struc may have been changed by nothing, but this keeps the
            // search key explicit after the read.
            retStruc.ModelCashTemplateId = struc.ModelCashTemplateId;
            retStruc.Label = struc.Label;

            index = workList.BinarySearch(retStruc);

            if (index >= 0)
            {
               retStruc = workList[index];
            }
            else
            {
               // Not found: the caller gets a cleared struc, not null, and must check its id (-1).
               retStruc.Clear();
            }
         }

         return retStruc; 
      }
  
      /// <summary>
      /// Compare work list to the DB table list and update DB with any changes 
      /// that need to be made.
      /// </summary>
      public override void setAll() 
      {
         string mergeStatment, mergeSegmentStatement;
         ModelTrancheStruc struc = new ModelTrancheStruc();
         bool openConn = false;

         // setAll and setAllSegments take the same lock; Monitor locks are re-entrant, so the
         // nested call from this thread does not deadlock.
         lock (lockObj)
         {
         
            try
            {
               // Only the segment statement is used; UpsertTable calls a fixed stored procedure
               // and ignores the statement passed in.
               mergeStatment = PhdSqlCode.BuildUpsertStatment("Tranche", "model", "mt");
               mergeSegmentStatement = PhdSqlCode.BuildUpsertStatment("TrancheSegment", "model", "mts");
            
               // Opened with true, matched by CloseConn(openConn, true) in finally, so the whole
               // pass runs as one unit that TransactionError can mark as failed.
               openConn = OpenConn(true);

               // Deletes run before upserts so a deleted row is gone from workList before the
               // loops below walk it.
               DeleteByPk();

               // handle order problems by doing 
               for (int grp = 0; grp < workList.Count; grp++)
               {
                  struc = workList[grp];
                  // Changed rows are written before inserted rows; each loop resets status to
                  // NotSet, so a row is handled by only one of the two loops, while the third loop
                  // then sees it as NotSet.
                  if (struc.Status == RecordStatus.Change)
                  {
                     UpsertTable(ref struc, PhdAdoClass, mergeStatment);
                     // The lowercase status member is set here while the test reads Status; the
                     // third loop relies on it reading back as NotSet.
                     struc.status = RecordStatus.Clean;
                     workList[grp] = struc;

                     setAllSegments(struc, mergeSegmentStatement);
                  }
               }
               
               for (int index = 0; index < workList.Count; index++)
               {
                  struc = workList[index];
                  if (struc.Status == RecordStatus.Insert)
                  {
                     // The inserted row takes its new identity from the output parameter, and that
                     // id must be on the struc before setAllSegments copies it into new segments.
                     struc.ModelTrancheId = UpsertTable(ref struc, PhdAdoClass, mergeStatment);
                     struc.status = RecordStatus.Clean;
                     workList[index] = struc;

                     setAllSegments(struc, mergeSegmentStatement);
                  }
               }

               // Get any non-modified segments, and Delete any that have been marked 
               // as deleted 
               for (int index = 0; index < workList.Count; index++)
               {
                  struc = workList[index];
                  // Rows already saved above are NotSet by now, so their segments pass through
                  // setAllSegments a second time; only segments still Inserted, Changed or Deleted
                  // are touched again.
                  if (struc.Status == RecordStatus.Clean)
                  {
                     setAllSegments(struc, mergeSegmentStatement);
                  }

               }

            }
            catch (PhdDbException e)
            {
               // Marks the transaction as failed so the closing call in finally can roll it back
               // rather than commit.
               PhdAdoClass.TransactionError = true;
               // Rethrown with the message only; the original stack trace and inner exception are
               // lost.
               throw new PhdDbException(e.Message);
            }
            finally
            {
               CloseConn(openConn, true);
            }
         }
         
      }


      /// <summary>
      /// Delete rows that have a Status == deleted
      /// </summary>
      private void DeleteByPk()
      {
         // Collects ids as a comma list, e.g. "12, 15, 40", passed as one string to the delete
         // procedure.
         StringBuilder Ids = new StringBuilder();
         // Delete the pending_delete rows in the local list
         for (int index = 0; index < workList.DeletedList.Count; index++)
         {
            if (Ids.Length > 0)
            {
               Ids.Append(", ");
            }
            Ids.Append(workList.DeletedList[index].ModelTrancheId);
         }

         // Walked backward so RemoveAt does not shift rows that are still to be visited.
         for (int idList = workList.Count - 1; idList >= 0; idList--)
         {
            if (workList[idList].Status == RecordStatus.Delete)
            {
               if (Ids.Length > 0)
               {
                  Ids.Append(", ");
               }
               Ids.Append(workList[idList].ModelTrancheId);

               workList.RemoveAt(idList);
            }
         }

         // With nothing to delete, no database call is made.
         if (Ids.Length > 0)
         {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;

            PhdAdoClass.AddInputParameter<string>("intrancheIds", Ids.ToString());

            PhdAdoClass.CmdText = "model.delete_Tranche";

            PhdAdoClass.ExecuteNonQuery();
         }
      }

      /// <summary>
      /// Update DB and local list for a single ModelTrancheStruc row.
      /// </summary>
      /// <param name="struc"> structure to update with </param>
      /// <returns> primary key of row (if inserted) </returns>
      public override ModelTrancheStruc setById(ModelTrancheStruc struc) 
      {
         // The single-row counterpart of setAll, with one statement per row status.
         bool weOpenedIt = false;
         string mergeStatment;
         string mergeSegmentStatement;

         lock (lockObj)
         {
            try
            {
               mergeStatment = PhdSqlCode.BuildUpsertStatment("Tranche", "model", "mt");
               mergeSegmentStatement = PhdSqlCode.BuildUpsertStatment("TrancheSegment", "model", "mts");

               // Opened without the transaction flag, unlike setAll.
               weOpenedIt = OpenConn();

               switch (struc.Status)
               {
                  case RecordStatus.Insert:
                     struc.ModelTrancheId = UpsertTable(ref struc, PhdAdoClass, mergeStatment);
                     setAllSegments(struc, mergeSegmentStatement);
                     break;
                  case RecordStatus.Change:
                     UpsertTable(ref struc, PhdAdoClass, mergeStatment);
                     setAllSegments(struc, mergeSegmentStatement);
                     break;
                  case RecordStatus.Delete:
                     deleteByPk(struc);
                     break;
                  default:
                     // A NotSet parent can still hold inserted, changed or deleted segments, so
                     // they are saved here.
                     setAllSegments(struc, mergeSegmentStatement); // if changed showed up inside the list.
                     break;
               }
            }
            catch (PhdDbException e)
            {
               PhdAdoClass.TransactionError = true;
               throw new PhdDbException(e.Message);
            }
            finally
            {
               CloseConn(weOpenedIt);
            }
         }

         // Set after the lock is released and even for Deleted; the caller gets the struc back,
         // and for an insert it carries the new id.
         struc.status = RecordStatus.Clean;

         return struc;
      }

      /// <summary>
      /// Apply the segment records of a tranche to the database and the local list.
      /// </summary>
      /// <param name="tranche"> the parent struc </param>
      /// <param name="mergeStatement"> the segment upsert statement </param>
      /// <returns> -- nothing </returns>
      public void setAllSegments(ModelTrancheStruc tranche, string mergeStatement)
      {
         phdBaseListCl<ModelTrancheSegmentStruc> segmentList;
         ModelTrancheSegmentStruc segment = new ModelTrancheSegmentStruc();
         StringBuilder trancheSegmentIds = new StringBuilder();

         bool weOpenedIt = false;

         lock (lockObj)
         {

            try
            {
               weOpenedIt = OpenConn();

               // Works on the parent's own list, so ids and removals made here show up in the
               // caller's tranche.
               segmentList = tranche.TrancheSegments;

               for (int index = 0; index < segmentList.DeletedList.Count; index++)
               {
                  if (trancheSegmentIds.Length > 0)
                  {
                     trancheSegmentIds.Append(", ");
                  }
                  trancheSegmentIds.Append(segmentList.DeletedList[index].ModelTrancheSegmentId);
               }

               // The ids were copied into the builder above, so this list is emptied before any
               // delete runs; if the delete then fails, those ids are not kept for a retry.
               segmentList.DeletedList.Clear();


               // Walked backward so RemoveAt keeps the remaining indexes valid; Sequence is set to
               // the list index, so saved sequences close up gaps left by deleted rows.
               for (int index = segmentList.Count - 1; index >= 0; index--)
               {
                  segment = segmentList[index];

                  switch (segment.Status)
                  {
                     case RecordStatus.Insert:
                        segment.Sequence = index;
                        // New segments take the parent's id here, so the parent must already have
                        // its identity before this runs.
                        segment.ModelTrancheId = tranche.ModelTrancheId;
                        segment.ModelTrancheSegmentId = UpsertSegmentTable(ref segment, PhdAdoClass, mergeStatement);
                        segmentList[index] = segment;
                        break;
                     case RecordStatus.Change:
                        segment.Sequence = index;
                        UpsertSegmentTable(ref segment, PhdAdoClass, mergeStatement);
                        segmentList[index] = segment;
                        break;
                     case RecordStatus.Delete:
                        if (trancheSegmentIds.Length > 0)
                        {
                           trancheSegmentIds.Append(", ");
                        }
                        trancheSegmentIds.Append(segment.ModelTrancheSegmentId);
                        segmentList.RemoveAt(index);
                        break;
                  }
               }

               if (trancheSegmentIds.Length > 0)
               {
                  // The ids are joined straight into the SQL text; they come only from int
                  // members, so the text holds only digits and separators.
                  deleteBySegmentPk(trancheSegmentIds.ToString());
                  segmentList.DeletedList.Clear();
               }
            
            }
            catch (PhdDbException e)
            {
               PhdAdoClass.TransactionError = true;
               throw new PhdDbException(e.Message);
            }
            finally
            {
               CloseConn(weOpenedIt);
            }
         }
      }

      /// <summary>
      /// Runs as plain text, not a stored procedure, with the id list inlined into the IN clause.
      /// </summary>
      private void deleteBySegmentPk(string mtsIds)
      {
         PhdAdoClass.clearParameters();
         PhdAdoClass.CmdType = CommandType.Text;

         PhdAdoClass.CmdText = @"delete from Model.TrancheSegment 
             where (ModelTrancheSegmentId in (" + mtsIds + "));";

         try
         {
            PhdAdoClass.ExecuteNonQuery();
         }
         catch (PhdDbException e)
         {
            throw new PhdDbException(e.Message);
         }


      }
      
      private void deleteByPk(ModelTrancheStruc struc)
      {
         StringBuilder Ids = new StringBuilder();
         PhdAdoClass.clearParameters();

         // A single id is always appended, so the length check below is always true.
         Ids.Append(struc.ModelTrancheId.ToString());

         if (Ids.Length > 0)
         {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;

            PhdAdoClass.AddInputParameter<string>("intrancheIds", Ids.ToString());

            PhdAdoClass.CmdText = "model.delete_Tranche";
         }

         try
         {
            PhdAdoClass.ExecuteNonQuery();
         }
         catch (PhdDbException e)
         {
            throw new PhdDbException(e.Message);
         }
      }


//--------------------------------------

      #endregion

//==============================================================================

      #region Protected Methods

//--------------------------------------

      private void SetupUpdate(ModelTrancheStruc struc, IPhdAdo phdAdo)
      {
         phdAdo.clearParameters();
         phdAdo.AddInputParameter<int>(("inModelTrancheId"), struc.ModelTrancheId);
         phdAdo.AddInputParameter<string>(("inLabel"), struc.Label);
         phdAdo.AddInputParameter<int>(("inModelCashTemplateId"), struc.ModelCashTemplateId);

         // The output parameter must be added last; the upsert reads the new id from
         // Parameters.Count-1.
         phdAdo.AddOutputParameter<int>("outAutoId");
      }

      private void SetupUpdate(ModelTrancheSegmentStruc struc, IPhdAdo phdAdo)
      {
         phdAdo.clearParameters();
         phdAdo.AddInputParameter<int>(("inModelTrancheSegmentId"), struc.ModelTrancheSegmentId);
         phdAdo.AddInputParameter<int>(("inModelTrancheId"), struc.ModelTrancheId);
         phdAdo.AddInputParameter<int>(("inSequence"), struc.Sequence);
         phdAdo.AddInputParameter<double>(("inThreshold"), struc.Threshold);
         phdAdo.AddInputParameter<double>(("inValue"), struc.Value);

         phdAdo.AddOutputParameter<int>("outAutoId");
      }

      private int UpsertTable(ref ModelTrancheStruc struc, IPhdAdo phdAdo, string mergeStatement)
      {
         SetupUpdate(struc, phdAdo);

         // For an existing row the returned value is not used by the callers; for an insert it
         // becomes ModelTrancheId.
         return phdAdo.ExecuteNonQueryOut("Model.upsert_Tranche", CommandType.StoredProcedure, phdAdo.Command.Parameters.Count-1);
      }

      private int UpsertSegmentTable(ref ModelTrancheSegmentStruc struc, IPhdAdo phdAdo, string mergeStatement)
      {
         SetupUpdate(struc, phdAdo);

         int value = phdAdo.ExecuteNonQueryOut(mergeStatement, CommandType.Text, phdAdo.Command.Parameters.Count-1);
         // The segment's status is cleared here on the ref copy, and the caller writes that copy
         // back into the list.
         struc.Status = RecordStatus.Clean;

         return value;
      }

 //--------------------------------------

      private void PrepRead(int templateId = 0, string inLabel = "")
      {
         PhdAdoClass.clearParameters();

         PhdAdoClass.CmdType = CommandType.Text;

         // An empty label selects the read for all templates and ignores templateId.
         if (inLabel != string.Empty)
         {
            // The left join keeps tranches with no segments; for those the isnull guard gives a
            // segment id of 0.
            PhdAdoClass.CmdText = @"select mt.ModelTrancheId, mt.Label, mt.ModelCashTemplateId,
                   isnull(mts.ModelTrancheSegmentId, 0), isnull(mts.ModelTrancheId, 0), 
                   isnull(mts.Threshold, 0), isnull(mts.Value, 0), mts.Sequence
            from Model.Tranche mt 
              left join Model.TrancheSegment mts on 
                mts.ModelTrancheId = mt.ModelTrancheId
            where (mt.ModelCashTemplateId = @inTemplateId and 
                   mt.Label = @inLabel) 
            order by mt.ModelCashTemplateId, mt.Label, mts.Sequence;";
            PhdAdoClass.AddInputParameter<int>("inTemplateId", templateId);
            PhdAdoClass.AddInputParameter<string>(("inLabel"), inLabel);
         }
         else
         {
            PhdAdoClass.CmdText = @"select mt.ModelTrancheId, mt.Label, mt.ModelCashTemplateId,
                   isnull(mts.ModelTrancheSegmentId, 0), isnull(mts.ModelTrancheId, 0), 
                   isnull(mts.Threshold, 0), isnull(mts.Value, 0), mts.Sequence
            from Model.Tranche mt 
              left join Model.TrancheSegment mts on 
                mts.ModelTrancheId = mt.ModelTrancheId
            order by mt.ModelCashTemplateId, mt.Label, mts.Sequence;";
         }

      }
      /// <summary>
      /// Reads one template; the int overload is picked over the optional-parameter one when called
      /// with a single int.
      /// </summary>
      private void PrepRead(int id)
      {
         PhdAdoClass.clearParameters();

         PhdAdoClass.CmdType = CommandType.Text;

         PhdAdoClass.CmdText = @"select mt.ModelTrancheId, mt.Label, mt.ModelCashTemplateId,
                 isnull(mts.ModelTrancheSegmentId, 0), isnull(mts.ModelTrancheId, 0), 
                 isnull(mts.Threshold, 0), isnull(mts.Value, 0), mts.Sequence
          from Model.Tranche mt 
            left join Model.TrancheSegment mts on 
              mts.ModelTrancheId = mt.ModelTrancheId
          where (mt.ModelCashTemplateId = @inMcId) 
          order by mt.ModelCashTemplateId, mt.Label, mts.Sequence;";
         PhdAdoClass.AddInputParameter<int>("inMcId", id);

      }

      private void ReadRows()
      {
         phdBaseListCl<ModelTrancheSegmentStruc> segmentList = null;
         ModelTrancheSegmentStruc trancheSegmentStruc;
         
         bool rowsExist = false;
         string tLabel;
         string oldLabel = string.Empty;
         int trancheId;
         int oldTrancheId = 0;

         PhdAdoClass.ExecuteReader();

         rowsExist = PhdAdoClass.Read();
         while (rowsExist)
         {
            tLabel = PhdAdoClass.GetString(1);
            trancheId = PhdAdoClass.GetInt32(0);
            // Rows arrive ordered by template, label and sequence, so a new tranche starts
            // whenever the label or id differs from the row before.
            if (tLabel != oldLabel || trancheId != oldTrancheId)
            {
               fillWorkStruct();

               segmentList = workStruct.TrancheSegments;
               
               workList.AddFromRead(workStruct);
               oldLabel = tLabel; 
               oldTrancheId = trancheId;
            }
            
            trancheSegmentStruc = fillSegmentWorkStruct();
            // Id 0 marks no segment row; such rows add the tranche without a segment.
            if (trancheSegmentStruc.ModelTrancheSegmentId > 0)
            {
               segmentList.AddFromRead(trancheSegmentStruc);
            }

            rowsExist = PhdAdoClass.Read();
         }
      }

      protected override void fillWorkStruct()
      {
         workStruct = new ModelTrancheStruc();
         workStruct.ModelTrancheId = PhdAdoClass.GetInt32(0);
         // Trimmed so labels stored with padding still match labels passed to getByLabel.
         workStruct.Label = PhdAdoClass.GetString(1).Trim();
         workStruct.ModelCashTemplateId = PhdAdoClass.GetInt32(2);

         workStruct.TrancheSegments = new phdBaseListCl<ModelTrancheSegmentStruc>();
      }

      protected ModelTrancheSegmentStruc fillSegmentWorkStruct()
      {
         // assume Tranche Record is read.
         ModelTrancheSegmentStruc trancheSegmentStruc = new ModelTrancheSegmentStruc();

         // Sequence (column 7) is read but not copied, so loaded segments keep the default
         // sequence until they are saved again.
         trancheSegmentStruc.ModelTrancheSegmentId = PhdAdoClass.GetInt32(3);
         trancheSegmentStruc.ModelTrancheId = PhdAdoClass.GetInt32(4);
         trancheSegmentStruc.Threshold = PhdAdoClass.GetDouble(5);
         trancheSegmentStruc.Value = PhdAdoClass.GetDouble(6);

         return trancheSegmentStruc;
      }

      private void setupSqlStatements()
      {
         base.TableName = "Tranche";
         buildTableSchema();

         // Set -1, -1 to allow multiple insert codes in SetAll before write
         seqGenerator = new SequenceGenerator(-1, -1);
      }

//------------------------

      #endregion

//==============================================================================

      #region Overridable Virtual Methods

//------------------------

      /// <summary>
      /// Sees if the item is in the list.  DOES NOT READ FROM DB!
      /// </summary>
      /// <param name="idToFind"> item to try to locate </param>
      /// <returns> item found, or not </returns>
      public override ModelTrancheStruc findByLabel(ModelTrancheStruc idToFind)
      {
         // An empty list throws rather than returning null, so callers must load first.
         if (workList.Count <= 0)
         {
            throw new PhdDbException("Attempt to locate a record with an empty list. " +
                                     "Reload the list and try again.");
         }
         ModelTrancheStruc retStruc = null;

         // The list must already be sorted by the struc's ordering, or BinarySearch can miss rows
         // that are present.
         int index = workList.BinarySearch(idToFind);
         if (index >= 0)
         {
            retStruc = workList[index];

         }
         else
         {
            retStruc = null;
         }

         return retStruc;
      }

      /// <summary>
      /// This is called when a row has been added to the list.
      /// </summary>
      /// <param name="sender"> who called this </param> 
      /// <param name="data"> the sqlStruc row data </param>
      protected override void ListAddEventHandler(Object sender,
                                                  ModelTrancheStruc data)
      {
         PhdDbEventArgs<ModelTrancheStruc> eventArgs = 
            new PhdDbEventArgs<ModelTrancheStruc>(data, "ModelTrancheList");

         // next fire the event after everything is done
         evMgr.Fire(ModelTrancheEvEnum.ModelTrancheListAdded, this, eventArgs);

         workList.ListDirty = true;
      }

      /// <summary>
      /// This is called when a row has been changed in the list.
      /// </summary>
      /// <param name="sender"> who called this </param> 
      /// <param name="data"> the sqlStruc row data </param>
      protected override void ListChangeEventHandler(Object sender,
                                                     ModelTrancheStruc data)
      {
         PhdDbEventArgs<ModelTrancheStruc> eventArgs = 
            new PhdDbEventArgs<ModelTrancheStruc>(data, "ModelTrancheList");

         // next fire the event after everything is done
         evMgr.Fire(ModelTrancheEvEnum.ModelTrancheListChanged, this, eventArgs);

         workList.ListDirty = true;
      }

      /// <summary>
      /// This is called when the row is deleted from the local list.
      /// </summary>
      /// <param name="sender"> who called this </param> 
      /// <param name="data"> the sqlStruc row data </param>
      protected override void ListDeleteEventHandler(Object sender,
                                                     ModelTrancheStruc data)
      {
         PhdDbEventArgs<ModelTrancheStruc> eventArgs = 
            new PhdDbEventArgs<ModelTrancheStruc>(data, "ModelTrancheList");

         // next fire the event after everything is done
         evMgr.Fire(ModelTrancheEvEnum.ModelTrancheListDeleted, this, eventArgs);

         workList.ListDirty = true;
      }


//-----------------------

      #endregion

//==============================================================================

      #region Private Methods

      /// <summary>
      /// This is used to create the table schema (kind of a faked a metadata).  
      /// </summary>
      protected void buildTableSchema()
      {
         createDataTable("ModelTranche");

         buildTableSchema("ModelTrancheId", "int", true);
         buildTableSchema("Label", "string");
         buildTableSchema("RowAction", "int"); //row action on row when doing updates
      }

//------------------------

      #endregion
   }
}
