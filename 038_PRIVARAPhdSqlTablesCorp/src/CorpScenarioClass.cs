using System;
using System.Data;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.Corp
    {
    /// <summary>
    /// ClassName:    CorpScenario
    /// </summary>
    public class CorpScenarioClass : phdSqlBaseTable<CorpScenarioStruc>
        {
        #region class member declarations

        // singleton
        private static readonly CorpScenarioClass instance = new CorpScenarioClass();

        /// <summary>
        /// Self Instance.  Singleton intializer
        /// </summary>
        /// <returns></returns>
        public static CorpScenarioClass CorpScenarioClassInstance
            {
            get
                {
                return instance;
                }
            }

        /// <summary>
        /// Gives a separate instance with its own lock object, so its reads and writes are not
        /// serialized against the singleton's.
        /// </summary>
        public static CorpScenarioClass CorpScenarioClassNewInstance( string dalLabel )
            {
            return new CorpScenarioClass( dalLabel );
            }

        /// <summary>
        /// Per-instance lock. Reads and writes are serialized only among callers that share this
        /// instance.
        /// </summary>
        private Object lockObj = null;


        public SequenceGenerator seqGenerator = null;



        #endregion class member declarations

        /// <summary>
        /// Constructor that shouldn't be used.  Use the singleton initializer!
        /// </summary>
        internal CorpScenarioClass()
            : base( )
            {
            // Builds the select and upsert text once. Every PrepRead and UpsertTable relies on it,
            // so it must finish before any query runs.
            this.setupSqlStatements();
            this.lockObj = new Object();
            }
        /// <summary>
        /// Constructor for Adhoc calls where the ADO layer already exists.
        /// </summary>
        /// <param name="ado"></param>
        internal CorpScenarioClass( IPhdAdo ado )
            : base( )
            {
            this.setupSqlStatements();
            this.lockObj = new Object();
            // Adopts the caller's ado layer, so this instance shares that object's connection and
            // parameter list.
            this.PhdAdoClass = ado;
            }

        /// <summary>
        /// Constructor that creates an sqlClass instance
        /// </summary>
        internal CorpScenarioClass( string dalLabel )
            : base( dalLabel )
            {
            this.setupSqlStatements();
            this.lockObj = new Object();
            }

        /// <summary>
        /// Returns a new list on every call, unlike the reads that reuse the work list. The
        /// connection is opened unconditionally and closed in finally whenever it is not already
        /// closed.
        /// </summary>
        public phdBaseListCl<ScenarioIdLabelStruc> getIdAndLabel()
            {
            ScenarioIdLabelStruc workStruct;
            phdBaseListCl <ScenarioIdLabelStruc> p_workList = new phdBaseListCl<ScenarioIdLabelStruc>();
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>( "inDummy", 0 );
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.getIdAndLabel";
            try
                {
                PhdAdoClass.openConnection();
                PhdAdoClass.ExecuteReader();
                while( PhdAdoClass.Read() )
                    {
                    workStruct = new ScenarioIdLabelStruc();
                    workStruct.ScenarioId = PhdAdoClass.GetInt32( 0 );
                    // Labels are trimmed, so trailing padding from the column is not returned.
                    workStruct.Label = PhdAdoClass.GetString( 1 ).Trim();
                    p_workList.Add( workStruct );
                    }
                }
            catch( Exception e )
                {
                throw new Exception( "Reading the Scenario Id and Label failed.", e );
                }
            finally
                {
                if( this.PhdAdoClass.State != System.Data.ConnectionState.Closed )
                    PhdAdoClass.closeConnection();
                }
            return p_workList;
            }


        /// <summary>
        /// Read all the rows from the CorpScenario table
        /// </summary>
        public override phdBaseListCl<CorpScenarioStruc> getAll()
            {
            // Returns the instance's work list itself, so the next read on this instance clears
            // and refills what the caller holds.
            PrepRead();
            //And then execute based on the current state of this object
            doTheRead();
            return this.workList;
            }

        public void DeleteUserRow( string dbName )
            {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>( "dummy", 10 );
            PhdAdoClass.AddInputParameter<string>( "dbName", dbName );
            PhdAdoClass.CmdType = CommandType.Text;
            // db_id returns NULL for a name that is not a database on the server, and NULL matches
            // no DatabaseId. An unknown name therefore deletes nothing rather than failing.
            PhdAdoClass.CmdText = "delete from PhdUsers.PhdUser.UserDb\r\n" +
                                    "          where DatabaseId = db_id(@dbName);";
            try
                {
                PhdAdoClass.openConnection();
                PhdAdoClass.ExecuteNonQuery();
                }
            catch( Exception e )
                {
                throw new Exception( "Unable to remove the User information for the restored database. This information should be removed manually.  Server Error -> " + e.Message );
                }
            finally
                {
                if( this.PhdAdoClass.State != System.Data.ConnectionState.Closed )
                    PhdAdoClass.closeConnection();
                }
            }

        public bool validScenario( int scenarioId )
            {
            bool valid = false;
            bool needToClose = false;
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>( "inScenId", scenarioId );
            try
                {
                // OpenConn's result is kept so CloseConn receives the same flag in finally.
                needToClose = this.OpenConn();
                // Any matching row makes the id valid, and zero rows gives false.
                if( this.PhdAdoClass.ExecuterScalar<int>( "select count(s.CorpScenarioId) from corp.Scenario s where s.CorpScenarioId = @inScenId", System.Data.CommandType.Text ) > 0 )
                    valid = true;
                }
            catch( Exception e )
                {
                throw new Exception( "Unable to read the Scenario for the valid scenario tests.", e );
                }
            finally
                {
                if( this.PhdAdoClass.State != System.Data.ConnectionState.Closed )
                    this.CloseConn( needToClose );
                }
            return valid;
            }


        /// <summary>
        /// Get a CorpScenario record using the Primary Key
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public override phdBaseListCl<CorpScenarioStruc> getByPk( CorpScenarioStruc struc )
            {
            //Read via the base method
            PrepRead( struc.CorpScenarioId );
            //And then execute based on the current state of this object
            doTheRead();


            return this.workList;
            }

        /// <summary>
        /// Does not touch the work list. If several rows come back, the label of the last one read
        /// is returned.
        /// </summary>
        public string getSingleLabel( int scenId )
            {
            bool needToClose = false;
            PrepRead( scenId );
            try
                {
                needToClose = OpenConn( );
                PhdAdoClass.ExecuteReader();
                PrimeOrdinals();
                while( PhdAdoClass.Read() )
                    {
                    fillWorkStruct();
                    }
                }
            catch( Exception e )
                {
                throw new Exception( "Unable to read the CorpScenario table.", e );
                }
            finally
                {
                CloseConn( needToClose );
                }
            return this.workStruct.label;
            }


        /// <summary>
        /// Prime the primary key fields from a single incoming value. 
        /// </summary>
        /// <param name="inCorpScenarioId"></param>
        /// <returns></returns>
        public CorpScenarioStruc primePkFields( int inCorpScenarioId )
            {
            // Clear sets the id to -1 and Status to Unchanged, and then only the id is replaced.
            // The result is a key-only struct suitable for getByPk.
            CorpScenarioStruc workStruct = new CorpScenarioStruc();

            workStruct.Clear();
            workStruct.CorpScenarioId = inCorpScenarioId;
            return workStruct;
            }


        /// <summary>
        /// get a row by a unique label passed via a structure.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public override phdBaseListCl<CorpScenarioStruc> getByLabel( CorpScenarioStruc struc )
            {
            return getByLabel( struc.Label );
            }

        /// <summary>
        /// Read the CorpScenario key structure given the label.  This query only works if the label is unique!
        /// </summary>
        /// <param name="inLabel"></param>
        public virtual phdBaseListCl<CorpScenarioStruc> getByLabel( string inLabel )
            {
            bool needToClose = false;
            // The work list is cleared before reading, so a label with no match returns an empty
            // list.
            PrepRead( inLabel );
            this.WorkList.Clear();

            //Thread LOCK
            lock( this.lockObj )
                {
                try
                    {
                    needToClose = this.OpenConn( );
                    ReadRows();
                    }
                catch( Exception e )
                    {
                    throw new Exception( "Unable to read the Corp.Scenario table.", e );
                    }
                finally
                    {
                    CloseConn( needToClose );
                    }
                } //End of Thread lock
            return WorkList;
            }

        /// <summary>
        /// Write the whole CorpScenario table to the database
        /// </summary>
        public override void setAll()
            {
            CorpScenarioStruc struc = new CorpScenarioStruc();

            bool needToClose = false;
            //Thread LOCK
            lock( this.lockObj )
                {
                try
                    {
                    // Every delete, update and insert below runs on the connection opened here,
                    // because deleteByPk and AddDefaultLinks open none of their own.
                    needToClose = OpenConn( );

                    // Rows queued in DeletedList are deleted first. Rows still in the list are
                    // then written in the order Deletable, Changed, Added.
                    for( int iDel = 0; iDel < workList.DeletedList.Count; iDel++ )
                        deleteByPk( workList.DeletedList[iDel] );
                    for( int iCursor = 0; iCursor < workList.Count; iCursor++ )
                        {
                        struc = this.workList[iCursor];
                        if( struc.Status == RecordStatus.Delete )
                            {
                            SetRow( ref struc ); ;
                            }

                        }
                    for( int iCursor = 0; iCursor < workList.Count; iCursor++ )
                        {
                        struc = this.workList[iCursor];
                        if( struc.Status == RecordStatus.Change )
                            {
                            SetRow( ref struc ); ;
                            this.workList[iCursor] = struc;
                            }
                        }
                    for( int iCursor = 0; iCursor < workList.Count; iCursor++ )
                        {
                        struc = this.workList[iCursor];
                        if( struc.Status == RecordStatus.Insert )
                            {
                            SetRow( ref struc );
                            this.workList[iCursor] = struc;
                            }
                        }    
                    // Cleared only after every write succeeds, so after an exception the queued
                    // deletes remain for the next setAll.
                    this.workList.DeletedList.Clear(); 
                    }
                catch( Exception exc )
                    {
                    //Stop the transaction
                    PhdAdoClass.TransactionError = true;
                    throw new System.Exception( exc.Message );
                    }
                finally
                    {
                    CloseConn( needToClose );
                    }
                } //End of Thread lock
            }

        /// <summary>
        /// Returns the caller's struct after the write. An Added or Changed row comes back with
        /// Status Unchanged, and an Added row also carries the new id.
        /// </summary>
        public override CorpScenarioStruc setById( CorpScenarioStruc struc )
            {
            bool needToClose = false;
            //Thread LOCK
            lock( this.lockObj )
                {
                try
                    {
                    needToClose = OpenConn( );
                    SetRow( ref struc );
                    }
                catch( Exception exc )
                    {
                    //Stop the transaction
                    PhdAdoClass.TransactionError = true;
                    throw new System.Exception( exc.Message );
                    }
                finally
                    {
                    CloseConn( needToClose );
                    }

                } //End of LOCK
            return struc;
            }

        /// <summary>
        /// Insert or Update rows, depending on the status field in the structure.
        /// </summary>
        /// <param name="struc"></param>
        private void SetRow( ref CorpScenarioStruc struc )
            {
            // Unchanged, or any status not listed, falls to default and writes nothing.
            switch( struc.Status )
                {
                case RecordStatus.Insert:
                    // The output id replaces the struct's id. Default links are added only when
                    // that id is positive.
                    struc.CorpScenarioId = UpsertTable( ref struc, this.PhdAdoClass );
                    if( struc.CorpScenarioId > 0 )
                        AddDefaultLinks( struc.CorpScenarioId );
                    break;
                case RecordStatus.Change:
                    UpsertTable( ref struc, this.PhdAdoClass );
                    break;
                case RecordStatus.Delete:
                    deleteByPk( struc );
                    break;
                default:
                    return;
                }
            }

        #region special Methods
        /// <summary>
        /// Runs on the caller's already open connection. CmdType returns to Text only on success;
        /// after a failure it stays StoredProcedure.
        /// </summary>
        private void AddDefaultLinks( int scenId )
            {
            //I had to use a SP, because the ado layer just wouldn't execute
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>( "inScenId", scenId );
            PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "Corp.Ins_NewLinkFromScenario";
            try
                {
                PhdAdoClass.ExecuteNonQuery();
                this.PhdAdoClass.CmdType = System.Data.CommandType.Text;
                }
            catch( Exception e )
                {
                throw new Exception( "Adding Defaults failed.", e );
                }
            }

        #endregion

        /// <summary>
        /// Delete a CorpScenario, given its Primary Key - CorpScenarioId.
        /// </summary>
        /// <param name="struc"></param>
        private void deleteByPk( CorpScenarioStruc struc )
            {
            // Opens no connection, so callers must already have one open.
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>( "inCorpScenarioId", struc.CorpScenarioId );
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = "delete from Corp.Scenario " +
                                          "where (CorpScenarioId = @inCorpScenarioId);";
            try
                {
                PhdAdoClass.ExecuteNonQuery();
                }
            catch( Exception e )
                {
                throw new Exception( "Unable to delete Corp. Scenario record using the Primary Key.", e );
                }
            }


        /// <summary>
        /// Prepare the stored procedure parameters that is used to Update or Insert CorpScenario values.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="phdAdo"></param>
        private void SetupUpdate( CorpScenarioStruc struc, IPhdAdo phdAdo )
            {
            // Parameter order matters. outAutoId is added last because UpsertTable reads the
            // output at index Parameters.Count - 1.
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>( "inCorpScenarioId", struc.CorpScenarioId );
            phdAdo.AddInputParameter<string>( "inLabel", struc.label );
            phdAdo.AddInputParameter<string>( "inAbbr", struc.Abbr );
            phdAdo.AddInputParameter<bool>( "inDoNotDelete", struc.DoNotDelete );
            phdAdo.AddOutputParameter<int>( "outAutoId" );
            }


        /// <summary>
        /// Update a CorpScenario Table Record.
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="phdAdo"></param>
        /// <returns></returns>
        private int UpsertTable( ref CorpScenarioStruc struc, IPhdAdo phdAdo )
            {
            int autoInt;

            SetupUpdate( struc, phdAdo );
            // With the five parameters from SetupUpdate, Count - 1 = 4 points at outAutoId.
            autoInt = phdAdo.ExecuteNonQueryOut( PhdSqlCode.UpsertStatement, CommandType.Text, PhdAdoClass.Command.Parameters.Count - 1 );
            struc.Status = RecordStatus.Clean;   //So that this is inserted only once
            return autoInt;
            }

        /// <summary>
        /// Prepare the sql statement for reading all rows
        /// </summary>
        private void PrepRead()
            {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = System.Data.CommandType.Text;
            // cs is the alias passed to BuildSelectStatment in setupSqlStatements, and every
            // appended clause must use that same alias.
            PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " order by cs.Label; ";
            }

        /// <summary>
        /// Prepare SQL for reading a Corp.Scenario row by the Unique Label Column.
        /// </summary>
        /// <param name="inLabel"></param>
        private void PrepRead( string inLabel )
            {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<string>( "inLabel", inLabel );
            PhdAdoClass.CmdType = System.Data.CommandType.Text;
            // Label is treated as unique. A duplicated label puts more than one row in the list.
            PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " where (cs.Label = @inLabel)";
            }

        /// <summary>
        /// Prepare SQL for reading a Corp.Scenario row by Id.
        /// </summary>
        /// <param name="inId"></param>
        private void PrepRead( int inId )
            {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>( "inId", inId );
            PhdAdoClass.CmdType = System.Data.CommandType.Text;
            PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " where (cs.CorpScenarioId = @inId)";
            }

        /// <summary>
        /// Read the rows from the database and put into a workList structure.
        /// </summary>
        private void ReadRows()
            {
            PhdAdoClass.ExecuteReader();
            // Ordinals must be primed after ExecuteReader and before the first fillWorkStruct,
            // which reads the positions they set.
            PrimeOrdinals();
            while( PhdAdoClass.Read() )
                {
                fillWorkStruct();
                // workStruct is rebuilt for every row and Add receives a copy of the struct, so
                // list entries share no state with it.
                this.workList.Add( workStruct );
                }
            }

        /// <summary>
        /// Fill the structure from an ADO call.
        /// </summary>
        protected override void fillWorkStruct()
            {
            // A new struct per row keeps values from the previous row from carrying over.
            workStruct = new CorpScenarioStruc();

            //define all the fields
            workStruct.CorpScenarioId = PhdAdoClass.GetInt32( CorpScenarioConst.CorpScenarioIdPos );
            workStruct.Label = PhdAdoClass.GetString( CorpScenarioConst.LabelPos ).Trim();
            workStruct.Abbr = PhdAdoClass.GetString( CorpScenarioConst.AbbrPos ).Trim();
            workStruct.DoNotDelete = PhdAdoClass.GetBoolean( CorpScenarioConst.DoNotDeletePos );
            }


        /// <summary>
        /// method to find the ordinal.  This part of the ADO information is not exactly thread safe.
        /// </summary>
        private void PrimeOrdinals()
            {
            // Get the data from the reader
            CorpScenarioConst.CorpScenarioIdPos = PhdAdoClass.GetOrdinal( "CorpScenarioId" );
            // These positions are static and shared by every instance. The names must match the
            // columns produced by the base select.
            CorpScenarioConst.LabelPos = PhdAdoClass.GetOrdinal( "Label" );
            CorpScenarioConst.AbbrPos = PhdAdoClass.GetOrdinal( "Abbr" );
            CorpScenarioConst.DoNotDeletePos = PhdAdoClass.GetOrdinal( "DoNotDelete" );
            }

        /// <summary>
        /// utility method for reads
        /// </summary>
        private void doTheRead()
            {
            bool needToClose = false;
            //Thread LOCK
            lock( this.lockObj )
                {
                // Clearing inside the lock keeps another reader of this instance from interleaving
                // rows into the same list.
                this.WorkList.Clear();
                try
                    {
                    needToClose = this.OpenConn( );
                    ReadRows();
                    }
                catch( Exception e )
                    {
                    throw new Exception( "Unable to read the CorpScenario table.", e );
                    }
                finally
                    {
                    CloseConn( needToClose );
                    }
                } //End of Thread lock
            }

        /// <summary>
        /// Setup the sql code item for building sql statements.  -- This is call in the constructor.  Better hope that code gets done before any access is attempted. 
        /// </summary>
        private void setupSqlStatements()
            {
            this.TableName = "Scenario";
            // Setup the phdSqlCode Object to Build the Base SQL statements
            try
                {

                this.PhdSqlCode.BuildSelectStatment( this.TableName, "Corp", "cs" );
                //All tables have an upsert
                this.PhdSqlCode.BuildUpsertStatment( this.TableName, "Corp", "cs" );
                }
            catch( Exception e )
                {
                throw new Exception( e.Message );
                }

            this.seqGenerator = new SequenceGenerator( -1, -1 );
            }


        /// <summary>
        /// Internal Event Handler for an add within the list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        protected override void ListAddEventHandler( object sender, CorpScenarioStruc data )
            {
            PhdDbEventArgs<CorpScenarioStruc> args = new PhdDbEventArgs<CorpScenarioStruc>( data, "CorpScenarioList" );
            this.evMgr.Fire<CorpScenarioEvEnum, PhdDbEventArgs<CorpScenarioStruc>>( CorpScenarioEvEnum.CorpScenarioListAdded, this, args );
            this.workList.ListDirty = true;
            return;
            }

        /// <summary>
        /// Internal Event Handler for a change within the list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        protected override void ListChangeEventHandler( object sender, CorpScenarioStruc data )
            {
            PhdDbEventArgs<CorpScenarioStruc> args = new PhdDbEventArgs<CorpScenarioStruc>( data, "CorpScenarioList" );
            this.evMgr.Fire<CorpScenarioEvEnum, PhdDbEventArgs<CorpScenarioStruc>>( CorpScenarioEvEnum.CorpScenarioListChanged, this, args );
            // A row marked Deletable is also queued in DeletedList, which setAll deletes before
            // anything else.
            if( data.Status == RecordStatus.Delete )
                this.WorkList.saveToDeleted( data );

            workList.ListDirty = true;
            }

        /// <summary>
        /// Internal Event Handler for a delete within the list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        protected override void ListDeleteEventHandler( object sender, CorpScenarioStruc data )
            {
            PhdDbEventArgs<CorpScenarioStruc> args = new PhdDbEventArgs<CorpScenarioStruc>( data, "CorpScenarioList" );
            this.evMgr.Fire<CorpScenarioEvEnum, PhdDbEventArgs<CorpScenarioStruc>>( CorpScenarioEvEnum.CorpScenarioListDeleted, this, args );
            this.workList.ListDirty = true;
            }

        #region schema file build
        /// <summary>
        /// The column names here are the same ones PrimeOrdinals looks up in the reader.
        /// </summary>
        protected void buildTableSchema()
            {
            this.createDataTable( "CorpScenario" );

            this.buildTableSchema( "CorpScenarioId", "int", true );
            this.buildTableSchema( "Label", "string" );
            this.buildTableSchema( "Abbr", "string" );
            this.buildTableSchema( "DoNotDelete", "bool" );
            }
        #endregion schema file build

        /// <summary>
        /// Runs the same procedure as AddDefaultLinks, but wraps no errors and leaves CmdType as
        /// StoredProcedure. The connection must already be open.
        /// </summary>
        internal void AddScenarioLinks( int scenId )
            {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>( "inScenId", scenId );
            PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.Ins_NewLinkFromScenario";
            PhdAdoClass.ExecuteNonQuery();
            }

        /// <summary>
        /// Opens the given ado only if it is not already open, and closes it only in that case, so
        /// a caller's open connection stays open.
        /// </summary>
        public int getDefaultScenarioId( IPhdAdo ado )
            {
            int defaultId = -1;
            bool needToClose = false;
            if( ado.State != System.Data.ConnectionState.Open )
                {
                ado.openConnection();
                needToClose = true;
                }
            try
                {
                ado.clearParameters();
                defaultId = ado.ExecuterScalar<int>( "select (cs.CorpScenarioId) from Corp.Scenario cs where (cs.DoNotDelete = 1);", CommandType.Text );
                }
            catch( PhdDbException e )
                {
                // Only PhdDbException is caught and rethrown as a new PhdDbException carrying its
                // message. Other exceptions pass through unchanged.
                throw new PhdDbException( e.Message );
                }
            finally
                {
                if( needToClose )
                    ado.closeConnection();
                }
            return defaultId;
            }

        /// <summary>
        /// Same query, run against this instance's own ado layer with the same open and close rule.
        /// </summary>
        public int getDefaultScenarioId()
            {
            int defaultId = -1;
            bool needToClose = false;
            if( this.PhdAdoClass.State != System.Data.ConnectionState.Open )
                {
                this.PhdAdoClass.openConnection();
                needToClose = true;
                }
            try
                {
                this.PhdAdoClass.clearParameters();
                defaultId = this.PhdAdoClass.ExecuterScalar<int>( "select (cs.CorpScenarioId) from Corp.Scenario cs where (cs.DoNotDelete = 1);", CommandType.Text );
                }
            catch( PhdDbException e )
                {
                throw new PhdDbException( e.Message );
                }
            finally
                {
                if( needToClose )
                    this.PhdAdoClass.closeConnection();
                }
            return defaultId;
            }




        } //ends the CorpScenarioClass class
    } // namespace end 
