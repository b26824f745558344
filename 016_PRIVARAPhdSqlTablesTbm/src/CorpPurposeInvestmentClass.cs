/*
 * Reads and writes rows of the corp.PurposeInvestment table through a workList cache held by the
 * base table class. Reads set up the command on PhdAdoClass with PrepRead. doTheRead then clears
 * the cache and refills it row by row through ReadRows and fillWorkStruct. Writes go through
 * setAll for the whole cache or setById for one record; both open a connection under lockObj, and
 * SetRow chooses insert, update or delete from each record's Status. The list event handlers
 * collect deleted records, and setAll sends them in one batch delete before any upsert.
 */
using System;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.PhdSql.Tables.Tbm {
   public class CorpPurposeInvestmentClass : phdSqlBaseTable<CorpPurposeInvestmentStruc> {

      /// <summary>
      /// Shared instance built through the parameterless constructor;
      /// CorpPurposeInvestmentClassNewInstance builds separate instances bound to a named dalLabel.
      /// </summary>
      private static readonly CorpPurposeInvestmentClass instance = 
                              new CorpPurposeInvestmentClass();

      /// <summary>
      /// Serialises doTheRead, setAll and setById on one instance, which all use the single
      /// PhdAdoClass command and workList; the PrepRead call in getAll and getByPk runs before this
      /// lock is taken.
      /// </summary>
      private object lockObj;

      public static CorpPurposeInvestmentClass CorpPurposeInvestmentClassInstance {
          get { return instance; }
      }

      public static CorpPurposeInvestmentClass CorpPurposeInvestmentClassNewInstance(string dalLabel)
    { return (new CorpPurposeInvestmentClass(dalLabel)); }


      /// <summary>
      /// Unlike the other two constructors, this one runs neither setupSqlStatements nor the
      /// lockObj assignment, so TableName, the SQL text and lockObj stay unset on such an instance.
      /// </summary>
      public CorpPurposeInvestmentClass(int iVal) : base() { }

      internal CorpPurposeInvestmentClass() : base() {
         setupSqlStatements();
         lockObj = new object();
      }


      internal CorpPurposeInvestmentClass(string dalLabel) : base(dalLabel){
         setupSqlStatements();
         lockObj = new object();
      }
      /// <summary>
      /// Returns the instance's own cache rather than a copy, so the next getAll or getByPk on this
      /// instance rebuilds the list the caller holds.
      /// </summary>
      public override phdBaseListCl<CorpPurposeInvestmentStruc> getAll() {

            PrepRead();
            doTheRead();

            return (workList);
      }

      /// <summary>
      /// Only PurposeInvestmentId of struc is used; the returned list holds the rows whose id
      /// matches, or is empty when none do.
      /// </summary>
      public override phdBaseListCl<CorpPurposeInvestmentStruc> getByPk(CorpPurposeInvestmentStruc struc) {

            PrepRead(struc.PurposeInvestmentId);
            doTheRead();

            return (workList);
      }



      /// <summary>
      /// Builds a key-only record for getByPk: after Clear, only the id is set, so
      /// primePkFields(12) gives a record whose PurposeInvestmentId is 12.
      /// </summary>
      public CorpPurposeInvestmentStruc primePkFields(int inPurposeInvestmentId) {
         CorpPurposeInvestmentStruc row = new CorpPurposeInvestmentStruc();
         row.Clear();
         row.PurposeInvestmentId = inPurposeInvestmentId;

         return (row);
      }


      

      public override void setAll() {
         CorpPurposeInvestmentStruc row = new CorpPurposeInvestmentStruc();
         bool ok = false;

         lock (lockObj) {
            try {
               // ok stays false if OpenConn throws, and CloseConn receives that value in finally.
               ok = OpenConn(true);

               DeleteByPk();         // see comment for DeleteByPk method

               // DeleteByPk has already removed every Delete-status record from workList, so this
               // loop sends only inserts and changes; each row is stored back into the list
               // because SetRow may have changed its id and Status.
               for (int i = 0; i < workList.Count; i++) {
                  row = workList[i];
                  SetRow(ref row);
                  workList[i] = row;
               }
            }
            catch (Exception exc) {
               // Marks the shared transaction as failed before rethrowing; the new exception
               // carries the original message.
               PhdAdoClass.TransactionError = true;
               throw new Exception(exc.Message);
            }
            finally {
               CloseConn(ok, true);
            }
         }
      }


      /// <summary>
      ///   setById is called when the Add, Change or Delete button on the "thin" screen is pressed.
      /// </summary>
      public override CorpPurposeInvestmentStruc setById(CorpPurposeInvestmentStruc struc) {
         // Writes one record straight to the database without touching workList or its
         // DeletedList; after an insert or change the returned record carries the new id or the
         // Clean status.
         bool result = false;

         lock (lockObj) {
            try {
               result = OpenConn(true);
               SetRow(ref struc);
            }
            catch (Exception exc) {
               PhdAdoClass.TransactionError = true;
               throw new Exception(exc.Message);
            }
            finally {
               CloseConn(result, true);
            }
         }

         return (struc);
      }

      /// <summary>
      /// Insert stores the id returned by the upsert procedure, Change discards that value, Delete
      /// removes the row by key, and Clean or any other status writes nothing.
      /// </summary>
      private void SetRow(ref CorpPurposeInvestmentStruc struc) {

            switch (struc.Status) {
                case RecordStatus.Insert:
                    struc.PurposeInvestmentId = UpsertTable(ref struc, PhdAdoClass);
                    break;

                case RecordStatus.Change:
                    UpsertTable(ref struc, PhdAdoClass);
                    break;

                case RecordStatus.Delete:
                    DeleteByPk(struc);
                    break;

                default:
                    break;
            }
      }


      /// <summary>
      /// Single-row delete for a Delete record that reaches SetRow, which happens through setById
      /// because setAll strips those records first.
      /// </summary>
      private void DeleteByPk(CorpPurposeInvestmentStruc struc) {
         PhdAdoClass.clearParameters();

         PhdAdoClass.AddInputParameter("inId", struc.PurposeInvestmentId);
         PhdAdoClass.CmdType = CommandType.Text;
         PhdAdoClass.CmdText = "delete from corp.PurposeInvestment where PurposeInvestmentId = @inId; ";
            PhdAdoClass.ExecuteNonQuery();
      }

      // This method will always be called as part of the setAll method.
      // The current setById no longer builds the deleted list.
      // Build the IN clause through a StringBuilder to avoid multiple concatenation of the IN clause.
      private void DeleteByPk() {
            StringBuilder sb = new StringBuilder();

            // Ids come first from DeletedList and then from rows still in workList with Delete
            // status; e.g. DeletedList ids 4 and 9 plus a Delete row with id 7 give "4, 9, 7".
            for (int i = 0; i < workList.DeletedList.Count; i++) {
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append(workList.DeletedList[i].PurposeInvestmentId.ToString());
            }

            // Walks backwards so that RemoveAt does not shift the indices still to be visited.
            for (int i = (workList.Count - 1); i >= 0; i--) {
                if (workList[i].Status == RecordStatus.Delete) {
                    if (sb.Length > 0)
                        sb.Append(", ");
                    sb.Append(workList[i].PurposeInvestmentId.ToString());
                    workList.RemoveAt(i);
                }
            }

            // An empty builder means there is nothing to delete, so no statement is sent.
            if (sb.Length > 0) {
                PhdAdoClass.clearParameters();

                PhdAdoClass.CmdType = CommandType.Text;
                PhdAdoClass.CmdText = "delete from Corp.PurposeInvestment where PurposeInvestmentId in (" +
                                       sb.ToString() + ");";
                PhdAdoClass.ExecuteNonQuery();
            }
            // Cleared after the delete so the same ids are not sent again on the next setAll.
            workList.DeletedList.Clear();
      }

      // The phdAdo parameter is required for use by the merge operations.
      private void SetupUpdate(CorpPurposeInvestmentStruc struc, IPhdAdo phdAdo) {

            // Parameters are cleared first because phdAdo still holds those of the previous
            // command.
            phdAdo.clearParameters();

            phdAdo.AddInputParameter("inPurposeInvestmentId", struc.PurposeInvestmentId);
            phdAdo.AddInputParameter("inModelCashTemplateId", struc.ModelCashTemplateId);
            phdAdo.AddInputParameter("inInvestmentCatId", struc.InvestmentCatId);
            // Added last, so its index is Parameters.Count - 1, which is the index UpsertTable
            // passes to ExecuteNonQueryOut.
            phdAdo.AddOutputParameter<int>("outAutoId");
      }


      // The phdAdo parameter is required for use by the merge operations.
      private int UpsertTable(ref CorpPurposeInvestmentStruc struc, IPhdAdo phdAdo) {
            int result = 0;

            SetupUpdate(struc, phdAdo);
            // The returned value becomes the new id for inserts; Status turns Clean only when this
            // call returns without throwing.
            result = phdAdo.ExecuteNonQueryOut("corp.Upsert_PurposeInvestment", CommandType.StoredProcedure,
                                                     PhdAdoClass.Command.Parameters.Count - 1);
            struc.Status = RecordStatus.Clean;

            return (result);
      }


      private void PrepRead(){
         PhdAdoClass.clearParameters();

         PhdAdoClass.CmdType = CommandType.Text;
         PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " order by cpi.PurposeInvestmentId; ";
      }

      private void PrepRead(int inId) {
         PhdAdoClass.clearParameters();
         PhdAdoClass.AddInputParameter("inId", inId);

         PhdAdoClass.CmdType = CommandType.Text;
         // Filters on the key through the @inId parameter added above.
         PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " where cpi.PurposeInvestmentId = @inId; ";
      }



      private void ReadRows() {

            // PrimeOrdinals runs after ExecuteReader and before the first row, because
            // fillWorkStruct reads by the positions it stores.
            PhdAdoClass.ExecuteReader();
            PrimeOrdinals();
            while (PhdAdoClass.Read()) {
                fillWorkStruct();
                workList.Add(workStruct);
            }
      }


      protected override void fillWorkStruct() {

          workStruct = new CorpPurposeInvestmentStruc ();
          workStruct.PurposeInvestmentId = PhdAdoClass.GetInt32(CorpPurposeInvestmentConst.PurposeInvestmentIdPos);
          workStruct.ModelCashTemplateId = PhdAdoClass.GetInt32(CorpPurposeInvestmentConst.ModelCashTemplateIdPos);
          workStruct.InvestmentCatId = PhdAdoClass.GetInt32(CorpPurposeInvestmentConst.InvestmentCatIdPos);
      }


      private void PrimeOrdinals() {

          // Column positions are looked up by name on each read and stored on
          // CorpPurposeInvestmentConst, so the column order produced by BaseSelect does not
          // matter.
          CorpPurposeInvestmentConst.PurposeInvestmentIdPos = PhdAdoClass.GetOrdinal("PurposeInvestmentId");
          CorpPurposeInvestmentConst.ModelCashTemplateIdPos = PhdAdoClass.GetOrdinal("ModelCashTemplateId");
          CorpPurposeInvestmentConst.InvestmentCatIdPos     = PhdAdoClass.GetOrdinal("InvestmentCatId");
      }

      private void doTheRead() {
            bool result = false;

            lock (lockObj) {
                // The cache is cleared before the connection opens, so a failed read leaves the
                // list empty or only partly filled.
                WorkList.Clear();
                try {
                    result = OpenConn();
                    ReadRows();
                }
                catch (Exception exc) {
                   // Any failure, including one from OpenConn, is wrapped with the original kept
                   // as the inner exception.
                   throw (new Exception("Unable to read the PurposeInvestment table.", exc));
                }
                finally {
                   CloseConn(result);
                }
            }
      }

      private void setupSqlStatements() {
         // TableName must be set before the build calls, which receive it.
         TableName = "PurposeInvestment";
         
         // For explanations of the following properties see the comments in phdSqlBaseClass
         try {
            // The schema "Corp" and alias "cpi" given here are what the where and order by clauses
            // in PrepRead refer to.
            PhdSqlCode.BuildSelectStatment(TableName, "Corp", "cpi");
            PhdSqlCode.BuildUpsertStatment(TableName, "Corp", "cpi");
         }
         catch (Exception e) {
            throw (new Exception(e.Message));
         }

         // Describes the table's columns, plus a RowAction column, in the base class's DataTable.
         buildTableSchema();
         seqGenerator = new SequenceGenerator(-1, -1);
      }


      public SequenceGenerator seqGenerator;

      #region PurposeInvestmentEventHandlers

      /// <summary>
      /// Each of the three handlers fires its PurposeInvestmentEvEnum event with the record and the
      /// list name, then marks the list dirty.
      /// </summary>
      protected override void ListAddEventHandler(Object sender, CorpPurposeInvestmentStruc data) {
            PhdDbEventArgs<CorpPurposeInvestmentStruc> ea = new PhdDbEventArgs<CorpPurposeInvestmentStruc>(data, "PurposeInvestmentList");
            evMgr.Fire(PurposeInvestmentEvEnum.PurposeInvestmentListAdded, this, ea);
            workList.ListDirty = true;
      }


      protected override void ListChangeEventHandler(Object sender, CorpPurposeInvestmentStruc data) {
            PhdDbEventArgs<CorpPurposeInvestmentStruc> ea = new PhdDbEventArgs<CorpPurposeInvestmentStruc>(data, "PurposeInvestmentList");
            evMgr.Fire(PurposeInvestmentEvEnum.PurposeInvestmentListChanged, this, ea);

            // A record switched to Delete status is passed to saveToDeleted here, and DeleteByPk
            // later reads it from DeletedList.
            if (data.Status == RecordStatus.Delete)
                WorkList.saveToDeleted(data);

            workList.ListDirty = true;
      }


      protected override void ListDeleteEventHandler(Object sender, CorpPurposeInvestmentStruc data) {
            PhdDbEventArgs<CorpPurposeInvestmentStruc> ea = new PhdDbEventArgs<CorpPurposeInvestmentStruc>(data, "PurposeInvestmentList");
            evMgr.Fire(PurposeInvestmentEvEnum.PurposeInvestmentListDeleted, this, ea);
            workList.ListDirty = true;
        }

      #endregion

        protected void buildTableSchema() {
            createDataTable("PurposeInvestment");

            buildTableSchema("PurposeInvestmentId", "int", true);
            buildTableSchema("ModelCashTemplateId", "int");
            buildTableSchema("InvestmentCatId", "int");
            buildTableSchema("RowAction", "int");
        }

    } // End of CorpPurposeInvestmentClass
}
