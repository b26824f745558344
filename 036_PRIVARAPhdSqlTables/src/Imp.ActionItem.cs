/*
 * Loads rows of the Imp.ActionItem table into the base class's workList and writes changes back
 * through the shared PhdAdoClass command object. Reads follow one path: PrepRead sets the stored
 * procedure and id, the list is cleared, a connection is opened, and ReadRows resolves column
 * ordinals and then builds one struct per row. setAll saves the whole cached list while holding
 * lockObj. It sends every pending delete as one batched statement first, then upserts changed
 * rows, then inserted rows. The list event handlers fire ActionItem events and mark the list
 * dirty, and a change to Delete status queues the item for that batch delete.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
   /// <summary>
   /// There is one shared instance, exposed by ActionItemClassInstance, and
   /// ActionItemClassNewInstance builds a separate instance bound to a given dal label; both
   /// constructors run setupSqlStatements and create the lock object.
   /// </summary>
   public class ActionItemClass : phdSqlBaseTable<ActionItemStruc>
   {
      private static readonly ActionItemClass instance = new ActionItemClass();
      /// <summary>
      /// These hold column positions that PrimeOrdinals fills after each ExecuteReader, and
      /// fillWorkStruct reads by them, so they only fit the result set they were primed from.
      /// </summary>
      private int ActionItemIdPos;
      private int LabelPos;
      private int CodeIdPos;
      private int DescriptionPos;
      private int ActTypePos;
      private int CannedOnlyPos;
      /// <summary>
      /// Serializes setAll and setById on this instance; the read methods do not take it.
      /// </summary>
      private object lockObj;

      /// <summary>
      /// Created with (-1, -1) in setupSqlStatements; nothing else in this class reads it.
      /// </summary>
      public SequenceGenerator seqGenerator;

      public static ActionItemClass ActionItemClassInstance
      {
         get { return instance; }
      }

      public static ActionItemClass ActionItemClassNewInstance(string dalLabel)
      {
         return new ActionItemClass(dalLabel);
      }

      internal ActionItemClass()
      {
         setupSqlStatements();
         lockObj = new object();
      }

      internal ActionItemClass(string dalLabel)
         : base(dalLabel)
      {
         setupSqlStatements();
         lockObj = new object();
      }
     
      /// <summary>
      /// Passes id 0 to readActionItem and clears the list before reading. It returns workList
      /// itself, so the caller holds the same list that the next read clears and refills. Any
      /// failure is wrapped with a table-specific message.
      /// </summary>
      public override phdBaseListCl<ActionItemStruc> getAll()
      {
         bool opened = false;
         PrepRead(0);
         Clear();
         try
         {
            opened = base.OpenConn(false);
            ReadRows();
         }
         catch (Exception ex)
         {
            string msg = "Unable to read the Imp.ActionItem table.";
            throw new Exception(msg, ex);
         }
         finally
         {
            base.CloseConn(opened, false);
         }
         return workList;
   }

      /// <summary>
      /// Works like getAll, but sends struc.ActionItemId as the procedure's id parameter.
      /// </summary>
      public override phdBaseListCl<ActionItemStruc> getByPk(ActionItemStruc struc)
      {
         bool opened = false;
         PrepRead(struc.ActionItemId);
         Clear();

         try
         {
            opened = base.OpenConn(false);
            ReadRows();
         }
         catch (Exception ex)
         {
            string msg = "Unable to read the Imp.ActionItem table.";
            throw new Exception(msg, ex);
         }
         finally
         {
            base.CloseConn(opened, false);
         }
         return workList;
      }

      /// <summary>
      /// Returns true as soon as one row with the same label exists. When checking a record already
      /// stored, that includes the record itself. It replaces whatever command and parameters
      /// PhdAdoClass held, and opens and closes the connection directly rather than through
      /// OpenConn and CloseConn.
      /// </summary>
      public bool IsLabelDuplicate(ActionItemStruc struc)
      {
         bool duplicate = false;
         base.PhdAdoClass.clearParameters();
         base.PhdAdoClass.AddInputParameter("InLabel", struc.Label);
         base.PhdAdoClass.CmdText = "select label from PhdRules.imp.ActionItem where (Label = @inLabel);";
         base.PhdAdoClass.CmdType = CommandType.Text;

         try
         {
            base.PhdAdoClass.openConnection();
            base.PhdAdoClass.ExecuteReader();
            if (base.PhdAdoClass.Read())
            {
               duplicate = true;
            }
         }
         catch(Exception ex)
         {
            string msg = "Attempt to check for duplicate labels failed";
            throw new Exception(msg,ex);
         }
         finally
         {
            base.PhdAdoClass.closeConnection();
         }
         return duplicate;
      }

      /// <summary>
      /// Order matters: DeleteByPk runs first and removes Delete rows from workList, so the two
      /// loops only see rows that remain, and all Change rows are saved before any Insert rows.
      /// Rows in Clean status are skipped.
      /// </summary>
      public override void setAll()
      {
         ActionItemStruc wStruct = new ActionItemStruc();
         bool opened = false;
         lock (this.lockObj)
         {
            try
            {
               opened = base.OpenConn(true);
               DeleteByPk();

               //not deleted... update or insert
               for (int i = 0; i < base.workList.Count; i++)
               {
                  wStruct = workList[i];
                  if (wStruct.Status == RecordStatus.Change) SetRow(ref wStruct);
               }

               for (int i = 0; i < base.workList.Count; i++)
               {
                  wStruct = workList[i];
                  if (wStruct.Status == RecordStatus.Insert) SetRow(ref wStruct);
               }
            }
            catch (Exception ex)
            {
               // Flags the failure on the shared ADO object before the finally block closes the
               // connection. Only the message is rethrown, so the original exception type and
               // stack are not carried along.
               PhdAdoClass.TransactionError = true;
               throw new Exception(ex.Message);
            }
            finally
            {
               CloseConn(opened, true);
            }
         }
      }

      /// <summary>
      /// Saves a single struct that need not be in workList, using the same lock and connection
      /// handling as setAll. It returns the struct marked Clean after an upsert, and for an insert
      /// it carries the value assigned in SetRow.
      /// </summary>
      public ActionItemStruc setById(ActionItemStruc struc)
      {
         bool opened = false;
         lock (this.lockObj)
         {
            try
            {
               opened = base.OpenConn(true);
               SetRow(ref struc);
            }
            catch (Exception ex)
            {
               PhdAdoClass.TransactionError = true;
               throw new Exception(ex.Message);
            }
            finally
            {
               CloseConn(opened, true);
            }
         }
         return struc;
      }

      /// <summary>
      /// Gathers ids from DeletedList and from rows marked Delete into one comma-separated string.
      /// For example, deleted ids 4 and 9 plus a Delete-marked row 12 give "4, 9, 12". That string
      /// is split by dbo.DelimitedSplit and joined to the table in a single delete.
      /// </summary>
      private void DeleteByPk()
      {
         System.Text.StringBuilder idStr = new System.Text.StringBuilder();

         for (int j = 0; j < workList.DeletedList.Count; j++)
         {
            if (idStr.Length > 0) idStr.Append(", ");
            idStr.Append(workList.DeletedList[j].ActionItemId.ToString());
         }

         // Walks backwards so that RemoveAt does not shift rows that have not been visited yet.
         for (int i = workList.Count - 1; i >= 0; i--)
         {
            if (workList[i].Status != RecordStatus.Delete) continue;
            if (idStr.Length > 0) idStr.Append(", ");
            idStr.Append(workList[i].ActionItemId.ToString());
            workList.RemoveAt(i);
         }

         if (idStr.Length > 0)
         {
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.CmdType = CommandType.Text;
            base.PhdAdoClass.AddInputParameter("idStr", idStr.ToString());
            base.PhdAdoClass.CmdText = "delete from PhdRules.Imp.ActionItem\r\n" +
                                          "          from PhdRules.Imp.ActionItem t \r\n" +
                                          "          inner join dbo.DelimitedSplit(@idStr, ',') ds on \r\n" +
                                            "            ds.Item = t.ActionItemId; ";
            base.PhdAdoClass.ExecuteNonQuery();
         }

         // Cleared even when no delete was sent, so the same ids are never queued twice.
         workList.DeletedList.Clear();
      }

      /// <summary>
      /// Rows in Clean status fall through and nothing is done.
      /// </summary>
      private void SetRow(ref ActionItemStruc struc)
      {
         switch (struc.Status)
         {
            case RecordStatus.Insert:
               // For an insert, the value returned by ExecuteNonQueryOut, which is given the index
               // of the outAutoId output, becomes the struct's id.
               struc.ActionItemId = UpsertTable(ref struc, base.PhdAdoClass);
            break;

            case RecordStatus.Change:
               UpsertTable(ref struc, base.PhdAdoClass);
            break;

            case RecordStatus.Delete:
               deleteByPk(struc);
            break;
         }
      }

      private void deleteByPk(ActionItemStruc struc)
      {
         base.PhdAdoClass.clearParameters();
         base.PhdAdoClass.AddInputParameter("inActionItemId", struc.ActionItemId);
         base.PhdAdoClass.CmdType = CommandType.Text;
         base.PhdAdoClass.CmdText = "delete from PhdRules.Imp.ActionItem where (ActionItemId = @inActionItemId);";

         try
         {
            base.PhdAdoClass.ExecuteNonQuery();
         }
         catch (Exception ex)
         {
            throw new Exception(ex.Message);
         }
      }

      /// <summary>
      /// The output parameter must stay last, because UpsertTable passes Count-1 as its index: six
      /// inputs plus the output give Count 7 and index 6.
      /// </summary>
      private void SetupUpdate(ActionItemStruc struc, IPhdAdo phdAdo)
      {
         phdAdo.clearParameters();
         phdAdo.AddInputParameter("inActionItemId", struc.ActionItemId);
         phdAdo.AddInputParameter("inLabel", struc.Label);
         phdAdo.AddInputParameter("inCodeId", struc.CodeId);
         phdAdo.AddInputParameter("inDescription", struc.Description);
         phdAdo.AddInputParameter("inActType", struc.ActType);
         phdAdo.AddInputParameter("inCannedOnly", struc.CannedOnly);
         phdAdo.AddOutputParameter<int>("outAutoId");
      }

      private int UpsertTable(ref ActionItemStruc struc, IPhdAdo phdAdo)
      {
         int rows = 0;
         this.SetupUpdate(struc, phdAdo);
         rows = phdAdo.ExecuteNonQueryOut("PhdRules.Imp.upsert_ActionItem", CommandType.StoredProcedure, phdAdo.Command.Parameters.Count-1);
         // This line is only reached if the call returned, so a failed upsert leaves the row's
         // status unchanged.
         struc.Status = RecordStatus.Clean;
         return rows;
      }

      private void PrepRead(int id = 0)
      {
         base.PhdAdoClass.clearParameters();
         base.PhdAdoClass.AddInputParameter("inId", id);
         base.PhdAdoClass.CmdType = CommandType.StoredProcedure;
         base.PhdAdoClass.CmdText = "phdRules.imp.readActionItem";
      }

      /// <summary>
      /// Ordinals are primed after ExecuteReader because they come from the open reader.
      /// </summary>
      private void ReadRows()
      {
         base.PhdAdoClass.ExecuteReader();
         PrimeOrdinals();

         while (base.PhdAdoClass.Read())
         {
            fillWorkStruct();
            base.workList.AddFromRead(base.workStruct);
         }
      }

      /// <summary>
      /// Builds a new struct for every row so that each list entry is a distinct object. String
      /// columns are trimmed of padding.
      /// </summary>
      protected override void fillWorkStruct()
      {
         base.workStruct = new ActionItemStruc();

         this.workStruct.ActionItemId = base.PhdAdoClass.GetInt32(ActionItemIdPos);
         this.workStruct.Label = base.PhdAdoClass.GetString(LabelPos).Trim();
         this.workStruct.CodeId = base.PhdAdoClass.GetInt32(CodeIdPos);
         this.workStruct.Description = base.PhdAdoClass.GetString(DescriptionPos).Trim();
         this.workStruct.ActType = base.PhdAdoClass.GetInt32(ActTypePos);
         this.workStruct.CannedOnly = base.PhdAdoClass.GetBoolean(CannedOnlyPos);
      }

      private void PrimeOrdinals()
      {
         ActionItemIdPos = base.PhdAdoClass.GetOrdinal("ActionItemId");
         LabelPos = base.PhdAdoClass.GetOrdinal("Label");
         CodeIdPos = base.PhdAdoClass.GetOrdinal("CodeId");
         DescriptionPos = base.PhdAdoClass.GetOrdinal("Description");
         ActTypePos = base.PhdAdoClass.GetOrdinal("ActType");
         CannedOnlyPos = base.PhdAdoClass.GetOrdinal("CannedOnly");
      }

      /// <summary>
      /// Called from both constructors, and must run before any read, because it sets TableName and
      /// the data table schema.
      /// </summary>
      private void setupSqlStatements()
      {
         base.TableName = "ActionItem";
         this.buildTableSchema();
         this.seqGenerator = new SequenceGenerator(-1, -1);
      }

      /// <summary>
      /// BinarySearch only works if workList is sorted in the order ActionItemStruc compares by. A
      /// miss (negative position) returns a new cleared struct instead of null, and an empty list
      /// throws.
      /// </summary>
      public override ActionItemStruc findByLabel(ActionItemStruc idToFind)
      {
         ActionItemStruc struc = null;

         if (workList.Count <= 0) throw new Exception("Attempt to locate a record with an empty list. Reload the list and try again.");

         int pos = workList.BinarySearch(idToFind);
         if (pos >= 0)
         {
            struc = workList[pos];
         }
         else
         {
            struc = new ActionItemStruc();
            struc.Clear();
         }

         return struc;
      }


      protected override void ListAddEventHandler(object sender, ActionItemStruc data)
      {
         PhdDbEventArgs<ActionItemStruc> evArgs = new PhdDbEventArgs<ActionItemStruc>(data, "ActionItemList");
         evMgr.Fire<ActionItemEvEnum, PhdDbEventArgs<ActionItemStruc>>(ActionItemEvEnum.ActionItemListAdded, this, evArgs);
         workList.ListDirty = true;
      }

      protected override void ListChangeEventHandler(object sender, ActionItemStruc data)
      {
         PhdDbEventArgs<ActionItemStruc> evArgs = new PhdDbEventArgs<ActionItemStruc>(data, "ActionItemList");
         evMgr.Fire<ActionItemEvEnum, PhdDbEventArgs<ActionItemStruc>>(ActionItemEvEnum.ActionItemListChanged, this, evArgs);
         // Copies the item into the deleted list, where DeleteByPk will pick it up on the next
         // setAll.
         if (data.Status == RecordStatus.Delete) base.WorkList.saveToDeleted(data);
         workList.ListDirty = true;
      }

      protected override void ListDeleteEventHandler(object sender, ActionItemStruc data)
      {
         PhdDbEventArgs<ActionItemStruc> evArgs = new PhdDbEventArgs<ActionItemStruc>(data, "ActionItemList");
         evMgr.Fire<ActionItemEvEnum, PhdDbEventArgs<ActionItemStruc>>(ActionItemEvEnum.ActionItemListDeleted, this, evArgs);
         workList.ListDirty = true;
      }

      /// <summary>
      /// Mirrors the six fields plus a RowAction column. ActionItemId is the only column given true
      /// as the third argument.
      /// </summary>
      protected void buildTableSchema()
      {
         createDataTable("ActionItem");
         buildTableSchema("ActionItemId", "int", true);
         buildTableSchema("Label", "string");
         buildTableSchema("CodeId", "int");
         buildTableSchema("Description", "string");
         buildTableSchema("ActType", "int");
         buildTableSchema("CannedOnly", "bool");
         buildTableSchema("RowAction", "int");
      }

   }
}
