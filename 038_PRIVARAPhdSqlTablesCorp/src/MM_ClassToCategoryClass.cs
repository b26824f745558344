/*
 * Reads and writes the Corp.MM_ClassToCategory link table, whose rows pair a ClassificationId with
 * a RsvClassId, through the base table's ADO wrapper and work list. Construction builds the select
 * and upsert text and the data-table schema. A read sets parameters and command text, then
 * doTheRead clears the work list and refills it row by row. A write walks the work list, or takes
 * a single row, and acts on each row's Status. Reads and writes take the same lock object, and
 * list events fire notifications and mark the list dirty.
 */
using System;
using System.Data;
using System.Linq;

using PRIVARA.Common;
using PRIVARA.EventManager;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;



namespace PRIVARA.PhdSql.Tables.Corp
{
   public class MM_ClassToCategoryClass : phdSqlBaseTable<MM_ClassToCategoryStruc> {
      /// <summary>
      /// Shared instance, built with the parameterless constructor when the type is first used.
      /// MM_ClassToCategoryClassNewInstance gives a separate object bound to the given dalLabel.
      /// </summary>
      private readonly static MM_ClassToCategoryClass instance = new MM_ClassToCategoryClass();
      /// <summary>
      /// Each instance has its own lock, so the shared instance and instances from
      /// MM_ClassToCategoryClassNewInstance do not block each other.
      /// </summary>
      private object lockObj;
      public PRIVARA.Common.SequenceGenerator seqGenerator;

      public static MM_ClassToCategoryClass MM_ClassToCategoryClassInstance
      {
          get
          {
              return instance;
          }
      }
      //==============================================================

      public static MM_ClassToCategoryClass MM_ClassToCategoryClassNewInstance(string dalLabel)
      {
          return new MM_ClassToCategoryClass(dalLabel);
      }
      
      internal MM_ClassToCategoryClass() {
         setupSqlStatements();
         this.lockObj = new object();
      }

      
      internal MM_ClassToCategoryClass(string dalLabel) : base(dalLabel) {
         setupSqlStatements();
         this.lockObj = new object();
      }

      //=================================================================

         public override phdBaseListCl<MM_ClassToCategoryStruc> getAll() {

         // PrepRead must run first, because doTheRead executes whatever command text is currently
         // set, and getByPk leaves its keyed filter in place.
         PrepRead();
         doTheRead();

         return workList;
      }

      /// <summary>
      /// Selects the row matching struc's ClassificationId and RsvClassId.
      /// </summary>
      public override phdBaseListCl<MM_ClassToCategoryStruc> getByPk(MM_ClassToCategoryStruc struc) {

         // Old parameters are cleared first so values from an earlier call do not carry into this
         // query. The filter relies on the mcc alias passed to BuildSelectStatment.
         PhdAdoClass.clearParameters();
         PhdAdoClass.AddInputParameter<int>("inClassificationId", struc.ClassificationId);
         PhdAdoClass.AddInputParameter<int>("inRsvClassId", struc.RsvClassId);
         PhdAdoClass.CmdType = CommandType.Text;
         PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " where (mcc.ClassificationId = @inClassificationId and mcc.RsvClassId = @inRsvClassId); ";

         doTheRead();

         return workList;
      }

      public override void setAll() {
                    MM_ClassToCategoryStruc localWorkStruc = new MM_ClassToCategoryStruc();
                bool wasOpen = false;

                // The whole pass runs under one lock and one connection, so rows are written in
                // list order and the first failure stops the rest.
                lock (this.lockObj) {
                  try {
                     wasOpen = OpenConn(true);
                     for (int ix = 0; ix < workList.Count; ix++) {
                        localWorkStruc = workList[ix];
                        SetRow(ref localWorkStruc);
                     }
                  }
                  catch (System.Exception ex) {
                     // TransactionError is set before the finally block runs CloseConn(wasOpen,
                     // true). Only the original message is carried into the new exception.
                     PhdAdoClass.TransactionError = true;
                     throw new System.Exception(ex.Message);
                  }
                  finally {
                     CloseConn(wasOpen, true);
                  }
                }
      }

      /// <summary>
      /// Writes one row the same way setAll writes each list row, and returns the same object.
      /// After an insert, its Status has become Clean.
      /// </summary>
      public MM_ClassToCategoryStruc setById(MM_ClassToCategoryStruc struc) {
         bool wasOpen = false;

         lock (this.lockObj) {
            try {
               wasOpen = OpenConn(true);
               SetRow(ref struc);
            }
            catch (System.Exception ex) {
               PhdAdoClass.TransactionError = true;
               throw new System.Exception(ex.Message);
            }
            finally {
               CloseConn(wasOpen, true);
            }
         }


         return struc;
      }

      //===========================================================
      // set one row
      void SetRow(ref MM_ClassToCategoryStruc struc) {

         // Change is matched but writes nothing, and Clean or any other status falls through
         // untouched. Only Insert and Delete reach the database.
         switch (struc.Status) {
            case RecordStatus.Insert:
               UpsertTable(ref struc, PhdAdoClass);
               break;

            case RecordStatus.Delete:
               deleteByPk(struc);
               break;

            case RecordStatus.Change:
               break;

         }// switch (struc.Status

      }

      void deleteByPk(MM_ClassToCategoryStruc struc) {

         PhdAdoClass.clearParameters();

         PhdAdoClass.AddInputParameter<int>("inClassificationId", struc.ClassificationId);
		   PhdAdoClass.AddInputParameter<int>("inRsvClassId", struc.RsvClassId);

         PhdAdoClass.CmdType = CommandType.Text;
         PhdAdoClass.CmdText = "delete from Corp.MM_ClassToCategory where (ClassificationId = @inClassificationId and RsvClassId = @inRsvClassId);";

         try {
            PhdAdoClass.ExecuteNonQuery();
         }
         catch (System.Exception ex) {
            throw new System.Exception(ex.Message);
         }
      }

