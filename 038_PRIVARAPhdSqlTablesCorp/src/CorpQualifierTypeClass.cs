using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// Maps one-to-one with the phdDb's Corp.QualifierType table.
    /// </summary>
	public class CorpQualifierTypeClass : phdSqlBaseTable< CorpQualifierTypeStruc>
	{
        private object lockObj;

		#region Singleton stuff

		/// <summary>
		/// A property that accesses the single instance of the CorpQualifierTypeClass class.  This property is defined as a singleton for performance reasons.
        /// To create new instances, use CorpQualifierTypeClass.CorpQualifierTypeClassNewInstance( dalLabel ).
		/// </summary>
		public static CorpQualifierTypeClass CorpQualifierTypeClassInstance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
        /// Spawns a new instance of the CorpQualifierTypeClass object ... used primarily for transaction processing, 
        /// so that transactions going to the phdDb in DalLabel, can be diverted to the requested database ... 
        /// sufficiently conforming to the 'dalLabel' dalLabel.
		/// </summary>
        /// <param name="dalLabel"></param>
		/// <returns></returns>
        public static CorpQualifierTypeClass CorpQualifierTypeClassNewInstance(string dalLabel)
		{
            return new CorpQualifierTypeClass(dalLabel);
		}

        private static readonly CorpQualifierTypeClass instance = new CorpQualifierTypeClass();

		#endregion



		/// <summary>
		/// This object is used in conjuction with transaction processing to handling spawning of new CorpQualifierTypeClass instances...  
		/// Internal constructor in place of default constructor to prevent unauthorized instantiations.
		/// </summary>
		internal CorpQualifierTypeClass() : base()
		{
            // setupSqlStatements must run before any read or write, since every PrepRead and
            // UpsertTable builds on the select and upsert text it prepares, and lockObj must exist
            // before any call that locks on it.
            this.setupSqlStatements();
            lockObj = new object();
		}

        internal CorpQualifierTypeClass(string dalLabel) : base(dalLabel)
		{
            this.setupSqlStatements();
            lockObj = new object();
		}

        /// <summary>
        /// Basic method for getting all records of the Corp.QualifierType  
        /// </summary>
        /// <returns></returns>
        public override phdBaseListCl<CorpQualifierTypeStruc> getAll()
        {
            // Get ready to do the work.
            PrepRead();

            // Go to work.
            doTheRead();

            return workList;
        }


        /// <summary>
        /// Method to getListCl<CorpQualifierTypeStruc> with basic key.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public override phdBaseListCl<CorpQualifierTypeStruc> getByPk( CorpQualifierTypeStruc struc )
        {
            // Get ready to do the work.
            PrepRead( struc.CorpQualifierTypeId );

            // Go to work.
            doTheRead();

            return workList;
        }

        public CorpQualifierTypeStruc primePkFields( int inCorpQualifierTypeId )
        {
            CorpQualifierTypeStruc retVal = new CorpQualifierTypeStruc();

            retVal.Clear();
            retVal.CorpQualifierTypeId = inCorpQualifierTypeId;

            return retVal;
        }

        /// <summary>
        /// Method to get a List of type CorpQualifierTypeStruc with keys of type String.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public override phdBaseListCl<CorpQualifierTypeStruc> getByLabel(CorpQualifierTypeStruc struc)
        {
            return this.getByLabel(struc.Label);
        }
        public virtual phdBaseListCl<CorpQualifierTypeStruc> getByLabel(string inLabel)
        {
            bool localConnection = false;
            PrepRead( inLabel );

            // Clear out work list
            this.WorkList.Clear();

            // Same lock as doTheRead and setAll, so a label read cannot interleave with another
            // read or a save that shares WorkList and the ado object on this instance.
            lock (lockObj)
            {
                try
                {
                    localConnection = OpenConn( false );

                    ReadRows();
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to read the Corp.QualifierType table.", ex);

                }
                finally
                {
                    CloseConn(localConnection, false);
                }  // Try
            }  // Lock

            return this.WorkList;
        }  // getByLabel( string )

  
        /// <summary>
        /// CUD Routine:
        /// </summary>
        public override void setAll()
        {
            bool localConnection = false;
            CorpQualifierTypeStruc strk = new CorpQualifierTypeStruc();

            lock (lockObj)
            {
                try
                {
                    // See if there's an open connection.  If not, open with write access...
                    localConnection = OpenConn(true);

                    #region Deletes section
                    // Deletes run first, then updates, then inserts, each as a full pass over
                    // workList; an item is handled only in the pass matching its status when that
                    // pass reaches it.
                    for (int xx = 0; xx < workList.Count; xx++)
                    {
                        strk = workList[xx];
                        if (strk.Status == RecordStatus.Delete)
                        {
                            SetRow( ref strk );
                        }
                    }  // for

                    #endregion

                    #region Updates part
                    for (int xx = 0; xx < workList.Count; xx++)
                    {
                        strk = workList[xx];
                        if (strk.Status == RecordStatus.Change)
                        {
                            SetRow( ref strk );
                        }
                    }  // for

                    #endregion

                    #region Insert parts
                    for (int xx = 0; xx < workList.Count; xx++)
                    {
                        strk = workList[xx];
                        if (strk.Status == RecordStatus.Insert)
                        {
                            SetRow( ref strk );
                        }
                    }  // for

                    #endregion
                }
                catch (Exception ex)
                {
                    // Flags the shared ado object so a caller running a transaction can see that
                    // one of the writes failed; the rethrow keeps only the message, dropping the
                    // inner stack.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally
                {
                    CloseConn(localConnection, true);
                }
            }   // Lock Section


            return;
        }

        public CorpQualifierTypeStruc setById( CorpQualifierTypeStruc struc )
        {
            bool localConnection = false;

            lock (lockObj)
            {
                try
                {
                    // See if there's an open connection.  If not, open with write access...
                    localConnection = OpenConn(true);

                    SetRow( ref struc );
                }
                catch (Exception ex)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally
                {
                    CloseConn(localConnection, true);
                }
            }   // Lock Section


            return struc;
        }


        /// <summary>
        /// Helper function for setAll ( just to reduce clutter in that function )
        /// </summary>
        /// <param name="struc"></param>
        private void SetRow(ref CorpQualifierTypeStruc struc)
        {
            switch (struc.Status)
            {
                case RecordStatus.Insert:
                    // Only a new row takes the returned id; a dirty row keeps the id it already
                    // had, and the upsert's output is discarded for it.
                    struc.CorpQualifierTypeId = UpsertTable( ref struc, this.PhdAdoClass );
                    break;

                case RecordStatus.Change:
                    UpsertTable( ref struc, this.PhdAdoClass );
                    break;

                case RecordStatus.Delete:
                    deleteByPk( struc );
                    break;

                default:
                    // Clean rows, or any other status, are not written at all.
                    return;
            }
        }

        private void deleteByPk( CorpQualifierTypeStruc struc )
        {
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inCorpQualifierTypeId", struc.CorpQualifierTypeId);

            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = "delete from Corp.QualifierType where (CorpQualifierTypeId = @inCorpQualifierTypeId);";
            try
            {
                this.PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// Helper method to setAll ( just to reduce clutter to the code in that function...
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="phdAdo"></param>
        private void SetupUpdate(CorpQualifierTypeStruc struc, IPhdAdo phdAdo)
        {
            phdAdo.clearParameters();
            // Input parameters.
            phdAdo.AddInputParameter<int>( "inCorpQualifierTypeId", struc.CorpQualifierTypeId );
            phdAdo.AddInputParameter<string>("inDisplayLabel", struc.DisplayLabel);
            phdAdo.AddInputParameter<string>("inLabel", struc.Label);
            phdAdo.AddInputParameter<string>("inAbbr", struc.Abbr);
            phdAdo.AddInputParameter<int>("inDoNotDelete", struc.DoNotDelete);

            // Output Parameter( always the last one added)...
            phdAdo.AddOutputParameter<int>("outAutoId");
        }

        /// <summary>
        /// Helper function for setAll ( just to reduce clutter in that function )
        /// </summary>
        /// <returns>The new auto created id of the record added</returns>
        private int UpsertTable(ref CorpQualifierTypeStruc struc, IPhdAdo phdAdo)
        {
            SetupUpdate( struc, phdAdo );
            // The last parameter index is passed as the output slot because SetupUpdate always
            // adds outAutoId last; adding a parameter after it would break this.
            int newAutoId = phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement, CommandType.Text, this.PhdAdoClass.Command.Parameters.Count - 1);
            // Marking the row Clean here means a second setAll with no changes writes nothing for
            // this row.
            struc.Status = RecordStatus.Clean;

            return newAutoId;
        }


        /// <summary>
        /// Prepares the ado object to read data.
        /// </summary>
        private void PrepRead()
        {
            // Prepare ado...
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " order by cqt.DisplayLabel; ";
        }  // PrepRead

        private void PrepRead(string inLabel)
        {
            // Prepare ado...
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " where (cqt.Label = @inLabel)";
        }  // PrepRead( string inLabel )

        private void PrepRead(int inId)
        {
            // Prepare ado...
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inId", inId );
            this.PhdAdoClass.CmdType = CommandType.Text;
            this.PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " where (cqt.CorpQualifierTypeId = @inId)";
        }  // PrepRead( int inId )

        /// <summary>
        /// Helper method to read all rows from rdr and insert into list.
        /// </summary>
        private void ReadRows()
        {
            this.PhdAdoClass.ExecuteReader();
            // Column positions are looked up by name on every read and stored in shared
            // CorpQualifierTypeConst fields, so a change in column order in the select still maps
            // correctly.
            PrimeOrdinals();
            while (this.PhdAdoClass.Read())
            {
                fillWorkStruct();
                workList.Add(workStruct);
            }  // while
        }  // ReadRows

        /// <summary>
        /// Method to acquire a read's data row, then convert it to the CorpQualifierTypeStruc instance fields i.e. data row 
        /// from base address to struct.
        /// </summary>
        protected override void fillWorkStruct()
        {
            workStruct = new CorpQualifierTypeStruc();
            workStruct.CorpQualifierTypeId = this.PhdAdoClass.GetInt32( CorpQualifierTypeConst.CorpQualifierTypeIdPos );
            // Trim runs on the value GetString returns, so a null column value here would throw
            // rather than load as empty.
            workStruct.DisplayLabel = this.PhdAdoClass.GetString( CorpQualifierTypeConst.DisplayLabelPos ).Trim();
            workStruct.Label = this.PhdAdoClass.GetString( CorpQualifierTypeConst.LabelPos ).Trim();
            workStruct.Abbr = this.PhdAdoClass.GetString( CorpQualifierTypeConst.AbbrPos ).Trim();
            workStruct.DoNotDelete = this.PhdAdoClass.GetInt32( CorpQualifierTypeConst.DoNotDeletePos );

        }  // fillWorkStruct

        private void PrimeOrdinals()
        {
            CorpQualifierTypeConst.CorpQualifierTypeIdPos = this.PhdAdoClass.GetOrdinal( "CorpQualifierTypeId" );
            CorpQualifierTypeConst.DisplayLabelPos = this.PhdAdoClass.GetOrdinal("DisplayLabel");
            CorpQualifierTypeConst.LabelPos = this.PhdAdoClass.GetOrdinal("Label");
            CorpQualifierTypeConst.AbbrPos = this.PhdAdoClass.GetOrdinal("Abbr");
            CorpQualifierTypeConst.DoNotDeletePos = this.PhdAdoClass.GetOrdinal("DoNotDelete");
        }

        private void doTheRead()
        {
            // True only if this call opened the connection, so CloseConn leaves a connection
            // opened by a caller, such as one in a transaction, open.
            bool localConnection = false;

            // Lock down this database, so there are no transactions erroneously leaking into
            // WorkList from other calls to other databases.
            lock (lockObj)
            {
                // Clear out work list
                this.WorkList.Clear();

                try
                {
                    localConnection = OpenConn( false );

                    ReadRows();
                }
                catch (Exception ex)
                {
                    throw new Exception("Unable to read the CorpQualifierType table.", ex);
                }
                finally
                {
                    CloseConn(localConnection, false);
                }  // Try
            }  // Lock
        }  // doTheRead


        private void setupSqlStatements()
        {
            // The table name...
            TableName = "QualifierType";

            //
            // The sql statement encapsulation object that manages the complicated text creation of our queries, inserts, and upserts,
            // the balance found in this class' intance methods...
            //
            try
            {
                // Query Statement creation...
                PhdSqlCode.BuildSelectStatment( TableName, "corp", "cqt" ); // tablename and tablealias
                // Upsert Statement creation...
                PhdSqlCode.BuildUpsertStatment( TableName, "corp", "cqt" );
            }
            catch (Exception ex)
            {
                throw new Exception( ex.Message );
            }

            // Both arguments are -1; the generator is not used elsewhere in this class.
            seqGenerator = new SequenceGenerator( -1, -1 );
        }

        // Event Management
        protected override void ListAddEventHandler( object sender, CorpQualifierTypeStruc data )
        {
            PhdDbEventArgs<CorpQualifierTypeStruc> evDbArgs = new PhdDbEventArgs<CorpQualifierTypeStruc>( data, "CorpQualifierTypeList" );

            evMgr.Fire<CorpQualifierTypeEvEnum, PhdDbEventArgs<CorpQualifierTypeStruc>>( CorpQualifierTypeEvEnum.CorpQualifierTypeListAdded, this, evDbArgs );

            // record change...
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler( object sender, CorpQualifierTypeStruc data )
        {
            PhdDbEventArgs<CorpQualifierTypeStruc> evDbArgs = new PhdDbEventArgs<CorpQualifierTypeStruc>( data, "CorpQualifierTypeList" );

            evMgr.Fire<CorpQualifierTypeEvEnum, PhdDbEventArgs<CorpQualifierTypeStruc>>( CorpQualifierTypeEvEnum.CorpQualifierTypeListChanged, this, evDbArgs );

            // Manage Deleted items ...
            if (data.Status == RecordStatus.Delete)
            {
                // Items marked for deletion are kept in the list's deleted set as well as flagged,
                // so the delete can still be written even if the item leaves the visible list.
                WorkList.saveToDeleted( data );
            }  // if

            // record change...
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler( object sender, CorpQualifierTypeStruc data )
        {
            PhdDbEventArgs<CorpQualifierTypeStruc> evDbArgs = new PhdDbEventArgs<CorpQualifierTypeStruc>( data, "CorpQualifierTypeList" );

            evMgr.Fire<CorpQualifierTypeEvEnum, PhdDbEventArgs<CorpQualifierTypeStruc>>( CorpQualifierTypeEvEnum.CorpQualifierTypeListDeleted, this, evDbArgs );

            // record change...
            workList.ListDirty = true;
        }

        protected void buildTableSchema()
        {
            this.createDataTable( "CorpQualifierType" );
            this.buildTableSchema( "CorpQualifierTypeId", "int", true );
            this.buildTableSchema( "DisplayLabel", "string" );
            this.buildTableSchema( "Label", "string" );
            this.buildTableSchema( "Abbr", "string" );
            this.buildTableSchema( "DoNotDelete", "int" );
            this.buildTableSchema( "RowAction", "int" );
        }

        // Database ID Generator
        public PRIVARA.Common.SequenceGenerator seqGenerator = null;

        public int getNextSequenceNumber( int scenId )
        {
            int retVal = -1;
            bool connLocal = false;

            #region get our connection...

            // The connection is opened here only if not already open, and closed in finally only
            // when this call opened it.
            if (this.PhdAdoClass.State != ConnectionState.Open)
            {
                this.PhdAdoClass.openConnection();
                connLocal = true;
            }

            try
            {
                this.PhdAdoClass.clearParameters();
                this.PhdAdoClass.AddInputParameter<int>( "inScenId", scenId );

                // With no rows for the scenario, max returns SQL NULL; what ExecuterScalar makes
                // of that decides whether the first sequence is 0 or an error. With a max of 7 the
                // result is 8.
                retVal = PhdAdoClass.ExecuterScalar<int>( "select max(QualifierSequence) from Corp.QualifierType where CorpScenarioId = @inScenId;", CommandType.Text );
            }
            catch ( PhdDbException ex )
            {
                throw new PhdDbException( ex.Message );
            }
            finally
            {
                if (connLocal)
                {
                    this.PhdAdoClass.closeConnection();
                }  // if
            }

            // At int.MaxValue the increment wraps to int.MinValue instead of throwing.
            unchecked
            {
                ++retVal;
            }

            #endregion

            return retVal;
        }  // getNextSeq()

    }  // public class CorpQualifierTypeClass

} // namespace
