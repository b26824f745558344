/*
 * Loads and saves phdGrp.TitleLines rows, each tied to a graph title by GraphTitleId, through the
 * shared PhdAdoClass command object and the cached workList. Both reads use inline SQL with a
 * fixed column order, and fillWorkStruct reads each column by its position. getByFk returns one
 * title's lines ordered by TitleOrder, while getAll returns every line ordered by title and then
 * by TitleOrder. setAll, holding lockObj, first sends pending deletes as one batch, then upserts
 * Insert and Change rows in a single pass and writes each one back to its list slot. Its own
 * OpenConn and CloseConn close only a connection that they opened.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
   /// <summary>
   /// There is one shared instance, exposed by GraphTitleLinesClassInstance, and
   /// GraphTitleLinesClassNewInstance builds a separate instance bound to a given dal label.
   /// </summary>
   public class xGraphTitleLinesClass : phdSqlBaseTable<GraphTitleLinesStruc>
   {
      private static readonly xGraphTitleLinesClass instance = new xGraphTitleLinesClass();

      /// <summary>
      /// Serializes setAll and setById; reads are not locked.
      /// </summary>
      private object lockObj;

      public SequenceGenerator seqGenerator;

      public static xGraphTitleLinesClass GraphTitleLinesClassInstance
      {
         get { return instance; }
      }

      public static xGraphTitleLinesClass GraphTitleLinesClassNewInstance(string dalLabel)
      {
         return new xGraphTitleLinesClass(dalLabel);
      }

      internal xGraphTitleLinesClass()
      {
         setupSqlStatements();
         lockObj = new object();
      }

      internal xGraphTitleLinesClass(string dalLabel)
         : base(dalLabel)
      {
         setupSqlStatements();
         lockObj = new object();
      }

      /// <summary>
      /// Only a PhdDbException is wrapped with the table message; any other exception passes
      /// through unchanged. The connection is closed only if this call opened it.
      /// </summary>
      public virtual phdBaseListCl<GraphTitleLinesStruc> getByFk(GraphTitleStruc struc)
      {
         bool opened = false;
         PrepRead(struc.GraphTitleId);
         Clear();

         try
         {
            opened = OpenConn();
            ReadRows();
         }
         catch (PhdDbException ex)
         {
            string msg = "Unable to read the Graph Title Lines table.";
            throw new Exception(msg, ex);
         }
         finally
         {
            CloseConn(opened);
         }
         return workList;

      }

      /// <summary>
      /// Same flow as getByFk, but it reads all rows and orders them by GraphTitleId and then
      /// TitleOrder.
      /// </summary>
      public override phdBaseListCl<GraphTitleLinesStruc> getAll()
      {
         bool opened = false;
         PrepRead();
         Clear();

         try
         {
            opened = OpenConn();
            ReadRows();
         }
         catch (PhdDbException ex)
         {
            string msg = "Unable to read the Graph Title Lines table.";
            throw new Exception(msg, ex);
         }
         finally
         {
            CloseConn(opened);
         }
         return workList;

      }

      /// <summary>
      /// Unlike saving in separate passes, inserts and changes are handled in one pass in list
      /// order. Each upserted struct is stored back into workList so that its Clean status and any
      /// new id stay in the list.
      /// </summary>
      public override void setAll()
      {
         GraphTitleLinesStruc wStruct = new GraphTitleLinesStruc();
         bool opened = false;
         lock (this.lockObj)
         {
            try
            {
               opened = OpenConn();
               DeleteByPk();

               //not deleted... update or insert
               for (int i = 0; i < workList.Count; i++)
               {
                  wStruct = workList[i];
                  switch (wStruct.Status)
                  {
                     case RecordStatus.Insert:
                        wStruct.GraphTitleLinesId = UpsertTable(ref wStruct, base.PhdAdoClass);
                        workList[i] = wStruct;
                        break;

                     case RecordStatus.Change:
                        UpsertTable(ref wStruct, base.PhdAdoClass);
                        workList[i] = wStruct;
                        break;
                  }
               }
            }
            catch (PhdDbException ex)
            {
               // Rethrows a new PhdDbException carrying only the message, so the inner exception
               // and stack are not kept.
               PhdAdoClass.TransactionError = true;
               throw new PhdDbException(ex.Message);
            }
            finally
            {
               CloseConn(opened);
            }
         }
      }

      /// <summary>
      /// Builds one comma-separated id string from DeletedList and from rows marked Delete; for
      /// example, deleted id 3 plus a Delete-marked row 7 give "3, 7". That string goes to
      /// dbo.DelimitedSplit and is joined to TitleLines in a single delete.
      /// </summary>
      private void DeleteByPk()
      {
         StringBuilder idStr = new StringBuilder();

         for (int j = 0; j < workList.DeletedList.Count; j++)
         {
            if (idStr.Length > 0) idStr.Append(", ");
            idStr.Append(workList.DeletedList[j].GraphTitleLinesId.ToString());
         }

         // Iterates backwards so that RemoveAt does not skip the next row.
         for (int i = workList.Count - 1; i >= 0; i--)
         {
            if (workList[i].Status != RecordStatus.Delete) continue;
            if (idStr.Length > 0) idStr.Append(", ");
            idStr.Append(workList[i].GraphTitleLinesId.ToString());
            workList.RemoveAt(i);
         }

         if (idStr.Length > 0)
         {
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.CmdType = CommandType.Text;
            base.PhdAdoClass.AddInputParameter("idStr", idStr.ToString());
            base.PhdAdoClass.CmdText = "delete from phdGrp.TitleLines\r\n" +
                                          "          from phdGrp.TitleLines t \r\n" +
                                          "          inner join dbo.DelimitedSplit(@idStr, ',') ds on \r\n" +
                                            "            ds.Item = t.GraphTitleLinesId; ";
            base.PhdAdoClass.ExecuteNonQuery();
         }

      }

      /// <summary>
      /// Saves one struct by its status without touching workList. For an insert, it assigns the
      /// value returned by UpsertTable to GraphTitleLinesId; a Clean struct is returned unchanged.
      /// </summary>
      public GraphTitleLinesStruc setById(GraphTitleLinesStruc struc)
      {
         bool opened = false;
         lock (this.lockObj)
         {
            try
            {
               opened = OpenConn();

               switch (struc.Status)
               {
                  case RecordStatus.Insert:
                     struc.GraphTitleLinesId = UpsertTable(ref struc, base.PhdAdoClass);
                     break;
                  case RecordStatus.Change:
                     UpsertTable(ref struc, base.PhdAdoClass);
                     break;
                  case RecordStatus.Delete:
                     this.deleteByPk(struc);
                     break;
               }
            }
            catch (PhdDbException ex)
            {
               PhdAdoClass.TransactionError = true;
               throw new PhdDbException(ex.Message);
            }
            finally
            {
               CloseConn(opened);
            }
         }
         return struc;
      }

      /// <summary>
      /// Deletes a single row by GraphTitleLinesId.
      /// </summary>
      private void deleteByPk(GraphTitleLinesStruc struc)
      {
         base.PhdAdoClass.clearParameters();
         base.PhdAdoClass.AddInputParameter("inGraphTitleLinesId", struc.GraphTitleLinesId);
         base.PhdAdoClass.CmdType = CommandType.Text;
         base.PhdAdoClass.CmdText = "delete from phdGrp.TitleLines where (GraphTitleLinesId = @inGraphTitleLinesId);";

         try
         {
            base.PhdAdoClass.ExecuteNonQuery();
         }
         catch (PhdDbException ex)
         {
            throw new PhdDbException(ex.Message);
         }

      }

      /// <summary>
      /// TitleLocation and TitleOrder are sent as byte to match the GetByte reads. The output
      /// parameter is added ninth, after eight inputs.
      /// </summary>
      private void SetupUpdate(GraphTitleLinesStruc struc, IPhdAdo phdAdo)
      {
         phdAdo.clearParameters();
         phdAdo.AddInputParameter("inGraphTitleLinesId", struc.GraphTitleLinesId);
         phdAdo.AddInputParameter("inGraphTitleId", struc.GraphTitleId);
         phdAdo.AddInputParameter<byte>("inTitleLocation", struc.TitleLocation);
         phdAdo.AddInputParameter<byte>("inTitleOrder", struc.TitleOrder);
         phdAdo.AddInputParameter("inTitleLabelFlag", struc.TitleLabelFlag);
         phdAdo.AddInputParameter("inCorpIdCodeId", struc.CorpIdCodeId);
         phdAdo.AddInputParameter("inTitleId", struc.TitleId);
         phdAdo.AddInputParameter("inTitleCategory", struc.TitleCategory);
         phdAdo.AddOutputParameter<int>("outAutoId");
      }

      private int UpsertTable(ref GraphTitleLinesStruc struc, IPhdAdo phdAdo)
      {
         int rows = 0;
         SetupUpdate(struc, phdAdo);
         // The hard-coded 8 is the index of outAutoId after the eight inputs, so adding or
         // removing a parameter in SetupUpdate means changing it.
         rows = phdAdo.ExecuteNonQueryOut("phdGrp.Upsert_GraphTitleLines", CommandType.StoredProcedure, 8);
         struc.Status = RecordStatus.Clean;
         return rows;
      }

      /// <summary>
      /// The column order in this select must match the positions 0 to 7 used by fillWorkStruct.
      /// </summary>
      private void PrepRead()
      {
         base.PhdAdoClass.clearParameters();
         base.PhdAdoClass.CmdType = CommandType.Text;
         base.PhdAdoClass.CmdText = "select gtl.GraphTitleLinesId, gtl.GraphTitleId, gtl.TitleLocation, gtl.TitleOrder,\r\n" +
                                      "                 gtl.TitleLabelFlag,gtl.CorpIdCodeId, gtl.TitleId,gtl.TitleCategory\r\n" +
                                      "          from phdGrp.TitleLines gtl\r\n" +
                                      "          order by gtl.GraphTitleId, gtl.TitleOrder";
      }

      /// <summary>
      /// Has the same column list as the parameterless overload, narrowed to one GraphTitleId and
      /// ordered by TitleOrder alone.
      /// </summary>
      private void PrepRead(int graphTitleId)
      {
         base.PhdAdoClass.clearParameters();
         base.PhdAdoClass.AddInputParameter("inGraphTitleId", graphTitleId);
         base.PhdAdoClass.CmdType = CommandType.Text;
         base.PhdAdoClass.CmdText = "select gtl.GraphTitleLinesId, gtl.GraphTitleId, gtl.TitleLocation, gtl.TitleOrder,\r\n" +
                                      "                 gtl.TitleLabelFlag,gtl.CorpIdCodeId, gtl.TitleId,gtl.TitleCategory\r\n" +
                                      "          from phdGrp.TitleLines gtl\r\n" +
                                      "          where (gtl.GraphTitleId = @inGraphTitleId)\r\n" +
                                      "          order by gtl.TitleOrder";
      }

      private void ReadRows()
      {
         base.PhdAdoClass.ExecuteReader();

         while (base.PhdAdoClass.Read())
         {
            fillWorkStruct();
            workList.AddFromRead(workStruct);
         }
      }

      /// <summary>
      /// Reads by fixed position, with no ordinal lookup, so the select lists in PrepRead define
      /// what each index means.
      /// </summary>
      protected override void fillWorkStruct()
      {
         workStruct = new GraphTitleLinesStruc();
         workStruct.GraphTitleLinesId = base.PhdAdoClass.GetInt32(0);
         workStruct.GraphTitleId = base.PhdAdoClass.GetInt32(1);
         workStruct.TitleLocation = base.PhdAdoClass.GetByte(2);
         workStruct.TitleOrder = base.PhdAdoClass.GetByte(3);
         workStruct.TitleLabelFlag = base.PhdAdoClass.GetBoolean(4);
         workStruct.CorpIdCodeId = base.PhdAdoClass.GetInt32(5);
         workStruct.TitleId = base.PhdAdoClass.GetInt32(6);
         workStruct.TitleCategory = base.PhdAdoClass.GetInt32(7);
      }

      /// <summary>
      /// Returns true only when this call opened the connection, so a caller that already holds an
      /// open connection keeps it open after CloseConn.
      /// </summary>
      private bool OpenConn()
      {
         bool opened = false;
         if (PhdAdoClass.State != ConnectionState.Open)
         {
            PhdAdoClass.openConnection();
            opened = true;
         }
         return opened;
      }

      /// <summary>
      /// Closes only when the matching OpenConn reported that it opened the connection and the
      /// connection is still open.
      /// </summary>
      private void CloseConn(bool opened)
      {
         if (opened && PhdAdoClass.State == ConnectionState.Open) PhdAdoClass.closeConnection();
      }

      /// <summary>
      /// Called from both constructors; it sets TableName, builds the schema and creates
      /// seqGenerator with (-1, -1).
      /// </summary>
      private void setupSqlStatements()
      {
         base.TableName = "GraphTitle";
         buildTableSchema();
         seqGenerator = new SequenceGenerator(-1, -1);
      }

      protected override void ListAddEventHandler(object sender, GraphTitleLinesStruc data)
      {
         PhdDbEventArgs<GraphTitleLinesStruc> evArgs = new PhdDbEventArgs<GraphTitleLinesStruc>(data, "GraphTitleLinesList");
         evMgr.Fire<GraphTitleLinesEvEnum, PhdDbEventArgs<GraphTitleLinesStruc>>(GraphTitleLinesEvEnum.GraphTitleLinesListAdded, this, evArgs);
         workList.ListDirty = true;
      }

      protected override void ListChangeEventHandler(object sender, GraphTitleLinesStruc data)
      {
         PhdDbEventArgs<GraphTitleLinesStruc> evArgs = new PhdDbEventArgs<GraphTitleLinesStruc>(data, "GraphTitleLinesList");
         evMgr.Fire<GraphTitleLinesEvEnum, PhdDbEventArgs<GraphTitleLinesStruc>>(GraphTitleLinesEvEnum.GraphTitleLinesListChanged, this, evArgs);
         // Copies the item into the deleted list, where DeleteByPk will pick it up on the next
         // setAll.
         if (data.Status == RecordStatus.Delete) base.WorkList.saveToDeleted(data);
         workList.ListDirty = true;
      }

      protected override void ListDeleteEventHandler(object sender, GraphTitleLinesStruc data)
      {
         PhdDbEventArgs<GraphTitleLinesStruc> evArgs = new PhdDbEventArgs<GraphTitleLinesStruc>(data, "GraphTitleLinesList");
         evMgr.Fire<GraphTitleLinesEvEnum, PhdDbEventArgs<GraphTitleLinesStruc>>(GraphTitleLinesEvEnum.GraphTitleLinesListDeleted, this, evArgs);
         workList.ListDirty = true;
      }

      /// <summary>
      /// Mirrors the eight fields plus a RowAction column. GraphTitleLinesId is the only column
      /// given true as the third argument.
      /// </summary>
      protected void buildTableSchema()
      {
         createDataTable("GraphTitleLines");
         buildTableSchema("GraphTitleLinesId", "int", true);
         buildTableSchema("GraphTitleId", "int");
         buildTableSchema("TitleLocation", "byte");
         buildTableSchema("TitleOrder", "byte");
         buildTableSchema("TitleLabelFlag", "bool");
         buildTableSchema("CorpIdCodeId", "int");
         buildTableSchema("TitleId", "int");
         buildTableSchema("TitleCategory", "int");
         buildTableSchema("RowAction", "int");
      }

   }
}
