/*
 * Reads and writes rows of the Corp.Qualifier table through the IPhdAdo object in PhdAdoClass,
 * keeping the rows as CorpQualifierStruc values in the inherited work list. A read first calls one
 * of the PrepRead overloads to set the command text and parameters, then runs the reader under
 * lockObj, filling one struct per row through column ordinals looked up by name. Writes walk the
 * work list and route each row by its RecordStatus, through SetRow, either to the generated upsert
 * statement or to a delete stored procedure; a failure sets TransactionError on the ado object and
 * rethrows. The result of OpenConn is handed to CloseConn in a finally block, so each call pairs
 * its own open and close. Further methods load the qualifiers linked to a scenario and qualifier
 * type, insert through a stored procedure, and fetch single default values with scalar queries.
 */
using System;
using System.Data;
using System.Text;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// Table wrapper for Corp.Qualifier, built on phdSqlBaseTable with CorpQualifierStruc as the
    /// row type.
    /// </summary>
    public class CorpQualifierClass : phdSqlBaseTable<CorpQualifierStruc>{

        /// <summary>
        /// Serializes reads and writes on this instance; every constructor creates it, and the lock
        /// is per instance, not shared.
        /// </summary>
        private object lockObj;

        /// <summary>
        /// Shared instance, built with the parameterless constructor when the class is first
        /// initialized.
        /// </summary>
        private static readonly CorpQualifierClass instance = new CorpQualifierClass();
        public static CorpQualifierClass CorpQualifierClassInstance
        {
            get
            {
                return instance;
            }

        }

        //Public Methods
        public static CorpQualifierClass CorpQualifierClassNewInstance( string dalLabel )
        {
            // Returns a separate instance built through the base constructor that takes the label,
            // rather than the shared instance.
            return new CorpQualifierClass( dalLabel );
        }

        /// <summary>
        /// Each constructor calls setupSqlStatements first, because PrepRead and UpsertTable use
        /// the select and upsert text it builds in PhdSqlCode.
        /// </summary>
        internal CorpQualifierClass( )
        {
            setupSqlStatements( );
            lockObj = new object( );
        }

        public CorpQualifierClass( IPhdAdo ado )
        {
            setupSqlStatements( );
            lockObj = new object( );
            // Uses the supplied data-access object in place of whatever the base class sets up.
            PhdAdoClass = ado;
        }


        ~CorpQualifierClass( )
        {
            
            // Runs on the finalizer thread when the garbage collector reclaims the instance, so
            // the time of removal is not predictable.
            TableIdCl.removeFromList( PhdAdoClass );
        }

        internal CorpQualifierClass( string dalLabel ):base( dalLabel )
        {
            setupSqlStatements( );
            lockObj = new object( );
        }


        /// <summary>
        /// Loads every row, ordered by Label, and returns workList as refilled by doTheRead.
        /// </summary>
        public override phdBaseListCl<CorpQualifierStruc> getAll( )
        {
            PrepRead( );
            doTheRead();
            return workList;
        }


        /// <summary>
        /// Only CorpQualifierId of the argument is used; the other fields are ignored.
        /// </summary>
        public override phdBaseListCl<CorpQualifierStruc> getByPk( CorpQualifierStruc struc )
        {
            PrepRead(struc.CorpQualifierId);
            doTheRead();
            return workList;
        }

        /// <summary>
        /// Builds a key-only argument for getByPk: Clear resets the other fields, then the id is
        /// set, so primePkFields(7) yields a struct with id 7.
        /// </summary>
        public CorpQualifierStruc primePkFields( int inCorpQualifierId )
        {
            CorpQualifierStruc struc = new CorpQualifierStruc( );
            struc.Clear( );
            struc.CorpQualifierId = inCorpQualifierId;

            return struc;
        }

        public override phdBaseListCl<CorpQualifierStruc> getByLabel( CorpQualifierStruc struc )
        {
            return this.getByLabel( struc.label );
        }

        /// <summary>
        /// Reads the rows whose Label equals inLabel, with the same clear, open, read and close
        /// steps as doTheRead but its own error message; the inner exception is kept.
        /// </summary>
        public virtual phdBaseListCl<CorpQualifierStruc> getByLabel( string inLabel )
        {
            bool connectionWasOpen = false;

            PrepRead( inLabel );
            // The list is emptied before reading, so the result holds only the rows of this query.
            base.WorkList.Clear( );
            lock( lockObj )
            {
                try
                {
                    connectionWasOpen = OpenConn( false );
                    ReadRows( );

                }
                catch( Exception error )
                {
                    string msg = "Unable to read the Corp.Qualifier table.";
                    throw new Exception( msg, error );
                }
                finally
                {
                    CloseConn( connectionWasOpen );
                }
            }
            return base.WorkList;
        }

        /// <summary>
        /// Applies pending rows in three passes over the whole list: deletes first, then changes,
        /// then inserts, so each kind is finished before the next starts; rows with any other
        /// status are skipped.
        /// </summary>
        public override void setAll( )
        {
            CorpQualifierStruc struc = new CorpQualifierStruc( );
            bool connectionWasOpen = false;

            lock( lockObj )
            {
                try
                {
                    connectionWasOpen = OpenConn( false );
                    for( int i = 0; i < workList.Count; i++ )
                    {
                        struc = workList[i];
                        if( struc.Status == RecordStatus.Delete )
                        {
                            SetRow( ref struc );
                        }
                    }
                    for( int i = 0; i < workList.Count; i++ )
                    {
                        struc = workList[i];
                        if( struc.Status == RecordStatus.Change )
                        {
                            SetRow( ref struc );
                        }
                    }
                    for( int i = 0; i < workList.Count; i++ )
                    {
                        struc = workList[i];
                        if( struc.Status == RecordStatus.Insert )
                        {
                            SetRow( ref struc );
                        }
                    }

                }
                catch( Exception error )
                {
                    // Marks the shared transaction as failed, then rethrows a new exception that
                    // carries only the message, without the original exception or stack.
                    PhdAdoClass.TransactionError = true;

                    throw new Exception( error.Message );
                }
                finally
                {
                    CloseConn( connectionWasOpen );
                }

            }

        }

        /// <summary>
        /// Same as setAll without the delete pass, so rows marked Delete stay untouched.
        /// </summary>
        public virtual void insertUpdateAll( )
        {
            CorpQualifierStruc struc = new CorpQualifierStruc( );
            bool connectionWasOpen = false;

            lock( lockObj )
            {
                try
                {
                    connectionWasOpen = OpenConn( false );

                    for( int i = 0; i < workList.Count; i++ )
                    {
                        struc = workList[i];
                        if( struc.Status == RecordStatus.Change )
                        {
                            SetRow( ref struc );
                        }
                    }
                    for( int i = 0; i < workList.Count; i++ )
                    {
                        struc = workList[i];
                        if( struc.Status == RecordStatus.Insert )
                        {
                            SetRow( ref struc );
                        }
                    }

                }
                catch( Exception error )
                {
                    PhdAdoClass.TransactionError = true;

                    throw new Exception( error.Message );
                }
                finally
                {
                    CloseConn( connectionWasOpen );
                }

            }

        }

        /// <summary>
        /// Only the delete pass of setAll; changed and new rows are left alone.
        /// </summary>
        public virtual void DeleteAll( )
        {
            CorpQualifierStruc struc = new CorpQualifierStruc( );
            bool connectionWasOpen = false;

            lock( lockObj )
            {
                try
                {
                    connectionWasOpen = OpenConn( false );
                    for( int i = 0; i < workList.Count; i++ )
                    {
                        struc = workList[i];
                        if( struc.Status == RecordStatus.Delete )
                        {
                            SetRow( ref struc );
                        }
                    }

                }
                catch( Exception error )
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception( error.Message );
                }
                finally
                {
                    CloseConn( connectionWasOpen );
                }
            }
        }

        /// <summary>
        /// Writes one row by its status and returns the struct as SetRow left it: for an insert it
        /// holds the new id, and for an insert or change its status is Clean.
        /// </summary>
        public override CorpQualifierStruc setById( CorpQualifierStruc struc )
        {
            bool connectionWasOpen = false;

            lock( lockObj )
            {
                try
                {
                    connectionWasOpen = OpenConn( false );
                    SetRow( ref struc );

                }
                catch( Exception error )
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception( error.Message );
                }
                finally
                {
                    CloseConn( connectionWasOpen );

                }
            }
            return struc;
        }


        /**   PRIVATE METHODS   **/

        private void SetRow( ref CorpQualifierStruc struc )
        {
            // Insert keeps the id returned by the upsert; Change runs the same upsert and drops
            // that id; Delete calls the stored procedure; any other status does nothing.
            switch( struc.Status )
            {
                case RecordStatus.Insert:
                    struc.CorpQualifierId = UpsertTable(ref struc, PhdAdoClass);
                    break;

                case RecordStatus.Change:
                    UpsertTable(ref struc, PhdAdoClass);
                    break;

                case RecordStatus.Delete:
                    deleteByPk( struc );
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Deletes by key through the corp.deleteQualifier stored procedure, passing the id as
        /// inQualifierId; errors are rethrown with the message only.
        /// </summary>
        private void deleteByPk( CorpQualifierStruc struc )
        {
            PhdAdoClass.clearParameters( );
            PhdAdoClass.AddInputParameter<int>( "inQualifierId", struc.CorpQualifierId );
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.deleteQualifier";

            try
            {
                PhdAdoClass.ExecuteNonQuery( );
            }
            catch( Exception error )
            {
                throw new Exception( error.Message );
            }

        }

        /// <summary>
        /// Fills the upsert parameters from the struct, cutting Label to 60 characters and Abbr to
        /// 10; a 75-character label sends only its first 60.
        /// </summary>
        private void SetupUpdate( CorpQualifierStruc struc, IPhdAdo phdAdo )
        {
            phdAdo.clearParameters( );
            phdAdo.AddInputParameter<int>( "inCorpQualifierId", struc.CorpQualifierId );

            if( struc.label.Length > 60 )
            {
                phdAdo.AddInputParameter<string>( "inLabel", struc.label.Substring( 0, 60 ) );
            }
            else
            {
                phdAdo.AddInputParameter<string>( "inLabel", struc.label );
            }


            // A null Abbr is set to empty on the struct value passed in, then sent; a null Notes
            // is sent as empty without changing the struct.
            if( struc.Abbr == null )
            {
                struc.Abbr = string.Empty;
            }
            if( struc.Abbr.Length > 10 )
            {
                phdAdo.AddInputParameter<string>( "inAbbr", struc.Abbr.Substring( 0, 10 ) );
            }
            else
            {
                phdAdo.AddInputParameter<string>( "inAbbr", struc.Abbr );
            }

            phdAdo.AddInputParameter<bool>( "inDoNotDelete", struc.DoNotDelete );

            if( struc.Notes == null )
            {
                phdAdo.AddInputParameter<string>( "inNotes", string.Empty );
            }
            else
            {
                phdAdo.AddInputParameter<string>( "inNotes", struc.Notes );
            }
            // The output parameter must be added last: UpsertTable reads it by the index
            // Parameters.Count-1.
            phdAdo.AddOutputParameter<int>( "outAutoId" );

        }

        /// <summary>
        /// Runs the upsert text and returns the output value; with the six parameters of
        /// SetupUpdate the index is 5, which is outAutoId. It counts parameters on PhdAdoClass
        /// while SetupUpdate filled phdAdo, which match when called from SetRow.
        /// </summary>
        private int UpsertTable( ref CorpQualifierStruc struc, IPhdAdo phdAdo )
        {
            SetupUpdate( struc, phdAdo );
            int sequenceId = phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement,
                                                       CommandType.Text,
                                                       PhdAdoClass.Command.Parameters.Count-1);

            // Only the struct value passed by ref is marked Clean here.
            struc.Status = RecordStatus.Clean;
            return sequenceId;

        }
        /// <summary>
        /// Created in setupSqlStatements with both arguments set to -1.
        /// </summary>
        public SequenceGenerator seqGenerator;

        /// <summary>
        /// All three PrepRead overloads start from BaseSelect, whose table alias is cq, and append
        /// their own tail; this one adds ordering by label.
        /// </summary>
        private void PrepRead( )
        {
            PhdAdoClass.clearParameters( );
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = PhdSqlCode.BaseSelect;
            PhdAdoClass.CmdText += " order by cq.Label; ";
        }

        private void PrepRead(string inLabel)
        {
            PhdAdoClass.clearParameters( );
            PhdAdoClass.AddInputParameter<string>( "inLabel", inLabel );
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText=PhdSqlCode.BaseSelect;
            PhdAdoClass.CmdText += " where (cq.Label = @inLabel)";
        }


        private void PrepRead( int inId )
        {
            PhdAdoClass.clearParameters( );
            PhdAdoClass.AddInputParameter<int>( "inId", inId );
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText=PhdSqlCode.BaseSelect;
            PhdAdoClass.CmdText += " where (cq.CorpQualifierId = @inId)";
        }


        /// <summary>
        /// Looks up the column ordinals once per result set, before the loop, since fillWorkStruct
        /// reads every column by those positions; each row read is added to workList.
        /// </summary>
        private void ReadRows( )
        {
            PhdAdoClass.ExecuteReader( );
            PrimeOrdinals( );

            while( PhdAdoClass.Read( ) )
            {
                fillWorkStruct( );
                workList.Add( workStruct );
            }

        }

        /// <summary>
        /// Trims every string column; OriginalLabel and Label start out equal, so a later change to
        /// Label can be compared with the value read.
        /// </summary>
        protected override void fillWorkStruct( )
        {
            workStruct = new CorpQualifierStruc( );
            workStruct.CorpQualifierId = PhdAdoClass.GetInt32(CorpQualifierConst.CorpQualifierIdPos);
            workStruct.OriginalLabel = PhdAdoClass.GetString(CorpQualifierConst.LabelPos).Trim();
            workStruct.Label = workStruct.OriginalLabel;
            workStruct.Abbr = PhdAdoClass.GetString(CorpQualifierConst.AbbrPos).Trim();
            workStruct.DoNotDelete = PhdAdoClass.GetBoolean( CorpQualifierConst.DoNotDeletePos );
            workStruct.Notes = PhdAdoClass.GetString( CorpQualifierConst.NotesPos ).Trim( );
        }

        /// <summary>
        /// Stores the ordinals in static fields of CorpQualifierConst, which every instance shares.
        /// </summary>
        private void PrimeOrdinals( )
        {
            CorpQualifierConst.CorpQualifierIdPos = PhdAdoClass.GetOrdinal("CorpQualifierId");
            CorpQualifierConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
            CorpQualifierConst.AbbrPos = PhdAdoClass.GetOrdinal("Abbr");
            CorpQualifierConst.DoNotDeletePos = PhdAdoClass.GetOrdinal("DoNotDelete");
            CorpQualifierConst.NotesPos = PhdAdoClass.GetOrdinal("Notes");
        }

        /// <summary>
        /// Shared read path for getAll and getByPk: clears the list, opens the connection, reads
        /// and closes, all under lockObj; errors are wrapped with the inner exception kept.
        /// </summary>
        private void doTheRead( )
        {
            bool connectionWasOpen = false;
            lock( lockObj )
            {
                base.WorkList.Clear( );
                try
                {
                    connectionWasOpen = OpenConn( false );
                    ReadRows( );
                }
                catch( Exception error )
                {
                    string msg = "Unable to read the CorpQualifier table.";
                    throw new Exception( msg, error );
                }
                finally
                {
                    CloseConn( connectionWasOpen );
                }
            }
        }


        /// <summary>
        /// Sets TableName and builds the select and upsert text for table Qualifier in schema Corp
        /// with alias cq, the alias the PrepRead filters use; errors are rethrown with the message
        /// only.
        /// </summary>
        private void setupSqlStatements( )
        {
            TableName = "Qualifier";
            try
            {
                PhdSqlCode.BuildSelectStatment( TableName, "Corp", "cq" );
                PhdSqlCode.BuildUpsertStatment( TableName, "Corp", "cq" );
            }
            catch( Exception error )
            {
                throw new Exception( error.Message );
            }
            seqGenerator = new SequenceGenerator( -1, -1 );

        }

        /// <summary>
        /// Each list handler fires its own event with the row and the list name
        /// "CorpQualifierList", then sets ListDirty.
        /// </summary>
        protected override void ListAddEventHandler( object sender, CorpQualifierStruc data )
        {
            PhdDbEventArgs<CorpQualifierStruc> e = new PhdDbEventArgs<CorpQualifierStruc>( data, "CorpQualifierList" );
            evMgr.Fire( CorpQualifierEvEnum.CorpQualifierListAdded, this, e );

            workList.ListDirty = true;
        }

        /// <summary>
        /// Besides the event, a row whose status is Delete is also saved with saveToDeleted.
        /// </summary>
        protected override void ListChangeEventHandler( object sender, CorpQualifierStruc data )
        {
            PhdDbEventArgs<CorpQualifierStruc> e = new PhdDbEventArgs<CorpQualifierStruc>( data, "CorpQualifierList" );
            evMgr.Fire( CorpQualifierEvEnum.CorpQualifierListChanged, this, e );
            if( data.Status == RecordStatus.Delete )
            {
                base.WorkList.saveToDeleted( data );
            }

            workList.ListDirty = true;
        }
        protected override void ListDeleteEventHandler( object sender, CorpQualifierStruc data )
        {
            PhdDbEventArgs<CorpQualifierStruc> e = new PhdDbEventArgs<CorpQualifierStruc>( data, "CorpQualifierList" );
            evMgr.Fire( CorpQualifierEvEnum.CorpQualifierListDeleted, this, e );

            workList.ListDirty = true;
        }

        /// <summary>
        /// Builds a DataTable named CorpQualifier with one column per stored field plus RowAction;
        /// only CorpQualifierId gets the extra true argument.
        /// </summary>
        protected void buildTableSchema( )
        {
            this.createDataTable( "CorpQualifier" );
            base.buildTableSchema( "CorpQualifierId", "int", true );
            base.buildTableSchema( "Label", "string" );
            base.buildTableSchema("Abbr", "string");
            base.buildTableSchema( "DoNotDelete", "bool" );
            base.buildTableSchema( "Notes", "string" );
            base.buildTableSchema( "RowAction", "int" );
        }

        /// <summary>
        /// Loads the qualifiers linked to one scenario and qualifier type through
        /// ScenarioQualifierLink, ordered by QualifierSequence. It takes no lock and opens the
        /// connection itself, and the finally block closes it whenever it is not closed, including
        /// a connection the caller had opened.
        /// </summary>
        public virtual phdBaseListCl<CorpQualifierStruc> getByQualifierType(int scenId, int qualifierTypeId) 
        {
            Clear();
            this.PhdAdoClass.clearParameters();
            this.PhdAdoClass.AddInputParameter<int>("inqualifierTypeId", qualifierTypeId);
            this.PhdAdoClass.AddInputParameter<int>("inScenId", scenId);
            // The column order of this select must stay 0 to 6, because fillWorkStructA reads the
            // columns by fixed position.
            PhdAdoClass.CmdText = @"select cq.CorpQualifierId, cq.Label,cq.Abbr, cq.DoNotDelete, cq.Notes,
                 csql.CorpQualifierTypeId, cs.CorpScenarioId
          from Corp.Qualifier cq
          inner join Corp.ScenarioQualifierLink csql on
            csql.CorpQualifierId = cq.CorpQualifierId
          inner join Corp.Scenario cs on 
            cs.CorpScenarioId = csql.CorpScenarioId
          where (csql.CorpQualifierTypeId = @inqualifierTypeId and 
                 cs.CorpScenarioId = @inScenId)
          order by csql.QualifierSequence; ";
            PhdAdoClass.CmdType = CommandType.Text;
            try
            {
                PhdAdoClass.openConnection();
                PhdAdoClass.ExecuteReader();
                while( PhdAdoClass.Read( ) )
                {
                    this.fillWorkStructA(true);
                    this.workList.AddFromRead(workStruct);
                }

            }
            catch( Exception error_ )
            {
                throw new Exception("Unable to load Qualifiers by Scenario.", error_);
            }
            finally
            {
                if( PhdAdoClass.State != ConnectionState.Closed )
                {
                    PhdAdoClass.closeConnection();
                }
            }

            return workList;
        }

        /// <summary>
        /// Reads the row by position, in the column order of the getByQualifierType select. With
        /// fillAll, columns 5 and 6 give the type and scenario, and a type id above zero sets InUse
        /// and DoNotDelete to true, overriding column 3; for example, type 3 gives both true, and 0
        /// gives both false.
        /// </summary>
        protected void fillWorkStructA(bool fillAll = false)
        {
            workStruct = new CorpQualifierStruc();
            workStruct.CorpQualifierId = this.PhdAdoClass.GetInt32(0);
            workStruct.Label = PhdAdoClass.GetString(1).Trim();
            workStruct.Abbr = PhdAdoClass.GetString(2).Trim();
            workStruct.DoNotDelete = PhdAdoClass.GetBoolean(3);
            workStruct.Notes = PhdAdoClass.GetString(4).Trim();
            if (fillAll == true)
            {
                workStruct.QualTypeId = this.PhdAdoClass.GetInt32(5);
                workStruct.ScenarioId = this.PhdAdoClass.GetInt32(6);
                if (workStruct.QualTypeId > 0)
                {
                    workStruct.InUse = true;
                    workStruct.DoNotDelete = true;
                }
                else
                {
                    workStruct.InUse = false;
                    workStruct.DoNotDelete = false;
                }
            }
        }

        /// <summary>
        /// Inserts a qualifier and its type through the stored procedure, passing scenario, label,
        /// abbr, a literal 0, DoNotDelete, type id and lastId by position; Notes is not passed. The
        /// argument array is not kept, so nothing is read back from it; errors are rethrown with
        /// the message only.
        /// </summary>
        public void Ins_CorpQualifier(CorpQualifierStruc struc)
        {
            try
            {
                int lastId = 0;
                PhdAdoClass.callSp("Ins_CorpQualifierAndType", new object[] {
                    struc.ScenarioId,
                    struc.Label, 
                    struc.Abbr,
                    0,
                    struc.DoNotDelete,
                    struc.QualTypeId,
                    lastId });
            }
            catch (Exception error_)
            {
                throw new Exception(error_.Message);
            }

        }
        /// <summary>
        /// Returns CorpQualifierId from the row with DoNotDelete = 1. It opens the connection only
        /// when it is not already open and closes it only then. Only PhdDbException is caught and
        /// rethrown with the message; other exceptions pass through unchanged.
        /// </summary>
        public int getDefaultQualifierId()
        {
            int id;
            bool conOpened = false;
            if (PhdAdoClass.State != ConnectionState.Open)
            {
                PhdAdoClass.openConnection();
                conOpened = true;
            }
            try
            {
                PhdAdoClass.clearParameters();
                id = PhdAdoClass.ExecuterScalar<int>("select (cq.CorpQualifierId) from Corp.Qualifier cq " +
                                                    "where (cq.DoNotDelete = 1);", CommandType.Text);
            }
            catch (PhdDbException error)
            {
                throw new PhdDbException(error.Message);
            }
            finally
            {
                if (conOpened == true)
                {
                    PhdAdoClass.closeConnection();
                }
            }
            return id;

        }

        /// <summary>
        /// Returns the Label of the row with InUse = 1, using the same open and close rule as
        /// getDefaultQualifierId.
        /// </summary>
        public string getDefaultQualifierLabel()
        {
            string label = string.Empty;
            bool conOpened = false;
            if (PhdAdoClass.State != ConnectionState.Open)
            {
                PhdAdoClass.openConnection();
                conOpened = true;
            }
            try
            {
                PhdAdoClass.clearParameters();
                label = PhdAdoClass.ExecuterScalar<string>("select (cq.Label) from Corp.Qualifier cq " +
                                                    "where (cq.InUse = 1);", CommandType.Text);
            }
            catch (PhdDbException error)
            {
                throw new PhdDbException(error.Message);
            }
            finally
            {
                if (conOpened == true)
                {
                    PhdAdoClass.closeConnection();
                }
            }
            return label;

        }
    }
}