      void SetupUpdate (MM_ClassToCategoryStruc struc, IPhdAdo phdAdo) {

         phdAdo.clearParameters();

         phdAdo.AddInputParameter<int>("inClassificationId", struc.ClassificationId);
		   phdAdo.AddInputParameter<int>("inRsvClassId", struc.RsvClassId);

         // The output parameter is added last, and UpsertTable relies on that when it passes
         // Parameters.Count-1 as the output index.
         phdAdo.AddOutputParameter<int>("outAutoId");
      }

      int UpsertTable (ref MM_ClassToCategoryStruc struc, IPhdAdo phdAdo) {

         SetupUpdate(struc, phdAdo);

         // With the three parameters added by SetupUpdate, Count-1 is 2, the position of
         // outAutoId. The count is read from PhdAdoClass, which is the same object as phdAdo in
         // the only call here.
         int newId = phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement, CommandType.Text, PhdAdoClass.Command.Parameters.Count-1);

         // Marking the row Clean after the write keeps a later setAll from inserting it again,
         // since SetRow skips Clean rows.
         struc.Status = RecordStatus.Clean;
         
         return newId;
      }

      //================================================================
      void PrepRead() {

         PhdAdoClass.clearParameters();

         PhdAdoClass.CmdType = CommandType.Text;
         PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " order by mcc.ClassificationId; ";

      }

      void ReadRows() {

         PhdAdoClass.ExecuteReader();

         // Ordinals are looked up after ExecuteReader opens the result and before the first Read,
         // because fillWorkStruct reads columns by these stored positions.
         PrimeOrdinals();

         while (PhdAdoClass.Read()) {

            fillWorkStruct();

            workList.Add(workStruct);
         }
      }

      //=====================
      protected override void fillWorkStruct() {

         workStruct = new MM_ClassToCategoryStruc();

         workStruct.ClassificationId = PhdAdoClass.GetInt32(MM_ClassToCatConst.ClassificationIdPos);
		   workStruct.RsvClassId = PhdAdoClass.GetInt32(MM_ClassToCatConst.RsvClassIdPos);

      }

      // call once
      void PrimeOrdinals() {

         // The positions are stored on MM_ClassToCatConst rather than on this instance, so every
         // instance reading this table shares them.
         MM_ClassToCatConst.ClassificationIdPos = PhdAdoClass.GetOrdinal("ClassificationId");
		   MM_ClassToCatConst.RsvClassIdPos = PhdAdoClass.GetOrdinal("RsvClassId");
	}
      //===========================================================
      // read all rows
      void doTheRead () {
         bool wasOpen = false;

         lock (this.lockObj) {
            // The list is cleared inside the lock, so a concurrent read on this instance cannot
            // interleave its rows with this one's.
            WorkList.Clear();

            try {
               wasOpen = OpenConn(false);

               ReadRows();

            }
            catch (System.Exception ex) {
               // Unlike the write paths, this keeps the original exception as the inner exception.
               throw new System.Exception("Unable to read the MM_ClassToCategory table.", ex);
            }
            finally {
               CloseConn(wasOpen, false);
            }
         }

      }

      void setupSqlStatements() {

         // TableName must be set before the Build calls, which take it as their first argument.
         TableName = "MM_ClassToCategory";

         try {
            PhdSqlCode.BuildSelectStatment(TableName, "Corp", "mcc");
            PhdSqlCode.BuildUpsertStatment(TableName, "Corp", "mcc");
         }
         catch (System.Exception ex) {
            throw new System.Exception(ex.Message);
         }

         buildTableSchema();

         seqGenerator = new SequenceGenerator(-1, -1);

      }

      //================================================
      protected override void ListAddEventHandler(object sender, MM_ClassToCategoryStruc data) {

         PhdDbEventArgs<MM_ClassToCategoryStruc> evArgs = new PhdDbEventArgs<MM_ClassToCategoryStruc>(data, "MM_ClassToCategoryList");

         evMgr.Fire(MM_ClassToCategoryEvEnum.MM_ClassToCategoryListAdded, this, evArgs);

         // Every list event sets ListDirty after firing, whether it is an add, a change or a
         // delete, so the list is marked as holding unsaved edits.
         this.workList.ListDirty = true;
      }

      protected override void ListChangeEventHandler(object sender, MM_ClassToCategoryStruc data) {

         PhdDbEventArgs<MM_ClassToCategoryStruc> evArgs = new PhdDbEventArgs<MM_ClassToCategoryStruc>(data, "MM_ClassToCategoryList");

         evMgr.Fire(MM_ClassToCategoryEvEnum.MM_ClassToCategoryListChanged, this, evArgs);

         if (data.Status == RecordStatus.Delete) {
            this.WorkList.saveToDeleted(data);
         }

         this.workList.ListDirty = true;
      }

      protected override void ListDeleteEventHandler(object sender, MM_ClassToCategoryStruc data) {

         PhdDbEventArgs<MM_ClassToCategoryStruc> evArgs = new PhdDbEventArgs<MM_ClassToCategoryStruc>(data, "MM_ClassToCategoryList");

         evMgr.Fire(MM_ClassToCategoryEvEnum.MM_ClassToCategoryListDeleted, this, evArgs);

         this.workList.ListDirty = true;
      }
     //================================================
     protected void buildTableSchema () {
	 
	    // The schema mirrors the table's two key columns and adds a RowAction int column.
	    createDataTable("MM_ClassToCategory");
		buildTableSchema("ClassificationId", "int");
		buildTableSchema("RsvClassId", "int");
		buildTableSchema("RowAction", "int");
	}
   }
}
