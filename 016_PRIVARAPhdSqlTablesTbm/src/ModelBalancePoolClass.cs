/*
 * Reads and writes rows of Model.BalancePool through a workList cache held by the base table
 * class, keyed for lookup by cash template id and label. getAll loads every row or one template's
 * rows. getByLabel serves a single record from the cache and reads the database on a miss. The
 * setters write through model stored procedures with the current user's scenario id, and setAll
 * works in three passes under lockObj: the batch delete, then changed rows, then inserted rows.
 * Values are read by fixed column position, so fillWorkStruct depends on the column order in
 * selectSqlCode.
 */
using System;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.PhdSql.Tables.Tbm {
   public class ModelBalancePoolClass : phdSqlBaseTable<ModelBalancePoolStruc> {

      private static readonly ModelBalancePoolClass instance = new ModelBalancePoolClass();
      public static ModelBalancePoolClass ModelBalancePoolClassInstance { get { return instance; } }


      public static ModelBalancePoolClass ModelBalancePoolClassNewInstance(string dalLabel) {
         return (new ModelBalancePoolClass(dalLabel));
      }



      /// <summary>
      /// Column order here is the order fillWorkStruct reads by index: id 0, Label 1,
      /// MonthsPerPeriod 2, NumberOfPeriods 3, ModelCashTemplateId 4; changing one means changing
      /// the other.
      /// </summary>
      private string selectSqlCode =
               "select mbp.ModelBalancePoolId, mbp.Label, mbp.MonthsPerPeriod, mbp.NumberOfPeriods, " +
                      "mbp.ModelCashTemplateId " +
               "from Model.[BalancePool] mbp ";
      /// <summary>
      /// Taken only by setAll and setById; the read methods run without it.
      /// </summary>
      private object lockObj;


      // A null constructor is part of the ModelBalancePoolClassInstance static definition
      internal ModelBalancePoolClass()
         : base() {
         setupSqlStatements();
         lockObj = new object();
      }


      internal ModelBalancePoolClass(string dalLabel)
         : base(dalLabel) {
         setupSqlStatements();
         lockObj = new object();
      }
      /// <summary>
      /// Takes the no-label branch of PrepRead, so every row is read in SQL order by template and
      /// label; the list is not sorted with Compare afterwards.
      /// </summary>
      public override phdBaseListCl<ModelBalancePoolStruc> getAll() {
         bool result = false;

         PrepRead();
         Clear();
         try {
            result = OpenConn();
            ReadRows();
         }
         catch (PhdDbException dbe) {
            // Only PhdDbException is wrapped; other exception types pass through unchanged.
            throw (new Exception("Unable to read the Model.BalancePool table.", dbe));
         }
         finally {
            CloseConn(result);
         }

         return (workList);
      }

      /// <summary>
      /// Looks up one record by template id and label, the two fields Compare uses, so the binary
      /// search holds only while workList is in Compare order.
      /// </summary>
      public ModelBalancePoolStruc getByLabel(ModelBalancePoolStruc struc) {
         ModelBalancePoolStruc result = new ModelBalancePoolStruc();
         bool ok = false;
         result.Label = struc.Label;
         result.ModelCashTemplateId = struc.ModelCashTemplateId;
         // The probe holds just the two key fields; a non-negative index is a cache hit, and the
         // cached record itself is returned.
         int index = workList.BinarySearch(result);
         if (index >= 0)
            result = workList[index];
         else {
            // On a miss, rows for this label and template are read and added to the existing cache
            // without replacing it, then sorted so the second search can find them; an empty Label
            // takes PrepRead's other branch and reads the whole table.
            PrepRead(struc.Label, struc.ModelCashTemplateId);
            try {
               ok = OpenConn();
               ReadRows();
            }
            catch (PhdDbException dbe) {
               throw (new Exception("Unable to read the ModelBalancePool table.", dbe));
            }
            finally {
               CloseConn(ok);
            }
            workList.Sort();
            result.Label = struc.Label;
            result.ModelCashTemplateId = struc.ModelCashTemplateId;
            index = workList.BinarySearch(result);
            // If the record is still not found, the probe is cleared, so callers get
            // ModelBalancePoolId -1 and ModelCashTemplateId -5 as the not-found record.
            if (index >= 0)
               result = workList[index];
            else
               result.Clear();
         }
         return (result);
      }


      /// <summary>
      /// Replaces the cache with the rows for one cash template. These rows are sorted after the
      /// read, so getByLabel can search them.
      /// </summary>
      public virtual phdBaseListCl<ModelBalancePoolStruc> getAll(int modelCashTemplateId) {
         bool result = false;

         PrepRead(modelCashTemplateId);
         Clear();
         try {
            result = OpenConn();
            ReadRows();
            workList.Sort();
         }
         catch (PhdDbException dbe) {
            throw (new Exception("Unable to read the Model.BalancePool table.", dbe));
         }
         finally {
            CloseConn(result);
         }

         return (workList);
      }

      public override void setAll() {
         ModelBalancePoolStruc ru = new ModelBalancePoolStruc();
         bool ok = false;

         lock (lockObj) {
            try {
               // ok stays false if OpenConn throws, and CloseConn receives that value in finally.
               ok = OpenConn();
               // Deletes go first and remove Delete rows from workList, so the two loops below see
               // only Change, Insert or Clean records.
               DeleteByPk();

               // Changed rows are written before inserted rows; e.g. with rows [Insert A, Change
               // B], B is written in this loop and A in the next.
               for (int i = 0; i < workList.Count; i++) {
                  ru = workList[i];
                  if (ru.Status == RecordStatus.Change)
                     UpsertTable(ref ru, PhdAdoClass);
               }

               for (int i = 0; i < workList.Count; i++) {
                  ru = workList[i];
                  // ru refers to the list's own element, so the new id from the output parameter
                  // and the Clean status set by UpsertTable both land in workList.
                  if (ru.Status == RecordStatus.Insert)
                     ru.ModelBalancePoolId = UpsertTable(ref ru, PhdAdoClass);
               }  // End of For i
            }
            catch (PhdDbException dbe) {
               // Only PhdDbException sets TransactionError; other exception types leave through
               // finally without setting it.
               PhdAdoClass.TransactionError = true;
               throw new PhdDbException(dbe.Message);
            }
            finally {
               CloseConn(ok);
            }
         }
      }

      /// <summary>
      /// Collects ids from DeletedList and from Delete-status rows, removing those rows from
      /// workList in a backward walk, and sends them as one comma-separated string with the
      /// scenario id; e.g. ids 3 and 8 go as "3, 8".
      /// </summary>
      private void DeleteByPk() {
         StringBuilder sb = new StringBuilder();

         for (int i = 0; i < workList.DeletedList.Count; i++) {
            if (sb.Length > 0)
               sb.Append(", ");
            sb.Append(workList.DeletedList[i].ModelBalancePoolId.ToString());
         }

         for (int i = (workList.Count - 1); i >= 0; i--) {
            if (workList[i].Status == RecordStatus.Delete) {
               if (sb.Length > 0)
                  sb.Append(", ");
               sb.Append(workList[i].ModelBalancePoolId.ToString());
               workList.RemoveAt(i);
            }
         }

         if (sb.Length > 0) {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            PhdAdoClass.AddInputParameter("inBalancePoolIds", sb.ToString());
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "model.delete_balancePool";
            PhdAdoClass.ExecuteNonQuery();
         }
      }


      /// <summary>
      /// Writes one record straight to the database without touching workList; after an insert, the
      /// returned record carries the new id and the Clean status.
      /// </summary>
      public ModelBalancePoolStruc setById(ModelBalancePoolStruc struc) {
         bool result = false;

         lock (lockObj) {
            try {
               result = OpenConn();

               switch (struc.Status) {
                  case RecordStatus.Insert:
                     struc.ModelBalancePoolId = UpsertTable(ref struc, PhdAdoClass);
                     break;

                  case RecordStatus.Change:
                     UpsertTable(ref struc, PhdAdoClass);
                     break;

                  case RecordStatus.Delete:
                     // Goes to the single-row deleteByPk, which calls the same procedure as the
                     // batch delete.
                     deleteByPk(struc);
                     break;

                  default:
                     break;
               }

            }
            catch (Exception exc) {
               PhdAdoClass.TransactionError = true;
               throw new Exception(exc.Message);
            }
            finally {
               CloseConn(result);
            }
         }
         return (struc);
      }

      /// <summary>
      /// Sends one id in the comma-separated format the batch delete uses, so the procedure
      /// receives a one-item list such as "12".
      /// </summary>
      private void deleteByPk(ModelBalancePoolStruc struc) {
         StringBuilder sb = new StringBuilder();

         sb.Append(struc.ModelBalancePoolId.ToString());

         if (sb.Length > 0) {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            PhdAdoClass.AddInputParameter("inBalancePoolIds", sb.ToString());
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "model.delete_balancePool";
            PhdAdoClass.ExecuteNonQuery();
         }
      }

      private void SetupUpdate(ModelBalancePoolStruc struc, IPhdAdo phdAdo) {
         phdAdo.clearParameters();

         // Every write is tied to the current user's scenario id, read from CurrentUserClass when
         // the call is made.
         phdAdo.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
         phdAdo.AddInputParameter("inModelBalancePoolId", struc.ModelBalancePoolId);
         phdAdo.AddInputParameter("inLabel", struc.Label);
         phdAdo.AddInputParameter("inMonthsPerPeriod", struc.MonthsPerPeriod);
         phdAdo.AddInputParameter("inNumberOfPeriods", struc.NumberOfPeriods);
         phdAdo.AddInputParameter("inModelCashTemplateId", struc.ModelCashTemplateId);
         // Added last, so its index is Parameters.Count - 1, which UpsertTable passes to
         // ExecuteNonQueryOut.
         phdAdo.AddOutputParameter<int>("outAutoId");
      }


      private int UpsertTable(ref ModelBalancePoolStruc struc, IPhdAdo phdAdo) {
         int result = 0;

         SetupUpdate(struc, phdAdo);

         // The returned value becomes the id on insert and is ignored on change; Status turns
         // Clean only when this call does not throw.
         result = phdAdo.ExecuteNonQueryOut("model.upsert_BalanacePool", CommandType.StoredProcedure,
                                              phdAdo.Command.Parameters.Count - 1);

         struc.Status = RecordStatus.Clean;

         return (result);
      }



      /// <summary>
      /// With the default empty label the whole table is selected; any other label filters on both
      /// label and template id, and templateId defaults to 0.
      /// </summary>
      private void PrepRead(string inLabel="", int templateId=0) {
          PhdAdoClass.clearParameters ();
          PhdAdoClass.CmdType = CommandType.Text;
          if (inLabel != string.Empty) {
              PhdAdoClass.CmdText = selectSqlCode +
                               " where mbp.ModelCashTemplateId = @inTemplateId and \r\n" +
                               "                  mbp.Label = @inLabel\r\n" +
                               "            order by mbp.ModelCashTemplateId, mbp.Label;";
              PhdAdoClass.AddInputParameter("inLabel", inLabel);

              PhdAdoClass.AddInputParameter("intemplateId", templateId);

          }
          else {
              PhdAdoClass.CmdText = selectSqlCode + " order by mbp.ModelCashTemplateId, mbp.Label";
          }
      }


      /// <summary>
      /// Used by getAll(int) to select all rows of one cash template with no SQL ordering; getAll
      /// sorts them afterwards.
      /// </summary>
      private void PrepRead(int id) {
         PhdAdoClass.clearParameters();
         PhdAdoClass.CmdType = CommandType.Text;
         PhdAdoClass.CmdText = selectSqlCode + " where mbp.ModelCashTemplateId = @inMcId;";
         PhdAdoClass.AddInputParameter("inMcId", id);
      }



      /// <summary>
      /// Rows are added with AddFromRead and the list is not cleared here, so each caller decides
      /// whether the read rows replace the cache or join it.
      /// </summary>
      private void ReadRows() {

         PhdAdoClass.ExecuteReader();
         while (PhdAdoClass.Read()) {
            fillWorkStruct();
            workList.AddFromRead(workStruct);
         }

      }


      protected override void fillWorkStruct() {
         workStruct = new ModelBalancePoolStruc();
         workStruct.ModelBalancePoolId = PhdAdoClass.GetInt32(0);
         // Trim removes surrounding spaces, so stored padding takes no part in Compare or Equals.
         workStruct.Label = PhdAdoClass.GetString(1).Trim();
         workStruct.MonthsPerPeriod = PhdAdoClass.GetInt32(2);
         workStruct.NumberOfPeriods = PhdAdoClass.GetInt32(3);
         workStruct.ModelCashTemplateId = PhdAdoClass.GetInt32(4);
      }

      /// <summary>
      /// No SQL is built here; selectSqlCode and the stored procedure names are fixed in this
      /// class.
      /// </summary>
      private void setupSqlStatements() {
         this.TableName = "BalancePool";

         buildTableSchema();
         seqGenerator = new SequenceGenerator(-1, -1);
      }


      public SequenceGenerator seqGenerator;

      #region -=< Event handlers >=-

      /// <summary>
      /// Each of the three handlers fires its ModelBalancePoolEvEnum event with the record and the
      /// list name, then marks the list dirty.
      /// </summary>
      protected override void ListAddEventHandler(Object sender, ModelBalancePoolStruc data) {
         PhdDbEventArgs<ModelBalancePoolStruc> ea = new PhdDbEventArgs<ModelBalancePoolStruc>(data, "ModelBalancePoolList");
         evMgr.Fire(ModelBalancePoolEvEnum.ModelBalancePoolListAdded, this, ea);
         workList.ListDirty = true;
      }


      protected override void ListChangeEventHandler(Object sender, ModelBalancePoolStruc data) {
         PhdDbEventArgs<ModelBalancePoolStruc> ea = new PhdDbEventArgs<ModelBalancePoolStruc>(data, "ModelBalancePoolList");
         evMgr.Fire(ModelBalancePoolEvEnum.ModelBalancePoolListChanged, this, ea);

         // A record switched to Delete status is passed to saveToDeleted here, and DeleteByPk
         // later reads it from DeletedList.
         if (data.Status == RecordStatus.Delete)
            WorkList.saveToDeleted(data);

         workList.ListDirty = true;
      }


      protected override void ListDeleteEventHandler(Object sender, ModelBalancePoolStruc data) {
         PhdDbEventArgs<ModelBalancePoolStruc> ea = new PhdDbEventArgs<ModelBalancePoolStruc>(data, "ModelBalancePoolList");
         evMgr.Fire(ModelBalancePoolEvEnum.ModelBalancePoolListDeleted, this, ea);
         workList.ListDirty = true;
      }


      #endregion


      #region -=< Table Schema >=-

      protected void buildTableSchema() {
         // The DataTable is named ModelBalancePool rather than the TableName BalancePool;
         // RowAction is an extra column with no matching record field.
         createDataTable("ModelBalancePool");

         buildTableSchema("ModelBalancePoolId",      "int", true);
         buildTableSchema("Label",                   "string");
         buildTableSchema("MonthsPerPeriod",         "int");
         buildTableSchema("NumberOfPeriods",         "int");
         buildTableSchema("ModelCashTemplateId",     "int");
         buildTableSchema("RowAction",               "int");
      }
      #endregion

   } // End of ModelBalancePoolClass
}
