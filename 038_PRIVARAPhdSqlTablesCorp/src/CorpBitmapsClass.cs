/*
 * Reads and writes rows of the Corp.Bitmaps table, where each row holds a label, image bytes with
 * their count, and three further fields; it also loads image bytes from disk or shows them in a
 * PictureBox. Select methods put a SQL string or where clause on the shared base state and run a
 * reader. Each row is turned into the shared workStruct, which is then added to workList, and the
 * column order of the select decides which reader index each field comes from. Writes go through
 * setById for one row or setAll for the whole list. Each of these opens a connection and
 * transaction only if none is open. List event handlers fire CorpBitmaps events and move rows
 * marked Delete to the deleted list, which setAll later applies.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
	{
    /// <summary>
    /// Typed table access for CorpBitmapsStruc rows on top of phdSqlBaseTable. One shared instance
    /// is exposed through CorpBitmapsClassInstance, and separate ones can be made per data-access
    /// label.
    /// </summary>
    public class CorpBitmapsClass : phdSqlBaseTable<CorpBitmapsStruc>
		{
        /// <summary>
        /// Path stored by readImageFromDisk(string) so the parameterless overload can read it; it
        /// stays set between calls.
        /// </summary>
        private string orgPath { get; set; }

        #region low level protected
        /// <summary>
        /// Runs the SQL held in base.SqlStr and fills workList through ReadTable, passing withImage
        /// on so the reader knows whether the Image column is in the select. The connection is
        /// opened only if it was not already open, and closed only in that case, so a caller's open
        /// connection survives. AddEventsOff is saved first and restored in the finally block, so
        /// any change made to it while reading is undone even on failure.
        /// </summary>
        public virtual void BaseExecuteReader(bool withImage)
            {
            bool weOpened = false;
            bool wasEvUsed = base.AddEventsOff;
            if (base.PhdAdoClass.State != System.Data.ConnectionState.Open)
                {
                base.PhdAdoClass.openConnection();
                weOpened = true;
                }
            try
                {
                base.PhdAdoClass.ExecuteReader(base.SqlStr);
                ReadTable(withImage);
                }
            finally
                {
				base.AddEventsOff = wasEvUsed;
                if (weOpened)
                    base.PhdAdoClass.closeConnection();
                }
            }

        /// <summary>
        /// Reads each row in turn into the one shared workStruct; because CorpBitmapsStruc is a
        /// struct, each AddFromRead call receives a copy of it.
        /// </summary>
        protected virtual void ReadTable(bool withImage)
            {
            while (base.PhdAdoClass.Read())
                {
                fillWorkStruct( withImage );
                workList.AddFromRead( workStruct );
                }
            }

        /// <summary>
		/// Fills the workStruct from the current row.
		/// </summary>
        protected virtual void fillWorkStruct( bool withImage )
            {
            // Expects the column order id, label, byte count, then Image only when withImage is
            // true, then align, type and default output path; values are not trimmed here.
            workStruct.CorpBitMapId = base.PhdAdoClass.GetInt32( 0 );
            workStruct.Label = base.PhdAdoClass.GetString( 1 );
            workStruct.NumberBytes = base.PhdAdoClass.GetInt32( 2 );
            // Image bytes are read only when the row reports a positive count and the caller asked
            // for them; otherwise Image is null, which is also the case when the select has no
            // Image column.
            if (workStruct.NumberBytes > 0 && withImage != false)
                {
                workStruct.Image = new byte[workStruct.NumberBytes];
                base.PhdAdoClass.GetBytes(3, 0, workStruct.Image, 0, workStruct.NumberBytes);
                }
            else
                {
                workStruct.Image = null;
                }
            // Align's index shifts with the Image column. With withImage true the select is id,
            // label, bytes, image, align, so align is index 4 and the output path index 6. With
            // false, align is index 3 and the output path index 5. A flag that does not match the
            // select reads the wrong columns.
            int alignCol = withImage ? 4 : 3;
            workStruct.Align = base.PhdAdoClass.GetInt32( alignCol );
            workStruct.TypeOf = base.PhdAdoClass.GetInt32(alignCol + 1);
			workStruct.DefaultOutPath = base.PhdAdoClass.GetString(alignCol + 2);
            }
        #endregion

        #region Bitmap Functions
        /// <summary>
        /// Loads the row with struc's id and shows its image in pb. A missing row, or one with zero
        /// bytes, clears pb and throws PhdDbException; the shared workStruct is cleared only on the
        /// success path.
        /// </summary>
        public void getImage(CorpBitmapsStruc struc, PictureBox pb)
            {
            workStruct = getImage( struc );
            if (workStruct.NumberBytes > 0)
                {
                // Image.FromStream needs its stream to stay open for the life of the Image, and
                // this MemoryStream over the row's bytes is not disposed here.
                MemoryStream tmpStm = new System.IO.MemoryStream(workStruct.Image);
                pb.Image = System.Drawing.Image.FromStream(tmpStm);
                }
            else
                {
                pb.Image = null;
                throw new PhdDbException("Image for the requested ID was not found.");
                }
            workStruct.Clear();
            }

        /// <summary>
        /// Returns the first row getByPk finds, or a new default struct (id 0, NumberBytes 0, Image
        /// null) when nothing matched; callers can test NumberBytes to tell the two apart. A
        /// negative id makes buildPkWhereClause return an empty clause, the same input getAll uses
        /// to read all rows.
        /// </summary>
        public CorpBitmapsStruc getImage(CorpBitmapsStruc struc)
            {
            getByPk( struc );
            if (base.WorkList.Count <= 0)
                return new CorpBitmapsStruc();
            return base.WorkList[0];
            }

        /// <summary>
        /// Rejects a null or empty path before storing it in orgPath, then reads the file through
        /// the parameterless overload.
        /// </summary>
        public CorpBitmapsStruc readImageFromDisk(string imagePath)
            {
            if (imagePath == null || imagePath.Length <= 0)
                throw new PhdDbException("Call to read Image from disk with a missing or incomplete path.");
            orgPath = imagePath;
            return readImageFromDisk();
            }

        /// <summary>
        /// Reads the whole file at orgPath into a new struct's Image and sets NumberBytes to the
        /// file length. No other field is set, so the id is 0, the label null and the status the
        /// default enum value. Any I/O failure, such as a missing file, is rethrown as
        /// PhdDbException with the original message, and the stream is closed in finally either
        /// way.
        /// </summary>
        public CorpBitmapsStruc readImageFromDisk()
            {
            CorpBitmapsStruc tmpStruc = new CorpBitmapsStruc();

            if (orgPath == null || orgPath.Length <= 0)
                throw new PhdDbException("Call to read Image from disk with a missing or incomplete path.");
            FileStream fileStrm = null;
            try
                {
                fileStrm = new FileStream(orgPath, FileMode.Open, FileAccess.Read);
                tmpStruc.Image = new byte[ fileStrm.Length ];
                // The long length is cast to int to match NumberBytes and the int count that Read
                // takes.
                tmpStruc.NumberBytes = (int)fileStrm.Length;
                fileStrm.Read(tmpStruc.Image, 0, tmpStruc.NumberBytes);
                }
            catch (Exception exception)
                {
                throw new PhdDbException( exception.Message );
                }
            finally
                {
                if (fileStrm != null)
                    fileStrm.Close();
                }

            return tmpStruc;
            }
        #endregion Bitmap Functions

        #region Constructors
        /// <summary>
        /// Single shared instance built with the internal parameterless constructor and created by
        /// the type's static initialization.
        /// </summary>
        private static readonly CorpBitmapsClass instance = new CorpBitmapsClass();

        /// <summary>
        /// Static method to implement Singleton pattern and get 
        /// repository instance.
        /// </summary>
        public static CorpBitmapsClass CorpBitmapsClassInstance
            {
            get
                {
                return instance;
                }
            }

        /// <summary>
        /// Returns a new instance, separate from CorpBitmapsClassInstance, whose base is built with
        /// dalLabel.
        /// </summary>
        public static CorpBitmapsClass CorpBitmapsClassNewInstance(string dalLabel)
            {
            return new CorpBitmapsClass(dalLabel);
            }

        /// <summary>
        /// Each read of this getter increments workStruct.NextInsertedId before returning it, so
        /// reading it twice gives two different numbers: starting at 0, the first read returns 1
        /// and the second 2. CorpBitmapsStruc.Clear leaves this counter alone, but assigning a row
        /// to workStruct, as getImage does, replaces it with that row's value.
        /// </summary>
        public Int32 NextInsertedId
            {
            get
                {
                workStruct.NextInsertedId += 1;
                return workStruct.NextInsertedId;
                }
            }

        /// <summary>
        /// Both constructors must call setupSqlStatements, since the base select, order-by, where
        /// strings and table id all come from it.
        /// </summary>
        internal CorpBitmapsClass()
            {
            setupSqlStatements();
            }

        // Add another one of these for each database connection your application uses.
        internal CorpBitmapsClass(string dalLabel) : base(dalLabel)
            {
            setupSqlStatements();
            }
        #endregion

        #region Select functions

        /// <summary>
        /// Read all rows in the table.
        /// </summary>
        public override phdBaseListCl<CorpBitmapsStruc> getAll()
            {
            // A cleared struct has CorpBitMapId -1, so buildPkWhereClause returns an empty clause
            // and getByPk selects with no id condition.
            CorpBitmapsStruc struc = new CorpBitmapsStruc();
            struc.Clear();
            return getByPk(struc);
            }

        /// <summary>
        /// This looks up all CorpBitmaps by an input Id that may have multitiple rows per Id.
        /// </summary>
        public virtual phdBaseListCl<CorpBitmapsStruc> getById(CorpBitmapsStruc struc)
            {
            // Delegates to getByPk, so the result also replaces the contents of workList.
            return getByPk(struc);
            }

        /// <summary>
        /// Read all rows in the table that match the where clause.
        /// The filling of the workStruct happens in the ExecuteReader function.
        /// </summary>
        public override phdBaseListCl<CorpBitmapsStruc> getByPk(CorpBitmapsStruc struc)
            {
            // Parameters left from an earlier command are cleared before the new select is built.
            base.PhdAdoClass.clearParameters();
            // For id 7 the where clause is the id condition for 7 wrapped in spaced parentheses;
            // for a negative id it is empty.
            base.buildClusterSelectStatement(buildPkWhereClause(struc));
            try
                {
                // workList is emptied first so it holds only this query's rows, and the Image
                // column is read because the base select includes it. Errors come back as a plain
                // Exception carrying only the message.
                workList.Clear();
                BaseExecuteReader(true);
                }
            catch (Exception ex)
                {
                throw new Exception(ex.Message);
                }
            return workList;
            }

        /// <summary>
        /// Read all rows in the table that match the where clause.
        /// The filling of the workStruct happens in the ExecuteReader function.
        /// </summary>
        public override phdBaseListCl<CorpBitmapsStruc> getByPk(CorpBitmapsStruc startStruc, CorpBitmapsStruc endStruc)
            {
            // Reads rows whose id lies between startStruc's and endStruc's ids into a fresh list
            // through the base reader. Equal ids use "=" on both bounds: start 3 and end 3 select
            // id 3, while start 3 and end 9 use ">=" 3 and "<=" 9.
            phdBaseListCl<CorpBitmapsStruc> retList = new phdBaseListCl<CorpBitmapsStruc>();
            base.PhdAdoClass.clearParameters();
            base.buildClusterSelectStatement(buildPkWhereClause(startStruc, endStruc));
            try
                {
                base.BaseExecuteReader(retList);
                }
            catch (Exception ex)
                {
                throw new Exception(ex.Message);
                }
            // workList is replaced only after a successful read; on failure the previous workList
            // stays.
            workList = retList;
            return retList;
            }

        /// <summary>
        /// This is an overload to help provide the correct number of parameters 
        /// to the inherited base method.
        /// </summary>
        public virtual CorpBitmapsStruc primePkFields( Int32 inCorpBitMapId )
            {
            // Builds a search key holding only the id. Clear first sets the other fields to blank
            // values, such as empty strings and zero counts.
            CorpBitmapsStruc tmpStruc = new CorpBitmapsStruc();
            tmpStruc.Clear();
            tmpStruc.CorpBitMapId = inCorpBitMapId;	
            return tmpStruc;
            }

        /// <summary>
        /// Cluster lookups use the same id key as the primary-key lookups.
        /// </summary>
        public override phdBaseListCl<CorpBitmapsStruc> getByCluster(CorpBitmapsStruc struc)
            {
            return getByPk(struc);
            }

        public override phdBaseListCl<CorpBitmapsStruc> getByCluster(CorpBitmapsStruc startStruc, CorpBitmapsStruc endStruc)
            {
            return getByPk(startStruc, endStruc);
            }

        /// <summary>
        /// This is an overload to help provide the correct number of parameters 
        /// to the inherited base method.
        /// </summary>
        public virtual CorpBitmapsStruc primeClusterFields( Int32 inCorpBitMapId )
            {
            return primePkFields( inCorpBitMapId );
            }

        /// <summary>
        /// Find and return the Id of a row if one exists with the given Label.
        /// Return:    a valid Id if one is found, or -1 if not found.
        /// </summary> 
        public Int32 CheckForDupLabel(string label)
            {
            // Uses its own command text instead of the base select; the label is passed as a
            // parameter, so its text is never spliced into the SQL.
            base.PhdAdoClass.CmdText = "select corpBitmapId \r\n" + 
                                       "           from Corp.Bitmaps \r\n" + 
                                       "           where (Label = @InLabel);";
            base.PhdAdoClass.CmdType = System.Data.CommandType.Text;
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddInputParameter("InLabel", label);

            Int32 retValue;
            try
                {
                // Opens the connection unconditionally; the finally block closes it whenever it is
                // not already closed, whatever its state before the call.
                base.PhdAdoClass.openConnection();
                base.PhdAdoClass.ExecuteReader();
                // Only the first matching row is read. With duplicate labels the id is whichever
                // row the reader yields first, and -1 means no row has this label.
                if (base.PhdAdoClass.Read())
                    retValue = base.PhdAdoClass.GetInt32(0);
                else
                    retValue = -1;
                }
            catch (Exception ex)
                {
                throw new Exception(ex.Message);
                }
            finally
                {
                if (base.PhdAdoClass.State != System.Data.ConnectionState.Closed)
                {
                    base.PhdAdoClass.closeConnection();
                }
                }
            return retValue;
            }

        public override phdBaseListCl<CorpBitmapsStruc> getByLabel(CorpBitmapsStruc struc)
            {
            // Uses the full base select, including Image, with a label filter and label order.
            // Reading goes through the base BaseExecuteReader overload into workList rather than
            // this class's withImage overload.
            base.SqlStr = base.baseSelect + " where (Label = @InLabel) order by Label";
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddInputParameter("InLabel", struc.Label);

            try
                {
                base.BaseExecuteReader(base.workList);
                }
            catch (Exception ex)
                {
                throw new Exception(ex.Message);
                }
            return workList;
            }

        public phdBaseListCl<CorpBitmapsStruc> getAllLabelOnly()
            {
            // Fills and returns a new list, leaving workList as it was; only id and label are
            // read.
            phdBaseListCl<CorpBitmapsStruc> tmpList = new phdBaseListCl<CorpBitmapsStruc>();
            base.PhdAdoClass.CmdText = "select cbm.CorpBitMapId, cbm.Label\r\n" +
                                       "          from Corp.Bitmaps cbm \r\n" +
                                       "          order by cbm.Label";
            base.PhdAdoClass.CmdType = System.Data.CommandType.Text;
            base.PhdAdoClass.clearParameters();
            try
                {
                base.PhdAdoClass.openConnection();
                base.PhdAdoClass.ExecuteReader();
                while ( base.PhdAdoClass.Read() )
                    {
                    // The other fields of workStruct are not reset here, so each added entry
                    // carries whatever the shared struct last held in them.
                    workStruct.CorpBitMapId = base.PhdAdoClass.GetInt32(0);
                    workStruct.Label = base.PhdAdoClass.GetString(1);
                    tmpList.AddFromRead(workStruct);
                    }
                }
            catch (Exception ex)
                {
                throw new Exception(ex.Message);
                }
            finally
                {
                // The connection is closed in finally whether or not it was open before the call.
                base.PhdAdoClass.closeConnection();
                }
            return tmpList;
            }

		public virtual phdBaseListCl<CorpBitmapsStruc> getByLabelNoImage( CorpBitmapsStruc struc )
			{
			// Selects the base columns except Image, so BaseExecuteReader(false) reads align at
			// index 3. Changing this column list means changing fillWorkStruct(bool) to match.
			base.SqlStr = "select CorpBitMapId, Label, NumberBytes,\r\n" +
                          "                             Align, TypeOf, DefaultOutPath\r\n" +
                          "                      from Corp.Bitmaps\r\n" +
                          "                      where (Label = @InLabel) order by Corp.Bitmaps.Label";
			base.PhdAdoClass.clearParameters();
			base.PhdAdoClass.AddInputParameter( "InLabel", struc.Label );
			try
				{
				BaseExecuteReader(false);
				}
			catch (Exception ex)
				{
				throw new Exception(ex.Message);
				}
			return workList;
			}
        #endregion
        #region Update Functions
        /// <summary>
        /// This function only updates one row at a time. Not much use here.
        /// </summary>
        public override CorpBitmapsStruc setById(CorpBitmapsStruc struc)
            {
            // Applies one row by its Status. Insert returns the struct insertRow builds (new id,
            // Clean), and Change returns the updated struct marked Clean. Delete returns a new
            // default struct, and Clean returns the input before any connection work. Any other
            // status throws.
            bool weOpened = false;
            CorpBitmapsStruc retStruc = new CorpBitmapsStruc();

            if (struc.Status == RecordStatus.Clean)
                return struc;

            // A transaction is begun only when this call opens the connection, and only then is it
            // ended and the connection closed. insertRow, updateRow and deleteRow set
            // TransactionError on failure before EndTransaction runs.
            if (base.PhdAdoClass.State != System.Data.ConnectionState.Open)
                {
                base.PhdAdoClass.openConnection();
                base.PhdAdoClass.BeginTransaction();
                weOpened = true;
                }
            try
                {
                switch (struc.Status)
                    {
                    case RecordStatus.Insert:
                        retStruc = insertRow(struc);
                        break;
                    case RecordStatus.Change:
                        retStruc = updateRow(struc);
                        break;
                    case RecordStatus.Delete:
                        deleteRow(struc);
                        break;
                    default:
                        throw new Exception("Invalid value for the RecordStatus field during an update of the Convention table.");
                    }
                }
            catch (Exception ex)
                {
                throw new Exception(ex.Message);
                }
            finally
                {
                if (weOpened)
                    {
                    base.PhdAdoClass.EndTransaction();
                    base.PhdAdoClass.closeConnection();
                    }
                }
            return retStruc;
            }

        /// <summary>
        /// This function will update the entire list including all deleted items saved in the DeletedList.
        /// </summary>
        public override void setAll()
            {
            // Writes the whole list in a fixed order: deletions first, then rows marked Change,
            // then rows marked Insert, inside one transaction when this call opens the connection.
            // The first failing row throws out of the loop, so later rows are not written.
            bool weOpened = false;

            if (base.PhdAdoClass.State != System.Data.ConnectionState.Open)
                {
                base.PhdAdoClass.openConnection();
                base.PhdAdoClass.BeginTransaction();
                weOpened = true;
                }
            try
                {
                deleteAllFromList();
                for (int i = 0; i < workList.Count; i++)
                    {
                    if (workList[i].Status == RecordStatus.Change)
                        updateRow(workList[i]);
                    }
                for (int i = 0; i < workList.Count; i++)
                    {
                    if (workList[i].Status == RecordStatus.Insert)
                        insertRow(workList[i]);
                    }
                }
            catch (Exception ex)
                {
                throw new Exception(ex.Message);
                }
            finally
                {
                if (weOpened)
                    {
                    base.PhdAdoClass.EndTransaction();
                    base.PhdAdoClass.closeConnection();
                    }
                }
            }
        #endregion
        #region private
        /// <summary>
        /// Builds the id condition for single-row selects. A nonnegative id, such as 0 or 12, gives
        /// " (" + condition + ") ", while a negative id, as set by Clear, gives an empty string.
        /// </summary>
        private string buildPkWhereClause( CorpBitmapsStruc struc )
            {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            if (struc.CorpBitMapId >= 0)
                addFieldToWhereClause("CorpBitMapId", sb, struc.CorpBitMapId);
            if (sb.Length <= 0)
                return string.Empty;
            return " (" + sb.ToString() + ") ";
            }

        /// <summary>
        /// Always produces both bounds, even for negative ids. Equal ids use "=" on both; otherwise
        /// "&gt;=" is used for the start and "&lt;=" for the end, joined as "( (start) and (end)
        /// )".
        /// </summary>
        private string buildPkWhereClause(CorpBitmapsStruc struc, CorpBitmapsStruc endStruc)
            {
            System.Text.StringBuilder strtStrBld = new System.Text.StringBuilder();
            System.Text.StringBuilder endStrBld = new System.Text.StringBuilder();

            if (struc.CorpBitMapId == endStruc.CorpBitMapId)
                {
                addFieldToWhereClause("CorpBitMapId", strtStrBld, struc.CorpBitMapId, " = ", "start");
                addFieldToWhereClause("CorpBitMapId", endStrBld, endStruc.CorpBitMapId, " = ", "end");
                }
            else
                {
                addFieldToWhereClause("CorpBitMapId", strtStrBld, struc.CorpBitMapId, " >= ", "start");
                addFieldToWhereClause("CorpBitMapId", endStrBld, endStruc.CorpBitMapId, " <= ", "end");
                }
            return "( (" + strtStrBld.ToString() + ") and (" + endStrBld.ToString() + ") )";
            }

        /// <summary>
        /// Cluster clauses are the primary-key clauses for this table.
        /// </summary>
        private string buildClusterWhereClause( CorpBitmapsStruc struc )
            {
            return buildPkWhereClause( struc );
            }

        private string buildClusterWhereClause(CorpBitmapsStruc struc, CorpBitmapsStruc endStruc)
            {
            return buildPkWhereClause(struc, endStruc);
            }

        /// <summary>
        /// A builder longer than one character becomes a where clause; otherwise the base select is
        /// used with only the default order.
        /// </summary>
        private void buildFkSelect(System.Text.StringBuilder sb)
            {
            if (sb.Length > 1)
                base.SqlStr = base.baseSelect + " where (" + sb.ToString() + ")" + base.DefaultOrderBy;
            else
                base.SqlStr = base.baseSelect + base.DefaultOrderBy;
            }

        /// <summary>
        /// Does nothing here; derived classes can override it to add conditions.
        /// </summary>
        protected virtual void addFkToWhereClause( System.Text.StringBuilder sb, CorpBitmapsStruc struc )
			{
			}

        /// <summary>
        /// Build the SQL statements. 
        /// </summary>
        private void setupSqlStatements()
            {
            // TableId is looked up by the same name that is stored in TableName.
            base.TableId = TableIdCl.TableId("CorpBitmaps");
            base.TableName = "CorpBitmaps";
            // fillWorkStruct() reads these columns by index in this order, with Image at index 3.
            base.baseSelect = "select CorpBitMapId, Label, NumberBytes,\r\n" +
                              "                                 Image, Align, TypeOf, DefaultOutPath\r\n" +
                              "                                 from Corp.Bitmaps";
            base.DefaultOrderBy = " order by Label";
            base.PkDefaultOrderBy = " order by Label";
            base.defaultWhere	= "  where (CorpBitMapId = @InCorpBitMapId)";
            base.defaultRange	= " where (CorpBitMapId >= @StartCorpBitMapId and CorpBitMapId <= @EndCorpBitMapId)";
            }

        /// <summary>
        /// Iterate the deleted list and delete the rows from the table.
        /// </summary>
        private void deleteAllFromList()
            {
            // When the deleted list is empty, rows still in workList with status Delete are
            // deleted instead. Otherwise only the deleted list is used in this call.
            if (base.WorkList.DeletedList.Count == 0)
                {
                for (int i = 0; i < workList.Count; i++)
                    {
                    if (workList[i].Status == RecordStatus.Delete)
                        deleteRow(workList[i]);
                    }
                return;
                }
            try
                {
                for (int i = 0; i < base.WorkList.DeletedList.Count; i++)
                    {
                    deleteRow(WorkList.DeletedList[i]);
                    }
                }
            catch (Exception ex)
                {
                throw new Exception(ex.Message);
                }
            finally
                {
                // The deleted list is cleared even when a delete fails, so a later setAll does not
                // see those rows again.
                WorkList.DeletedList.Clear();
                }
            }
        #endregion
        #region methods needed by the phdSqlBaseTable virtual abstract methods
        /// <summary>
        /// Used by the base reader and expects the base select's seven columns in order. Label and
        /// DefaultOutPath are trimmed here, unlike in fillWorkStruct(bool), so padded values read
        /// by the two paths can differ.
        /// </summary>
        protected override void fillWorkStruct()
            {
            workStruct.CorpBitMapId = base.PhdAdoClass.GetInt32(0);
            workStruct.Label = base.PhdAdoClass.GetString(1).Trim();
            workStruct.NumberBytes = base.PhdAdoClass.GetInt32(2);
            workStruct.NumberBytes = base.PhdAdoClass.GetInt32(2);
            // A zero byte count leaves Image null. Otherwise GetBytes copies exactly NumberBytes
            // bytes of column 3 from offset 0.
            if (workStruct.NumberBytes > 0)
                {
                workStruct.Image = new byte[workStruct.NumberBytes];
                base.PhdAdoClass.GetBytes(3, 0, workStruct.Image, 0, workStruct.NumberBytes);
                }
            else
                {
                workStruct.Image = null;
                }
            workStruct.Align = base.PhdAdoClass.GetInt32(4);
            workStruct.TypeOf = base.PhdAdoClass.GetInt32(5);
            workStruct.DefaultOutPath =  base.PhdAdoClass.GetString(6).Trim();
            }

        /// <summary>
        /// A fast search using Binary search to find a bitmap structure by its label.
        /// </summary>
        public override CorpBitmapsStruc findByLabel(CorpBitmapsStruc idToFind)
            {
            // Searches workList by label with BinarySearch, which relies on workList being ordered
            // by the struct's case-insensitive label comparison. An empty list or a miss triggers
            // getByLabel, which reads rows with that label into workList, and a second search. If
            // the label is still not found, the returned struct is cleared (id -1, empty label).
            CorpBitmapsStruc retStruc = new CorpBitmapsStruc();
            if (workList.Count <= 0)
                {
                getByLabel( idToFind ); // this will sort the array and may occupy the full list.
                if (workList.Count <= 0)
                    retStruc.Clear();
                else
                    retStruc = workList[0];
                }
            else
                {
                // A negative index is taken as not found.
                int idx = workList.BinarySearch(idToFind);
                if (idx < 0)
                    {
                    getByLabel( idToFind );  // this will sort the array and may occupy the full list.
                    idx = workList.BinarySearch(idToFind);

                    if (idx < 0)
                        retStruc.Clear();
                    else
                        retStruc = workList[idx];
                    }
                else
                    retStruc = workList[idx];
                }
            return retStruc;
            }

        private CorpBitmapsStruc insertRow(CorpBitmapsStruc struc)
            {
            // Inserts through the corp.InsertBitmaps stored procedure. The output parameter "retv"
            // is added last, so its index, Parameters.Count - 1, is what ExecuteNonQueryOut
            // receives. A positive result is taken as the new id and stored in LastAutoInc. The
            // returned struct holds only that id and Clean status, not the inserted values.
            Int32 retNbr = 0;
            CorpBitmapsStruc tmpStruc = new CorpBitmapsStruc();
            try
                {
                base.PhdAdoClass.clearParameters();
                base.PhdAdoClass.AddInputParameter("inLabel", struc.Label);
                base.PhdAdoClass.AddInputParameter("inNumberBytes", struc.NumberBytes);
                base.PhdAdoClass.AddInputParameter("inImage", struc.Image);
                base.PhdAdoClass.AddInputParameter("inAlign", struc.Align);
                base.PhdAdoClass.AddInputParameter("inTypeOf", struc.TypeOf);
				base.PhdAdoClass.AddInputParameter("inDefaultOutPath", struc.DefaultOutPath);
                base.PhdAdoClass.AddOutputParameter<int>("retv");
                retNbr = base.PhdAdoClass.ExecuteNonQueryOut("corp.InsertBitmaps", System.Data.CommandType.StoredProcedure,
                                          base.PhdAdoClass.Command.Parameters.Count - 1);
                if ( retNbr > 0 )
                    {
                    base.LastAutoInc = retNbr;
                    tmpStruc.CorpBitMapId = retNbr;
                    tmpStruc.Status = RecordStatus.Clean;
                    return tmpStruc;
                    }
                // A result of zero or less flags the transaction before throwing; the catch below
                // also sets the flag for any other failure.
                base.PhdAdoClass.TransactionError = true;
                throw new Exception("Insert failed");
                }
            catch ( Exception exception )
                {
                base.PhdAdoClass.TransactionError = true;
                throw new Exception( exception.Message );
                }
            }

        private CorpBitmapsStruc updateRow(CorpBitmapsStruc struc)
            {
            CorpBitmapsStruc tmpStruc = new CorpBitmapsStruc();

            // Rewrites every column of the row with the given id, including the image bytes.
            string command = "update Corp.Bitmaps set label = @InLabel, \r\n" +
                                           "numberBytes = @InNumberBytes, \r\n" +
                                           "image = @InImage, \r\n" +
                                           "align = @InAlign, \r\n" +
                                           "typeOf = @InTypeOf, \r\n" +
                                           "defaultOutPath = @InDefaultOutPath\r\n" +
                                           " where(corpBitMapId = @InCorpBitMapId)";
            try
                {
                base.PhdAdoClass.clearParameters();
                base.PhdAdoClass.AddInputParameter("InLabel", struc.Label);
                base.PhdAdoClass.AddInputParameter("InNumberBytes", struc.NumberBytes);
                base.PhdAdoClass.AddInputParameter("InImage", struc.Image);
                base.PhdAdoClass.AddInputParameter("InAlign", struc.Align);
                base.PhdAdoClass.AddInputParameter("InTypeOf", struc.TypeOf);
                base.PhdAdoClass.AddInputParameter("InDefaultOutPath", struc.DefaultOutPath);
                base.PhdAdoClass.AddInputParameter("IncorpBitMapId", struc.CorpBitMapId);

                // If no row was affected, as for an id not in the table, the update is treated as
                // failed and the transaction is flagged.
                if (base.PhdAdoClass.ExecuteNonQuery(command) <= 0)
                    {
                    base.PhdAdoClass.TransactionError = true;
                    throw new Exception("No rows updated");
                    }
                // Because the struct is a value type, marking this copy Clean leaves the caller's
                // struct and the workList entry unchanged.
                tmpStruc = struc;
                tmpStruc.Status = RecordStatus.Clean;
                }
            catch (Exception ex)
                {
                base.PhdAdoClass.TransactionError = true;
                throw new Exception(ex.Message);
                }
            return tmpStruc;
            }

        /// <summary>
        /// Deletes by id only; an id that is not found throws "No rows deleted" and flags the
        /// transaction.
        /// </summary>
        private void deleteRow(CorpBitmapsStruc struc)
            {
            string command = "delete from Corp.Bitmaps\r\n" +
                             " where(corpBitMapId = @InCorpBitMapId)";
            try
                {
                base.PhdAdoClass.clearParameters();
                base.PhdAdoClass.AddInputParameter("InCorpBitMapId", struc.CorpBitMapId);
                
                if (base.PhdAdoClass.ExecuteNonQuery(command) <= 0)
                    {
                    base.PhdAdoClass.TransactionError = true;
                    throw new Exception("No rows deleted");
                    }
                }
            catch (Exception ex)
                {
                base.PhdAdoClass.TransactionError = true;
                throw new Exception(ex.Message);
                }
            }
        #endregion
        #region phdSqlBaseTable virtual methods
        /// <summary>
        /// Additions also fire CorpBitmapsListChanged, with the list name "CorpBitmapsList".
        /// </summary>
        protected override void ListAddEventHandler(object sender, CorpBitmapsStruc data)
            {
            PhdDbEventArgs<CorpBitmapsStruc> rde = new PhdDbEventArgs<CorpBitmapsStruc>(data, "CorpBitmapsList");
            evMgr.Fire<CorpBitmapsEvEnum, PhdDbEventArgs<CorpBitmapsStruc>>(CorpBitmapsEvEnum.CorpBitmapsListChanged, this, rde);
            }

        /// <summary>
        /// A row changed to status Delete is also copied to the deleted list, which setAll applies
        /// through deleteAllFromList.
        /// </summary>
        protected override void ListChangeEventHandler(object sender, CorpBitmapsStruc data)
            {
            PhdDbEventArgs<CorpBitmapsStruc> rde = new PhdDbEventArgs<CorpBitmapsStruc>(data, "CorpBitmapsList");
            evMgr.Fire<CorpBitmapsEvEnum, PhdDbEventArgs<CorpBitmapsStruc>>(CorpBitmapsEvEnum.CorpBitmapsListChanged, this, rde);
            if (data.Status == RecordStatus.Delete)
                { WorkList.saveToDeleted(data); }
            }

        /// <summary>
        /// Fires the deleted event only; the deleted list is filled in ListChangeEventHandler when
        /// a row's status becomes Delete.
        /// </summary>
        protected override void ListDeleteEventHandler(object sender, CorpBitmapsStruc data)
            {
            PhdDbEventArgs<CorpBitmapsStruc> rde = new PhdDbEventArgs<CorpBitmapsStruc>(data, "CorpBitmapsList");
            evMgr.Fire<CorpBitmapsEvEnum, PhdDbEventArgs<CorpBitmapsStruc>>(CorpBitmapsEvEnum.CorpBitmapsListDeleted, this, rde);
            }
        #endregion
        }
}
