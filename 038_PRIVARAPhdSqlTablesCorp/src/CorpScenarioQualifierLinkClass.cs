/*
 * Reads and writes Corp.ScenarioQualifierLink rows, each keyed by CorpScenarioId, CorpQualifierId
 * and CorpQualifierTypeId and carrying a QualifierSequence. Reads build a select from baseSelect
 * plus a where clause made only of the key fields that are not negative. Each row is filled into
 * workStruct and collected into a list that is merged into the held work list. Writes copy
 * non-Clean rows into a six-column work table and pass it to the
 * corp.IUD_CorpScenarioQualifierLink stored procedures. Every constructor runs setupSqlStatements
 * first, because it sets the select text, the order-by strings and the table schema that the reads
 * and writes depend on. Each read or write locks on the instance's lockObj, and the list event
 * handlers fire events and mark the list dirty.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp
{
   public class CorpScenarioQualifierLinkClass : phdSqlBaseTable<CorpScenarioQualifierLinkStruc>
   {
      /// <summary>
      /// Shared instance, built by the parameterless constructor; every caller of
      /// CorpScenarioQualifierLinkClassInstance gets this same object.
      /// </summary>
      private static readonly CorpScenarioQualifierLinkClass instance = new CorpScenarioQualifierLinkClass();
      /// <summary>
      /// Lock is per instance, so the shared instance and instances from the factory or other
      /// constructors never block each other.
      /// </summary>
      private object lockObj;

      public static CorpScenarioQualifierLinkClass CorpScenarioQualifierLinkClassInstance {
         get { return instance; }
      }

      /// <summary>
      /// Returns a separate instance rather than the shared one, built with the given DAL label
      /// passed to the base constructor.
      /// </summary>
      public static CorpScenarioQualifierLinkClass CorpScenarioQualifierLinkClassNewInstance(string dalLabel) {
         return new CorpScenarioQualifierLinkClass(dalLabel);
      }

      public int NextInsertedId {
         get { return base.WorkList.NextInsertedId; }
      }

      internal CorpScenarioQualifierLinkClass() {
         setupSqlStatements();
         lockObj = new Object();
      }

      /// <summary>
      /// PhdAdoClass is assigned only after setupSqlStatements, so schema setup must not need this
      /// ado.
      /// </summary>
      internal CorpScenarioQualifierLinkClass(IPhdAdo ado) {
         setupSqlStatements();
         lockObj = new Object();
         PhdAdoClass = ado;
      }

      internal CorpScenarioQualifierLinkClass(string dalLabel)
         : base(dalLabel) {
         setupSqlStatements();
         lockObj = new Object();
      }

      /// <summary>
      /// Selects every row only when Clear leaves all three key fields negative, since
      /// buildPkWhereClause skips negative keys and then returns an empty clause.
      /// </summary>
      public override phdBaseListCl<CorpScenarioQualifierLinkStruc> getAll() {
         CorpScenarioQualifierLinkStruc struc = new CorpScenarioQualifierLinkStruc();
         struc.Clear();
         return getByPk(struc);
      } //end getall()

      public virtual phdBaseListCl<CorpScenarioQualifierLinkStruc> getById(CorpScenarioQualifierLinkStruc struc) {
         return getByPk(struc);
      }

      /// <summary>
      /// Builds the select from the key where clause, reads the rows into taList, then merges them
      /// into the held list. Any failure is rethrown as a plain Exception carrying only the
      /// message.
      /// </summary>
      public override phdBaseListCl<CorpScenarioQualifierLinkStruc> getByPk(CorpScenarioQualifierLinkStruc struc) {
         phdBaseListCl<CorpScenarioQualifierLinkStruc> taList = new phdBaseListCl<CorpScenarioQualifierLinkStruc>();
         lock (lockObj) {
            PhdAdoClass.clearParameters();

            buildPkSelectStatement(buildPkWhereClause(struc));
            try {
               BaseExecuteReader(taList);
               MergeLists(taList);
            } catch (Exception e) {
               throw new Exception(e.Message);
            }
         } // lock
         return taList;
      } // end getByPk()

      /// <summary>
      /// TempOrderBy holds the caller's order for the nested getByPk call and is emptied
      /// afterwards. Nesting works because C# lock is re-entrant on the same thread.
      /// </summary>
      public virtual phdBaseListCl<CorpScenarioQualifierLinkStruc> getByPk(CorpScenarioQualifierLinkStruc struc, string orderBy) {
         phdBaseListCl<CorpScenarioQualifierLinkStruc> retList;
         lock (lockObj) {
            TempOrderBy = orderBy;
            retList = (getByPk(struc));
            TempOrderBy = string.Empty;
         }  // lock
         return retList;
      } //end getByPk()w/OrderBy

      /// <summary>
      /// Builds a lookup struc for getByPk; QualifierSequence is left as Clear sets it and is not
      /// used in the where clause.
      /// </summary>
      public virtual CorpScenarioQualifierLinkStruc primePkFields(int inCorpScenarioId, int inCorpQualifierId,
         int inCorpQualifierTypeId) {
         CorpScenarioQualifierLinkStruc pStruc = new CorpScenarioQualifierLinkStruc();
         pStruc.Clear();
         pStruc.CorpScenarioId = inCorpScenarioId;
         pStruc.CorpQualifierId = inCorpQualifierId;
         pStruc.CorpQualifierTypeId = inCorpQualifierTypeId;

         return pStruc;
      } // end primePkFields()

      /// <summary>
      /// The cluster key is the same three columns as the primary key, so both lookups run the same
      /// query.
      /// </summary>
      public override phdBaseListCl<CorpScenarioQualifierLinkStruc> getByCluster(CorpScenarioQualifierLinkStruc struc) {
         return getByPk(struc);
      } // end getByCluster()

      /// <summary>
      /// Reads from a reader that the caller has already executed on PhdAdoClass. workStruct is
      /// refilled for each row before AddFromRead receives it.
      /// </summary>
      internal phdBaseListCl<CorpScenarioQualifierLinkStruc> readRows() {
         phdBaseListCl<CorpScenarioQualifierLinkStruc> retList = new phdBaseListCl<CorpScenarioQualifierLinkStruc>();
         lock (lockObj) {
            while (PhdAdoClass.Read()) {
               fillWorkStruct();
               retList.AddFromRead(workStruct);
            }
         } // lock
         return retList;
      } // end readRows()

      public virtual phdBaseListCl<CorpScenarioQualifierLinkStruc> getByCluster(CorpScenarioQualifierLinkStruc struc,
         string orderBy) {
         phdBaseListCl<CorpScenarioQualifierLinkStruc> retList;
         lock (lockObj) {
            TempOrderBy = orderBy;
            retList = getByCluster(struc);
            TempOrderBy = string.Empty;
         }
         return retList;
      } // end getByCluster)()w/OrderBy

      /// <summary>
      /// Cluster fields equal the primary key fields, so this delegates to primePkFields.
      /// </summary>
      public virtual CorpScenarioQualifierLinkStruc primeClusterFields(int inCorpScenarioId, int inCorpQualifierId,
         int inCorpQualifierTypeId) {
         return primePkFields(inCorpScenarioId, inCorpQualifierId, inCorpQualifierTypeId);
      } // end primeClusterFields())


      public virtual phdBaseListCl<CorpScenarioQualifierLinkStruc> getByFk(CorpScenarioQualifierLinkStruc struc) {
         phdBaseListCl<CorpScenarioQualifierLinkStruc> workList = new phdBaseListCl<CorpScenarioQualifierLinkStruc>();
         lock (lockObj) {
            StringBuilder sb = new StringBuilder();
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("InCorpScenarioId", struc.CorpScenarioId);
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText =
               "select CorpScenarioId, CorpQualifierId, CorpQualifierTypeId, QualifierSequence\r\n" +
               "            from Corp.ScenarioQualifierLink\r\n" +
               "            where (CorpScenarioId = @InCorpScenarioId)\r\n" +
               "            order by CorpScenarioId; ";
            try {
               // The rows are read into a new list; the class's held list and its unsaved
               // changes are left alone.
               workList.Clear();
               // OpenConn here is paired with CloseConn in finally, so the connection is released
               // even when reading throws.
               OpenConn(false);
               PhdAdoClass.ExecuteReader();
               while (PhdAdoClass.Read()) {
                  fillWorkStruct();
                  workList.AddFromRead(workStruct);
               }
            } catch (Exception e) {
               throw new Exception(e.Message);
            } finally {
               CloseConn(false, false);
            }

         }
         return workList;
      } // end getByFk()

      public virtual phdBaseListCl<CorpScenarioQualifierLinkStruc> getByFk(CorpScenarioQualifierLinkStruc struc,
         string orderBy) {
         phdBaseListCl<CorpScenarioQualifierLinkStruc> retList;
         lock (lockObj) {
            TempOrderBy = orderBy;
            retList = getByFk(struc);
            TempOrderBy = string.Empty;
         }
         return retList;
      } // end getByFk() w/OrderBy

      /// <summary>
      /// Sends one record through the IUD procedure. connAlreadyOpen turns true only when this
      /// method opened the connection, so finally closes just a connection it opened and leaves a
      /// caller's open connection alone.
      /// </summary>
      public override CorpScenarioQualifierLinkStruc setById(CorpScenarioQualifierLinkStruc struc) {
         bool connAlreadyOpen = false;
         CorpScenarioQualifierLinkStruc retStruc = new CorpScenarioQualifierLinkStruc();
         string spName = "corp.IUD_CorpScenarioQualifierLinkTable";
         lock (lockObj) {
            try {
               if (PhdAdoClass.State != ConnectionState.Open) {
                  PhdAdoClass.openConnection();
                  connAlreadyOpen = true;
               }
               // Rows from earlier calls are removed so that only this record reaches the
               // procedure.
               PhdAdoClass.WorkTable.Rows.Clear();
               addRowToIUDTable(struc);
               // Insert goes through IUD_TableWithId, and its result is kept in LastAutoInc; every
               // other status uses IUD_Table.
               if (struc.Status == RecordStatus.Insert) {
                  LastAutoInc = PhdAdoClass.IUD_TableWithId("corp.IUD_CorpScenarioQualifierLink", spName);
               } else {
                  PhdAdoClass.IUD_Table("corp.IUD_CorpScenarioQualifierLink", spName);
               }
               retStruc = struc;
               // Marked Clean only after the procedure call returns without error; a Clean input
               // adds no row, so the procedure then gets an empty table.
               retStruc.Status = RecordStatus.Clean;
            } catch (Exception e) {
               throw new Exception(e.Message);
            } finally {
               if (connAlreadyOpen) {
                  PhdAdoClass.closeConnection();
               }
            }
         }
         return retStruc;
      }

      /// <summary>
      /// Builds the row in PhdAdoClass.WorkTable but executes on the given ado as the "InTable"
      /// parameter. No connection is opened or closed here, so the caller manages it.
      /// </summary>
      internal virtual CorpScenarioQualifierLinkStruc setById(IPhdAdo ado, CorpScenarioQualifierLinkStruc struc) {
         CorpScenarioQualifierLinkStruc retStruc = new CorpScenarioQualifierLinkStruc();
         lock (lockObj) {
            try {
               PhdAdoClass.ClearRows();
               addRowToIUDTable(struc);
               if (struc.Status == RecordStatus.Insert) {
                  LastAutoInc = ado.IUD_TableWithId("corp.IUD_CorpScenarioQualifierLink", "InTable", PhdAdoClass.WorkTable);
               } else {
                  ado.IUD_Table("corp.IUD_CorpScenarioQualifierLink", "InTable", PhdAdoClass.WorkTable, true);
               }
               retStruc = struc;
               retStruc.Status = RecordStatus.Clean;
            } catch (Exception e) {
               throw new Exception(e.Message);
            }
         }
         return retStruc;
      }

      /// <summary>
      /// Sends every pending change in one procedure call: new or changed rows from the work list,
      /// then all rows in the deleted list. On failure it sets TransactionError before rethrowing.
      /// </summary>
      public override void setAll() {
         bool connAlreadyOpen = false;
         string spName = "corp.IUD_CorpScenarioQualifierLinkTable";
         lock (lockObj) {
            try {
               if (PhdAdoClass.State != ConnectionState.Open) {
                  PhdAdoClass.openConnection();
                  connAlreadyOpen = true;
               }
               PhdAdoClass.ClearRows();
               for (int i = 0; i < workList.Count; i++) {
                  // Rows with Delete status are skipped here because ListChangeEventHandler has
                  // already copied them into DeletedList, which the next loop sends.
                  if (workList[i].Status != RecordStatus.Delete) {
                     if (workList[i].Status != RecordStatus.Clean) {
                        addRowToIUDTable(workList[i]);
                     }
                  }
               }
               for (int deleteElement = 0; deleteElement < WorkList.DeletedList.Count; deleteElement++) {
                  addRowToIUDTable(workList.DeletedList[deleteElement]);
               }
               PhdAdoClass.IUD_Table("corp.IUD_CorpScenarioQualifierLink", spName);
            } catch (Exception exc) {
               PhdAdoClass.TransactionError = true;
               throw new Exception(exc.Message);
            }
            finally {
               if (connAlreadyOpen) {
                  PhdAdoClass.closeConnection();
               }
            }
         }
         return;
      } // end setAll()

      /// <summary>
      /// Same row selection as setAll, but executed on the given ado with no connection handling of
      /// its own.
      /// </summary>
      internal virtual void setAlla(IPhdAdo ado) {
         lock (lockObj) {
            try {
               PhdAdoClass.ClearRows();
               for (int i = 0; i < workList.Count; i++) {
                  if (workList[i].Status != RecordStatus.Delete) {
                     if (workList[i].Status != RecordStatus.Clean) {
                        addRowToIUDTable(workList[i]);
                     }
                  }
               }
               for (int deleteElement = 0; deleteElement < WorkList.DeletedList.Count; deleteElement++) {
                  addRowToIUDTable(workList.DeletedList[deleteElement]);
               }
               ado.IUD_Table("corp.IUD_CorpScenarioQualifierLink", "InTable", PhdAdoClass.WorkTable, true);
            } catch (Exception exc) {
               PhdAdoClass.TransactionError = true;
               throw new Exception(exc.Message);
            }
         }
         return;
      } // end setAlla()


      /// <summary>
      /// Clean records add nothing. The six values follow the schema column order: the four data
      /// fields, then Status for RowAction, then 0 for SysId.
      /// </summary>
      protected void addRowToIUDTable(CorpScenarioQualifierLinkStruc struc) {
         if (struc.Status == RecordStatus.Clean) { return; }
         object[] colHolder;
         // Insert rows go through the two-argument addRowToTable overload with 5; other rows use
         // the single-argument overload with identical values.
         if (struc.Status == RecordStatus.Insert) {
            colHolder = new object[] { struc.CorpScenarioId, struc.CorpQualifierId, struc.CorpQualifierTypeId, struc.QualifierSequence, struc.Status, 0 };
            addRowToTable(colHolder, 5);
            return;
         }
         colHolder = new object[] { struc.CorpScenarioId, struc.CorpQualifierId, struc.CorpQualifierTypeId, struc.QualifierSequence, struc.Status, 0 };
         addRowToTable(colHolder);
      } // end addRowToIUDTable

      /// <summary>
      /// Adds a condition for each key field that is zero or more. Example: CorpScenarioId 7 with
      /// both other keys at -1 yields a clause on CorpScenarioId alone, wrapped in parentheses.
      /// With no usable keys it returns an empty string.
      /// </summary>
      private string buildPkWhereClause(CorpScenarioQualifierLinkStruc struc) {
         StringBuilder whereSb = new StringBuilder();

         if (struc.CorpScenarioId >= 0) {
            addFieldToWhereClause<int>("CorpScenarioId", whereSb, struc.CorpScenarioId);
         }

         if (struc.CorpQualifierId >= 0) {
            addFieldToWhereClause<int>("CorpQualifierId", whereSb, struc.CorpQualifierId);
         }

         if (struc.CorpQualifierTypeId >= 0) {
            addFieldToWhereClause<int>("CorpQualifierTypeId", whereSb, struc.CorpQualifierTypeId);
         }

         if (whereSb.Length > 0) {
            return " (" + whereSb.ToString() + ") ";
         }
         return String.Empty;
      }

      private string buildClusterWhereClause(CorpScenarioQualifierLinkStruc struc) {
         return buildPkWhereClause(struc);
      } // end buildClusterWhereClause

      /// <summary>
      /// A builder of length 0 or 1 is treated as empty, so the select gets only the default order
      /// by.
      /// </summary>
      private void buildFkSelect(StringBuilder sb) {
         if (sb.Length > 1) {
            SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;
         } else {
            SqlStr = baseSelect + DefaultOrderBy;
         }
      }

      /// <summary>
      /// Only ids above zero are used here, unlike the key clause, which accepts zero. Each field
      /// that is used is also appended to TempOrderBy. Example: with TempOrderBy
      /// "QualifierSequence", qualifier 3 and scenario 5, it becomes "QualifierSequence,
      /// CorpQualifierId, CorpScenarioId".
      /// </summary>
      protected virtual void addFkToWhereClause(StringBuilder sb, CorpScenarioQualifierLinkStruc struc) {
         if (struc.CorpQualifierId > 0) {
            addFieldToWhereClause<int>("CorpQualifierId", sb, struc.CorpQualifierId);
            if (TempOrderBy.Length > 0) {
               TempOrderBy = TempOrderBy.Trim() + ", CorpQualifierId";
            } else {
               TempOrderBy = "CorpQualifierId";
            }
         }

         if (struc.CorpScenarioId > 0) {
            addFieldToWhereClause<int>("CorpScenarioId", sb, struc.CorpScenarioId);
            if (TempOrderBy.Length > 0) {
               TempOrderBy = TempOrderBy.Trim() + ", CorpScenarioId";
            } else {
               TempOrderBy = "CorpScenarioId";
            }
         }
      } // end addFkToWhereClause

      /// <summary>
      /// Must run before any query or write, since it sets the names, select text, order-by
      /// strings, parameterised where texts and the work table schema.
      /// </summary>
      private void setupSqlStatements() {

         TableId = TableIdCl.TableId("CorpScenarioQualifierLink");
         TableName = "CorpScenarioQualifierLink";
         baseSelect = "select CorpScenarioId, CorpQualifierId, CorpQualifierTypeId,\r\n" +
                             " QualifierSequence\r\n" +
                              "  from Corp.ScenarioQualifierLink";

         DefaultOrderBy = " order by CorpScenarioId, CorpQualifierId, CorpQualifierTypeId";

         PkDefaultOrderBy = " order by CorpScenarioId, CorpQualifierId, CorpQualifierTypeId";

         defaultWhere = "  where (CorpScenarioId = @InCorpScenarioId and CorpQualifierId = @InCorpQualifierId and CorpQualifierTypeId = @InCorpQualifierTypeId)";

         defaultRange = " where (CorpScenarioId >= @StartCorpScenarioId and CorpScenarioId <= @EndCorpScenarioId and " +
                                  "CorpQualifierId = @StartCorpQualifierId and CorpQualifierId = @EndCorpQualifierId and " +
                                  "CorpQualifierTypeId = @StartCorpQualifierTypeId and CorpQualifierTypeId = @EndCorpQualifierTypeId)";
         // Left empty; writes in this class go through the IUD stored procedures with the work
         // table instead.
         InsertRowsSql = string.Empty;
         UpdateRowsSql = string.Empty;
         DeleteRowsSql = string.Empty;

         buildTableSchema();

         return;
      } // end setupSqlStatements

      /// <summary>
      /// Column ordinals 0 to 3 follow the column order of baseSelect and of the getByFk select;
      /// reordering either select would put values into the wrong fields.
      /// </summary>
      protected override void fillWorkStruct() {
         workStruct.CorpScenarioId = PhdAdoClass.GetInt32(0);
         workStruct.CorpQualifierId = PhdAdoClass.GetInt32(1);
         workStruct.CorpQualifierTypeId = PhdAdoClass.GetInt32(2);
         workStruct.QualifierSequence = PhdAdoClass.GetInt32(3);

         return;
      } // end fillWorkStruct

      /// <summary>
      /// Stamps the list's NextInsertedId on the added record, fires the list-changed event and
      /// marks the list dirty.
      /// </summary>
      protected override void ListAddEventHandler(object sender, CorpScenarioQualifierLinkStruc data) {
         data.NextInsertedId = workList.NextInsertedId;
         PhdDbEventArgs<CorpScenarioQualifierLinkStruc> evArgs =
            new PhdDbEventArgs<CorpScenarioQualifierLinkStruc>(data, "CorpScenarioQualifierLinkList");
         evMgr.Fire(CorpScenarioQualifierLinkEvEnum.CorpScenarioQualifierLinkListChanged, this, evArgs);
         workList.ListDirty = true;
      }

      protected override void ListChangeEventHandler(object sender, CorpScenarioQualifierLinkStruc data) {
         PhdDbEventArgs<CorpScenarioQualifierLinkStruc> evArgs =
            new PhdDbEventArgs<CorpScenarioQualifierLinkStruc>(data, "CorpScenarioQualifierLinkList");
         evMgr.Fire(CorpScenarioQualifierLinkEvEnum.CorpScenarioQualifierLinkListChanged, this, evArgs);
         // Copying deleted records into DeletedList is what lets setAll and setAlla send them,
         // since those loops skip Delete rows in the main list.
         if (data.Status == RecordStatus.Delete) {
            WorkList.saveToDeleted(data);
         }
         workList.ListDirty = true;
      }

      /// <summary>
      /// Fires the deleted event and marks the list dirty; it does not add the record to
      /// DeletedList.
      /// </summary>
      protected override void ListDeleteEventHandler(object sender, CorpScenarioQualifierLinkStruc data) {
         PhdDbEventArgs<CorpScenarioQualifierLinkStruc> evArgs =
            new PhdDbEventArgs<CorpScenarioQualifierLinkStruc>(data, "CorpScenarioQualifierLinkList");
         evMgr.Fire(CorpScenarioQualifierLinkEvEnum.CorpScenarioQualifierLinkListDeleted, this, evArgs);
         workList.ListDirty = true;
      }

      /// <summary>
      /// Adds only the four data values, without the RowAction and SysId values that
      /// addRowToIUDTable supplies.
      /// </summary>
      protected void addRowToTable(CorpScenarioQualifierLinkStruc struc) {
         object[] colHolder = new object[] { struc.CorpScenarioId, struc.CorpQualifierId, struc.CorpQualifierTypeId, struc.QualifierSequence };
         addRowToTable(colHolder);
      } // end addRowToTable()

      /// <summary>
      /// Column order must match the value order built in addRowToIUDTable, because rows are filled
      /// by position.
      /// </summary>
      protected void buildTableSchema() {
         createDataTable("CorpScenarioQualifierLink");
         buildTableSchema("CorpScenarioId", "int");
         buildTableSchema("CorpQualifierId", "int");
         buildTableSchema("CorpQualifierTypeId", "int");
         buildTableSchema("QualifierSequence", "int");
         buildTableSchema("RowAction", "int");
         buildTableSchema("SysId", "int");
      } // end buildTableSchema()


      /// <summary>
      /// Opens the connection regardless of its current state and always closes it in finally; it
      /// takes no lock.
      /// </summary>
      public void ImportData() {
         try {
            PhdAdoClass.openConnection();
            PhdAdoClass.ImportTable(TableName, "dbo.import_CorpScenarioQualifierLink");
         } catch (Exception exc) {
            throw new Exception(exc.Message);
         } finally {
            PhdAdoClass.closeConnection();
         }
      }


   }
}
