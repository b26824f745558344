/*
 * Loads and saves reservoir subcategory rows of Corp.RsvCategory through the PhdAdoClass data
 * access object inherited from phdSqlBaseTable. Read methods set a SQL command with PrepRead,
 * clear the list, and let ReadRows and fillWorkStruct fill workList row by row. setAll first
 * deletes removed records, then copies the sorted workList into the in-memory SubcategoryTable
 * through AddTableRow and sends it as a table parameter to an upsert stored procedure; setById
 * does the same for one record. New sort numbers come from getNextSortNumber, whose static cache
 * currentSortId is shared by all instances and reset after a successful setAll.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PRIVARA.PhdSql.Framework.Dal;
using System.Data;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using System.Windows.Forms;
using System.Threading;

namespace PRIVARA.PhdSql.Tables.Corp
{
   /// <summary>
   /// This is the reservoir category, sometimes called subcategory, in the system. 
   /// </summary>
   public class CorpRsvCategoryClass : phdSqlBaseTable<CorpRsvCategoryStruc>
   {
      /// <summary>
      /// Shared default instance; CorpRsvCategoryClassNewInstance builds separate instances for
      /// another data access label, but they still share the static currentSortId.
      /// </summary>
      private static readonly CorpRsvCategoryClass instance = new CorpRsvCategoryClass();
      private DataTable SubcategoryTable; 
      private object lockObj;

      /// <summary>
      /// Zero means the next getNextSortNumber call must query the table's current maximum; any
      /// other value is the last sort number handed out.
      /// </summary>
      internal static int currentSortId = 0; 
      string CurrentLanguage; 

      public static CorpRsvCategoryClass CorpRsvCategoryClassInstance
      {
         get { return instance; }
      }

      public static CorpRsvCategoryClass CorpRsvCategoryClassNewInstance(string dalLabel)
      {
         return new CorpRsvCategoryClass(dalLabel); 
      }

      internal CorpRsvCategoryClass()
      {
         // Builds SubcategoryTable and seqGenerator, which AddTableRow needs before any save.
         setupSqlStatements();
         this.lockObj = new object(); 
         CurrentLanguage = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
      }

      internal CorpRsvCategoryClass(string dalLabel) : base(dalLabel)
      {
         setupSqlStatements();
         this.lockObj = new object();
         CurrentLanguage = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
      }

      public PRIVARA.Common.SequenceGenerator seqGenerator; 

      public override phdBaseListCl<CorpRsvCategoryStruc> getAll()
      {
         return getAll(null);
      }

      /// <summary>
      /// When ado is given, it replaces PhdAdoClass for this read only and is restored afterwards,
      /// even if the read throws.
      /// </summary>
      public virtual phdBaseListCl<CorpRsvCategoryStruc> getAll(IPhdAdo ado)
      {
         bool opened = false; 
         IPhdAdo tmp = null; 
         if (ado != null)
         {
            tmp = PhdAdoClass; 
            PhdAdoClass = ado; 
         }
         PrepRead();
         Clear();
         try
         {
            opened = OpenConn(false);
            ReadRows();
         }
         catch (Exception ex)
         {
            throw new Exception("Unable to read the Corp.RsvCategory table.", ex);
         }
         finally
         {
            CloseConn(opened, false);

            // The reader belongs to the caller's ado, so it is closed while that object is still
            // current, and only then is the previous PhdAdoClass put back.
            if (ado != null)
            {
               PhdAdoClass.CloseReader(); 
               PhdAdoClass = tmp; 
            }
         }
         return workList;
      }

      public virtual phdBaseListCl<CorpRsvCategoryStruc> getByCategory(int categoryId)
      {
         bool opened = false;

         // The value is bound as incategoryId, and the query compares it with mm.RsvClassId in the
         // mapping table.
         PrepRead(categoryId);
         Clear();
         try
         {
            opened = OpenConn(false);
            ReadRows();
         }
         catch (Exception ex)
         {
            throw new Exception("Unable to read the Subcategory table.", ex);
         }
         finally
         {
            CloseConn(opened, false);
         }

         return workList;
      }

      public virtual phdBaseListCl<CorpRsvCategoryStruc> getByCategory(int classId, int categoryId)
      {
         return getByCategory(categoryId); 
      }

      public override phdBaseListCl<CorpRsvCategoryStruc> getByLabel(CorpRsvCategoryStruc struc)
      {
         bool opened = false;

         PrepRead(struc.Label);
         Clear();
         try
         {
            opened = OpenConn(false);
            ReadRows();
         }
         catch (Exception ex)
         {
            throw new Exception("Unable to read the Corp.RsvCategory table.", ex);
         }
         finally
         {
            CloseConn(opened, false);
         }

         return workList;
      }

      public void setAll(phdBaseListCl<CorpRsvCategoryStruc> catList)
      {
         // Swaps in the caller's list only for the duration of the save, then restores the
         // instance's own list.
         phdBaseListCl<CorpRsvCategoryStruc> saveMyList = workList; 
         this.workList = catList; 
         setAll(); 
         this.workList = saveMyList; 
      }

      public override void setAll()
      {
         CorpRsvCategoryStruc work = new CorpRsvCategoryStruc();
         bool opened = false;

         // Serialises saves on this instance because they all share SubcategoryTable and workList.
         lock (lockObj)
         {
            try
            {
               opened = OpenConn(true);
               // Deletes run before FillDataTable so that records marked Delete are removed from
               // workList and never reach the upsert table.
               DeleteByPk();
               FillDataTable();
               this.PhdAdoClass.clearParameters();
               this.PhdAdoClass.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId); 
               this.PhdAdoClass.AddTableParameterByType("inTable", "Corp.RsvCategoryType", SubcategoryTable);
               this.PhdAdoClass.AddOutputParameter<int>("AutoId"); 
               this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
               this.PhdAdoClass.CmdText = "Corp.Upsert_SubCategories";
               this.PhdAdoClass.ExecuteNonQueryOut("Corp.Upsert_SubCategories", CommandType.StoredProcedure, 2);
               this.workList.DeletedList.Clear();
               // Forces the next getNextSortNumber to re-read the maximum sort number from the
               // saved table.
               currentSortId = 0; 
            }
            catch (Exception ex)
            {
               // Set in the catch, which runs before the finally, so CloseConn already sees the
               // error flag when it ends the connection.
               PhdAdoClass.TransactionError = true;
               throw new Exception(ex.Message);
            }
            finally
            {
               CloseConn(opened, true);
            }
         }
      }

      public override CorpRsvCategoryStruc setById(CorpRsvCategoryStruc struc)
      {
         bool opened = false;

         try
         {
            opened = OpenConn(true);
            // the 'IUD_TableWithId' method expects a table with only one row... so
            // clear it first and just add this one row. 
            SubcategoryTable.Clear();
            AddTableRow(struc, struc.RsvCatSortNumber);
            switch (struc.Status)
            {
               case RecordStatus.Insert:
                  // For inserts the identifier returned by the procedure replaces the one
                  // AddTableRow placed in the row.
                  struc.RsvCategoryId = PhdAdoClass.IUD_TableWithId("corp.Upsert_SubCategories", "inTable", SubcategoryTable);
                  struc.Status = RecordStatus.Clean;
                  break;

               case RecordStatus.Change:
                  PhdAdoClass.IUD_TableWithId("corp.Upsert_SubCategories", "inTable", SubcategoryTable);
                  struc.Status = RecordStatus.Clean;
                  break;

               case RecordStatus.Delete:
                  // Deletes go through a direct statement; the row built above is not sent for
                  // this status. Statuses other than Insert, Change and Delete execute nothing.
                  deletePk(ref struc);
                  workList.Remove(struc);
                  struc.Clear();
                  break;
            }
         }
         catch (Exception ex)
         {
            PhdAdoClass.TransactionError = true;
            throw new Exception("Unable to update Categories.", ex);
         }
         finally
         {
            CloseConn(opened, true);
         }
         return struc;
      }

      private void deletePk(ref CorpRsvCategoryStruc struc)
      {
         this.PhdAdoClass.clearParameters();
         this.PhdAdoClass.AddInputParameter("inId", struc.RsvCategoryId);
         this.PhdAdoClass.CmdType = CommandType.Text;
         this.PhdAdoClass.CmdText = "delete from corp.RsvCategory where RsvCategoryId = @inId;";
         PhdAdoClass.ExecuteNonQuery();
      }

      private void DeleteByPk()
      {
         StringBuilder deleteString = new StringBuilder();

         // Collects identifiers from the deleted list, e.g. DeletedList ids 5 and 7 plus a
         // workList item 9 marked Delete give "in (5, 7, 9)".
         for (int h = 0; h < workList.DeletedList.Count; h++)
         {
            if (deleteString.Length > 0) deleteString.Append(", ");
            deleteString.Append(workList.DeletedList[h].RsvCategoryId.ToString());
         }

         // Walks backwards so RemoveAt does not shift the entries still to be visited.
         for (int i = workList.Count - 1; i >= 0; i--)
         {
            if (workList[i].Status == RecordStatus.Delete)
            {
               if (deleteString.Length > 0) deleteString.Append(", ");
               deleteString.Append(workList[i].RsvCategoryId.ToString());
               workList.RemoveAt(i);
            }
         }

         // No statement is sent when nothing was marked for deletion.
         if (deleteString.Length > 0)
         {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = "delete from corp.RsvCategory where RsvCategoryId in (" + deleteString.ToString() + ");";
            PhdAdoClass.ExecuteNonQuery();
         }
      }

      private void FillDataTable()
      {
         CorpRsvCategoryStruc struc;

         SubcategoryTable.Clear();
         // Sorting fixes the row order in SubcategoryTable before the rows are written.
         workList.Sort();
         for (int k = 0; k < workList.Count; k++)
         {
            struc = this.WorkList[k];
            AddTableRow(struc, k);
         }
      }

      private void AddTableRow(CorpRsvCategoryStruc struc, int ndx)
      {
         DataRow row = SubcategoryTable.NewRow();
         // New records without an identifier take the next value from seqGenerator; every other
         // record keeps its own identifier.
         if (struc.RsvCategoryId <= 0 && struc.Status == RecordStatus.Insert)
         {
            row.SetField<int>(0, seqGenerator.NextValue);
         }
         else
         {
            row.SetField<int>(0, struc.RsvCategoryId);
         }
         // A null label stops the save with an exception before the row is added to the table.
         if (struc.Label == null)
         {
            throw new Exception("The Subcategory name cannot be a blank string.");
         }
         row.SetField<string>(1, struc.Label);

         if (struc.Abbr == null)
         {
            row.SetField<string>(2, string.Empty);
         }
         else
         {
            row.SetField<string>(2, struc.Abbr);
         }

         // A new record without a sort number receives one here, and it is written back to the
         // record as well as to the row.
         if (struc.RsvCatSortNumber <= 0 && struc.Status == RecordStatus.Insert)
         {
            struc.RsvCatSortNumber = getNextSortNumber();
         }
         // Numeric indexes 0 to 5 follow the column order set up in buildTableSchema.
         row.SetField<int>(3, struc.RsvCatSortNumber);
         row.SetField<bool>(4, struc.ShutIn);
         row.SetField<bool>(5, struc.ActiveHurdle); 
         SubcategoryTable.Rows.Add(row);
      }

      /// <summary>
      /// Adds the record identifier only for changes and the outAutoId output only for inserts; the
      /// other fields are always bound.
      /// </summary>
      private void SetupUpdate(CorpRsvCategoryStruc struc, IPhdAdo phdAdo)
      {

         phdAdo.clearParameters();
         if (struc.Status == RecordStatus.Change)
            phdAdo.AddInputParameter<Int32>("inRsvCategoryId", struc.RsvCategoryId);
         phdAdo.AddInputParameter<int>("inRsvCatSortNumber", struc.RsvCatSortNumber);
         phdAdo.AddInputParameter<string>("inAbbr", struc.Abbr);
         phdAdo.AddInputParameter<string>("inLabel", struc.Label);
         phdAdo.AddInputParameter<bool>("inShutIn", struc.ShutIn);
         if (struc.Status == RecordStatus.Insert)
            phdAdo.AddOutputParameter<int>("outAutoId");
      }

      private void PrepRead()
      {
         this.PhdAdoClass.clearParameters();
         this.PhdAdoClass.CmdType = CommandType.Text;
         // The left join adds the label of a matching hurdle row, or an empty string when none
         // exists, as the seventh column read by fillWorkStruct.
         this.PhdAdoClass.CmdText = "select rcat.RsvCategoryId, rcat.Label, rcat.Abbr, \r\n                 rcat.RsvCatSortNumber, rcat.ShutIn, rCat.InUSe,\r\n	               isnull(rch.Label, '')\r\n           from Corp.RsvCategory rcat\r\n           left outer join corp.RsvCategoryHurdle rch on \r\n             rch.Label = rcat.Label; ";
      }

      private void PrepRead(int categoryId)
      {
         this.PhdAdoClass.clearParameters();
         this.PhdAdoClass.AddInputParameter<int>("incategoryId", categoryId);
         this.PhdAdoClass.CmdType = CommandType.Text;
         this.PhdAdoClass.CmdText = "select rcat.RsvCategoryId, rcat.Label, rcat.Abbr, \r\n                 rcat.RsvCatSortNumber, rcat.ShutIn, rCat.InUSe,\r\n	               isnull(rch.Label, '')\r\n          from corp.MM_CategoryToSubCat mm \r\n          inner join corp.RsvCategory rcat on \r\n            rcat.RsvCategoryId = mm.RsvCategoryId\r\n          left outer join corp.RsvCategoryHurdle rch on \r\n             rch.Label = rcat.Label\r\n          where (mm.RsvClassId = @inCategoryId)";
      }


      private void PrepRead(string label)
      {
         this.PhdAdoClass.clearParameters();
         this.PhdAdoClass.AddInputParameter<string>("inLabel", label);
         this.PhdAdoClass.CmdType = CommandType.Text;
         this.PhdAdoClass.CmdText = "select rcat.RsvCategoryId, rcat.Label, rcat.Abbr, \r\n                 rcat.RsvCatSortNumber, rcat.ShutIn, rCat.InUSe,\r\n	               isnull(rch.Label, '')\r\n          from corp.RsvCategory rcat\r\n          left outer join corp.RsvCategoryHurdle rch on \r\n             rch.Label = rcat.Label\r\n          where (rcat.Label = @inLabel); ";
      }


      private void ReadRows()
      {
         // Each row is turned into a new workStruct and added to workList in read order.
         PhdAdoClass.ExecuteReader();
         while (PhdAdoClass.Read())
         {
            fillWorkStruct();
            workList.AddFromRead(workStruct);
         }
      }

      protected override void fillWorkStruct()
      {
         workStruct = new CorpRsvCategoryStruc();
         workStruct.RsvCategoryId = PhdAdoClass.GetInt32(0);
         workStruct.Label = PhdAdoClass.GetString(1).Trim();
         workStruct.Abbr = PhdAdoClass.GetString(2).Trim();
         workStruct.RsvCatSortNumber = PhdAdoClass.GetInt32(3);
         workStruct.ShutIn = PhdAdoClass.GetBoolean(4);
         workStruct.InUse = PhdAdoClass.GetBoolean(5);
         // A non-blank hurdle label from the joined column means a matching hurdle row exists for
         // this label.
         if (PhdAdoClass.GetString(6).Trim() != "")
         {
            workStruct.ActiveHurdle = true;
         }
         else
         {
            workStruct.ActiveHurdle = false; 
         }
      }

      private void setupSqlStatements()
      {
         base.TableName = "RsvCategory";
         buildTableSchema();
         // Supplies identifiers for new records that have none when AddTableRow builds their rows.
         seqGenerator = new SequenceGenerator(-1, -1); 
      }

      public override CorpRsvCategoryStruc findByLabel(CorpRsvCategoryStruc idToFind)
      {
         CorpRsvCategoryStruc findStruc = new CorpRsvCategoryStruc();
         if (workList.Count > 0)
         {
            for (int i = 0; i < workList.Count; i++)
            {
               // Matches labels case-insensitively and stops at the first hit. When nothing
               // matches, a new empty record is returned, not null.
               if (string.Compare(workList[i].Label, idToFind.Label, true) == 0)
               {
                  findStruc = workList[i];
                  break;
               }
            }
         }
         else
         {
            throw new Exception("Attempt to locate a record with an empty list. Reload the list and try again.");
         }
         return findStruc;
      }

      protected override void ListAddEventHandler(object sender, CorpRsvCategoryStruc data)
      {
         PhdDbEventArgs<CorpRsvCategoryStruc> evArg = new PhdDbEventArgs<CorpRsvCategoryStruc>(data, "RsvCategoryList");
         evMgr.Fire<RsvCategoryEvEnum, PhdDbEventArgs<CorpRsvCategoryStruc>>(RsvCategoryEvEnum.RsvCategoryListAdded, this, evArg);
         workList.ListDirty = true;
      }

      protected override void ListChangeEventHandler(object sender, CorpRsvCategoryStruc data)
      {
         PhdDbEventArgs<CorpRsvCategoryStruc> evArg = new PhdDbEventArgs<CorpRsvCategoryStruc>(data, "RsvCategoryList");
         evMgr.Fire<RsvCategoryEvEnum, PhdDbEventArgs<CorpRsvCategoryStruc>>(RsvCategoryEvEnum.RsvCategoryListChanged, this, evArg);

         // Records changed to Delete are kept in the deleted list so the next setAll removes them
         // from the database.
         if (data.Status == RecordStatus.Delete)
            WorkList.saveToDeleted(data);

         workList.ListDirty = true;
      }

      protected override void ListDeleteEventHandler(object sender, CorpRsvCategoryStruc data)
      {
         PhdDbEventArgs<CorpRsvCategoryStruc> evArg = new PhdDbEventArgs<CorpRsvCategoryStruc>(data, "RsvCategoryList");
         evMgr.Fire<RsvCategoryEvEnum, PhdDbEventArgs<CorpRsvCategoryStruc>>(RsvCategoryEvEnum.RsvCategoryListDeleted, this, evArg);
         workList.ListDirty = true;
      }

      protected void buildTableSchema()
      {
         // Column order here is what AddTableRow's numeric indexes rely on: identifier, label,
         // abbreviation, sort number, shut-in, active hurdle.
         SubcategoryTable = new DataTable("RsvCategory");
         buildTableSchema("RsvCategoryId", "int", ref SubcategoryTable);
         buildTableSchema("Label", "string", ref SubcategoryTable);
         buildTableSchema("Abbr", "string", ref SubcategoryTable);
         buildTableSchema("RsvCatSortNumber", "int", ref SubcategoryTable);
         buildTableSchema("ShutIn", "bit", ref SubcategoryTable);
         buildTableSchema("ActiveHurdle", "bit", ref SubcategoryTable);
      }

      public void renumberSortOrder()
      {
         try
         {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            this.PhdAdoClass.CmdText = "corp.RenumberSubCategoriesSortId";
            // Opens and closes its own connection instead of using OpenConn and CloseConn.
            this.PhdAdoClass.openConnection();
            this.PhdAdoClass.ExecuteNonQuery();
         }
         catch (Exception ex)
         {
            throw new Exception(ex.Message);
         }
         finally
         {
            this.PhdAdoClass.closeConnection();
         }
      }

      public int getNextSortNumber()
      {
         Int32 tmp;
         bool locClosed = false;
         // Only the first call after a reset queries the database. For example, a table maximum of
         // 12 returns 13 and caches it, and the next call returns 14 without a query.
         if (currentSortId == 0)
         {
            // Opens the connection only if it is not already open, and closes it afterwards only
            // when it opened it here.
            if (this.PhdAdoClass.State != ConnectionState.Open)
            {
               this.PhdAdoClass.openConnection();
               locClosed = true;
            }
            try
            {
               this.PhdAdoClass.clearParameters();
               tmp = this.PhdAdoClass.ExecuterScalar<Int32>("select max(RsvCatSortNumber) from Corp.RsvCategory;", CommandType.Text); 
            }
            catch (Exception ex)
            {
               throw new Exception(ex.Message);
            }
            finally
            {
               if (locClosed)
                  this.PhdAdoClass.closeConnection();
            }
            tmp += 1;
            currentSortId = tmp; 
         }
         else
         {
            currentSortId = currentSortId + 1;
            tmp = currentSortId;
         }
         return tmp; 
      }

      public phdBaseListCl<CorpRsvCategoryStruc> HurdleSubcategoriesOptions(int scenarioId)
      {
         CorpRsvCategoryStruc struc; 
         // Results go into a new list that the caller owns; workList is left untouched.
         phdBaseListCl<CorpRsvCategoryStruc> list = new phdBaseListCl<CorpRsvCategoryStruc>();

         this.PhdAdoClass.clearParameters();
         this.PhdAdoClass.AddInputParameter<int>("inScenId", scenarioId);
         this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
         this.PhdAdoClass.CmdText = "corp.ReadSubcatForHurdles";
         PhdAdoClass.openConnection();
         PhdAdoClass.ExecuteReader();
         while (PhdAdoClass.Read())
         {
            struc = new CorpRsvCategoryStruc();
            struc.RsvCategoryId = PhdAdoClass.GetInt32(0);
            struc.RsvCatSortNumber = PhdAdoClass.GetInt32(1);
            struc.Label = PhdAdoClass.GetString(2).Trim();
            // The fourth column arrives as an integer, and any non-zero value becomes true.
            struc.InUse = Convert.ToBoolean(PhdAdoClass.GetInt32(3));
            struc.ScenarioId = PhdAdoClass.GetInt32(4);
            list.AddFromRead(struc);
         }
         // Closes the connection only when it is not already closed.
         if (PhdAdoClass.State != ConnectionState.Closed)
         {
            PhdAdoClass.closeConnection();
         }

         return list; 
      }
   }
 }
