#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Data;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Base;


using PRIVARA.EventManager;

#endregion

namespace PRIVARA.PhdSql.Tables.Corp
{
  /// <summary>
  /// Class is the wrapper for the outside world to access the RsvClass table.
  /// 
  /// The singleton format is for the structure of the table depends on the structure of the
  /// other tables. This way fewer DAL classes are built.
  /// 
  /// The 'public void setAll( phdBaseListCl<CorpRsvClassStruc> catList )' method allows
  /// the upload / import of category tables.
  /// </summary>
  public class CorpRsvClassClass : phdSqlBaseTable<CorpRsvClassStruc>
  {
    #region Public, readonly fields.

    private System.Data.DataTable CategoryTable;
    private object lockObj;

    private string CurrentLanguage;

    public SequenceGenerator seqGenerator;

    #endregion

    #region Private, static, readonly fields.

    private static readonly CorpRsvClassClass instance = new CorpRsvClassClass();

    #endregion

    #region Internal, static fields.

    internal static int currentNextSortId = 0;

    #endregion

    #region Public, static properties.

    /// <summary>
    /// The default access to the RsvClass methods.
    /// </summary>
    public static CorpRsvClassClass CorpRsvClassClassInstance
    {
      get
      {
        return instance;
      }
    }

    public static CorpRsvClassClass CorpRsvClassClassNewInstance( string dalLabel )
    {
      return new CorpRsvClassClass( dalLabel );
    }

    #endregion

    #region Private, instantiation methods.

    /// <summary>
    /// This instantiation method is used for the singleton pattern and typically used to access
    /// the default database.
    /// </summary>
    internal CorpRsvClassClass()
    {
      setupSqlStatements();
      lockObj = new object();
      CurrentLanguage = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
    }

    /// <summary>
    /// This instantiation method is to create instances of the class for access to non-default
    /// database.
    /// </summary>
    /// <param name="dalLabel"></param>
    internal CorpRsvClassClass( string dalLabel )
      : base( dalLabel )
    {
      setupSqlStatements();
      lockObj = new object();
      CurrentLanguage = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
    }

    #endregion

    #region Public methods.

    /// <summary>
    /// This method will read in all the rows in the RsvClass table
    /// </summary>
    /// <returns></returns>
    public override PRIVARA.PhdSql.Tables.Base.phdBaseListCl<CorpRsvClassStruc> getAll()
    {
      return getAll( null );
    }

    public virtual PRIVARA.PhdSql.Tables.Base.phdBaseListCl<CorpRsvClassStruc> getAll(  PRIVARA.PhdSql.Framework.Dal.IPhdAdo ado )
    {
      IPhdAdo savePhd = null;
      bool opened = false;

      if ( ado != null )
      {
        savePhd = this.PhdAdoClass;
        this.PhdAdoClass = ado;
      }

      PrepRead( 0 );

      Clear();

      try
      {
        opened = OpenConn( false );
        ReadRows();
      }
      catch ( Exception ex )
      {
        throw new Exception( "Unable to read the Corp.RsvClass table.", ex );
      }
      finally
      {
        CloseConn( opened, false );

        if ( ado != null )
        {
          this.PhdAdoClass.CloseReader();
          this.PhdAdoClass = savePhd;
        }
      }

      return workList;
    }

    /// <summary>
    /// This method will retrieve all the Reservation classifications (categories only) associated
    /// with the given classification Id. This classification set written provides visibility to the
    /// Reservation categories, or subcategories, associated with a Reservation classification.
    /// </summary>
    /// <param name="ClassId"></param>
    /// <returns>
    /// A phdBaseListCl<CorpRsvClassStruc> is returned which is list of all the reservation
    /// classifications associated with the given ClassId.
    /// </returns>
    public virtual PRIVARA.PhdSql.Tables.Base.phdBaseListCl<CorpRsvClassStruc> getByClassId( int ClassId )
    {
      bool opened = false;

      PrepRead( ClassId );

      Clear();

      try
      {
        opened = OpenConn( false );
        ReadRows();
      }
      catch ( Exception ex )
      {
        throw new Exception( "Unable to read the Corp.RsvClass table.", ex );
      }
      finally
      {
        CloseConn( opened, false );
      }

      return workList;
    }

    /// <summary>
    /// This is a read method that empties the worklist list and then reads in with
    /// the records matching the SQL statements parameters.
    /// </summary>
    /// <param name="struc"></param>
    /// <returns>
    /// A reference is return for this is the live working records / working list.
    /// </returns>
    public override PRIVARA.PhdSql.Tables.Base.phdBaseListCl<CorpRsvClassStruc> getByLabel( CorpRsvClassStruc struc )
    {
      bool opened = false;

      //prep the SQL read method.
      PrepRead( struc.Label );

      Clear();

      try
      {
        opened = OpenConn( false );
        ReadRows();
      }
      catch ( Exception ex )
      {
        throw new Exception( "Unable to read the Corp.RsvCategory table.", ex );
      }
      finally
      {
        CloseConn( opened, false );
      }

      return workList;
    }

    /// <summary>
    /// This method sets the row with the given struc instance.
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public override CorpRsvClassStruc setById( CorpRsvClassStruc struc )
    {
      bool tOpen = false;

      try
      {
        //Clear the table
        CategoryTable.Rows.Clear();

        tOpen = OpenConn( false );

        //Set the row in the datatable, which is to be send to the database
        this.AddTableRow( struc, struc.RsvClassSortNumber );
        switch ( struc.Status )
        {
          case RecordStatus.Insert:
            // 1:) use IUD_TableWithId() method with Upsert.
            // Using 'IUD_TableWithId()' to upsert the Categories table as return the auto-id into the
            // given struc. Status in the struc is set to zero - not changed.
            struc.RsvClassId = this.PhdAdoClass.IUD_TableWithId( "corp.Upsert_Categories", "inTable", CategoryTable );
            struc.Status = RecordStatus.Clean;
            break;
          case RecordStatus.Change:
            // 2:) Upsert the table with the previously set row.
            this.PhdAdoClass.IUD_TableWithId( "corp.Upsert_Categories", "inTable", CategoryTable );
            struc.Status = RecordStatus.Clean;
            break;
          case RecordStatus.Delete:

            // The row is deleted by id before the struc is cleared, because Clear() would lose the
            // id.
            deletePk( ref struc );
            workList.Remove( struc );
            // The caller gets back a cleared struc for a deleted row, not the old values.
            struc.Clear();

            break;
        }
      }
      catch ( Exception ex )
      {
        // Marks the shared transaction as failed so it is not committed when the connection
        // closes.
        PhdAdoClass.TransactionError = true;
        throw new Exception( "Unable to update Categories.", ex );
      }
      finally
      {
        CloseConn( tOpen, false );
      }

      return struc;
    }

    /// <summary>
    /// Writes one row through the generated upsert statement and returns the new id for new rows.
    /// InUse is always sent as false.
    /// </summary>
    private void upsert_RsvClass( ref CorpRsvClassStruc struc )
    {
      struc.InUse = false;
      SetupUpdate( ref struc );

      if ( struc.Status == RecordStatus.Insert )
      {
        // The output parameter is the last one added by SetupUpdate, so its index is Count - 1.
        struc.RsvClassId = PhdAdoClass.ExecuteNonQueryOut( PhdSqlCode.UpsertStatement, System.Data.CommandType.Text, PhdAdoClass.Command.Parameters.Count - 1 );
      }
      else
      {
        PhdAdoClass.ExecuteNonQueryOut( PhdSqlCode.UpsertStatement, System.Data.CommandType.Text, PhdAdoClass.Command.Parameters.Count - 1 );
      }

      struc.Status = RecordStatus.Clean;
    }

    /// <summary>
    /// This method setups the command parameters for the query.
    /// </summary>
    /// <param name="struc"></param>
    private void SetupUpdate( ref CorpRsvClassStruc struc )
    {
      PhdAdoClass.clearParameters();

      //Key
      PhdAdoClass.AddInputParameter<int>( "inRsvClassId", struc.RsvClassId );

      // A sort number of zero or less means none was set; the next free number is taken, which can
      // hit the database on the first call.
      if ( struc.RsvClassSortNumber <= 0 )
      {
        struc.RsvClassSortNumber = this.getNextSortNumber();
      }

      PhdAdoClass.AddInputParameter<int>( "inRsvClassSortNumber", struc.RsvClassSortNumber );
      PhdAdoClass.AddInputParameter<string>( "inAbbr", struc.Abbr );
      PhdAdoClass.AddInputParameter<string>( "inLabel", struc.Label );
      PhdAdoClass.AddInputParameter<bool>( "inInUse", struc.InUse );

      // Must stay the last parameter, because callers read the output at index Parameters.Count -
      // 1.
      PhdAdoClass.AddOutputParameter<int>( "outAutoId" );
    }

    /// <summary>
    /// This method will take the incoming categroy list passed as a parameter and store
    /// that list as the workList. The previous workList is restored when this method completes.
    /// </summary>
    /// <param name="catList"></param>
    public void setAll( PRIVARA.PhdSql.Tables.Base.phdBaseListCl<CorpRsvClassStruc> catList )
    {
      Base.phdBaseListCl<CorpRsvClassStruc> saveList = this.WorkList;

      workList = catList;

      try
      {
        setAll();
      }
      finally
      {
        workList = saveList;
      }
    }

    /// <summary>
    /// This method is used to save the entire list worked on.
    /// </summary>
    public override void setAll()
    {
      CorpRsvClassStruc struc = new CorpRsvClassStruc();
      bool opened = false;
      var objInstance = this.lockObj;
      // The lock keeps two saves on the same instance from sharing CategoryTable and the working
      // list at once.
      System.Threading.Monitor.Enter( objInstance );
      try
      {
        try
        {
          opened = OpenConn( true );
          // Deletes must run before FillDataTable; DeleteByPk also removes flagged rows from the
          // working list, so they are not upserted again.
          DeleteByPk();
          FillDataTable();
          this.PhdAdoClass.IUD_Table( "Corp.Upsert_Categories", "inTable", CategoryTable, true );
          // Ids in the deleted list are now gone from the database, so they are dropped to avoid
          // deleting them twice.
          workList.DeletedList.Clear();
          // Sort numbers were just rewritten from the list index, so the cached next number is
          // reset and is read again from the table next time.
          CorpRsvClassClass.currentNextSortId = 0;
          return;
        }
        catch ( Exception ex )
        {
          PhdAdoClass.TransactionError = true;
          throw new Exception( ex.Message );
        }
        finally
        {
          CloseConn( opened, true );
        }
      }
      finally
      {
        System.Threading.Monitor.Exit( objInstance );
      }
    }

    /// <summary>
    /// This method creates a delete RecordKey and then does the delete.
    /// </summary>
    private void DeleteByPk()
    {
      StringBuilder pks = new StringBuilder();

      for ( int i = 0; i < workList.DeletedList.Count; i++ )
      {
        if ( pks.Length > 0 )
        {
          pks.Append( ", " );
        }

        pks.Append( workList.DeletedList[i].RsvClassId.ToString() );
      }

      // Walks backwards so RemoveAt does not shift rows that are still to be checked.
      for ( int i = workList.Count - 1; i >= 0; i-- )
      {
        if ( workList[i].Status == RecordStatus.Delete )
        {

          if ( pks.Length > 0 )
          {
            pks.Append( ", " );
          }

          pks.Append( workList[i].RsvClassId.ToString() );
          workList.RemoveAt( i );
        }
      }

      if ( pks.Length > 0 )
      {
        this.PhdAdoClass.clearParameters();
        this.PhdAdoClass.CmdType = System.Data.CommandType.Text;
        // The ids are ints turned into text, so the statement only ever holds digits and commas.
        this.PhdAdoClass.CmdText = "delete from corp.RsvClass where RsvClassId in (" + pks.ToString() + ");";

        this.PhdAdoClass.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// This method creates a delete RecordKey and then does the delete.
    /// </summary>
    private void deletePk( ref CorpRsvClassStruc struc )
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>( "inRsvClassId", struc.RsvClassId );

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = "delete from corp.RsvClass where RsvClassId = @inRsvClassId;";

      PhdAdoClass.ExecuteNonQuery();
    }

    /// <summary>
    /// Rebuilds CategoryTable from the working list. The list position becomes the sort number,
    /// starting at 0.
    /// </summary>
    private void FillDataTable()
    {
      CategoryTable.Rows.Clear();

      for ( int x = 0; x < workList.Count; x++ )
      {
        CorpRsvClassStruc struc = base.WorkList[x];
        this.AddTableRow( struc, x );
      }
    }

    /// <summary>
    /// AddTableRow retrieves a new data row from the class Categories table structure
    /// sets its values and then adds the row to the table.
    /// </summary>
    /// <param name="struc">Struc contains the record values to be upserted.</param>
    /// <param name="ndx">Ndx is the record number (array index)</param>
    private void AddTableRow( CorpRsvClassStruc struc, int ndx )
    {

      System.Data.DataRow dataRow = CategoryTable.NewRow();

      //*---> The 'dr.field()s're Using An Ordinal Number (1) Instead Of A Literal Field Name Tends To Keep A
      //*---> Running .Net App Fast.

      //  Adding a row.
      if ( struc.RsvClassId < 0 || struc.Status == RecordStatus.Insert )
      {
        dataRow.SetField<int>( 0, seqGenerator.NextValue );
      }
      else
      {
        dataRow.SetField<int>( 0, struc.RsvClassId );
      }

      // A null Abbr is stored as an empty string, and the struc itself is changed to match.
      if ( struc.Abbr == null )
      {
        struc.Abbr = string.Empty;
      }

      dataRow.SetField<string>( 1, struc.Abbr );

      // Only a null Label is refused here. An empty Label passes this check.
      if ( struc.Label == null )
      {
        throw new Exception( "Category Label cannot be an empty or blank string." );
      }

      dataRow.SetField<string>( 2, struc.Label );

      dataRow.SetField<int>( 3, ndx );

      CategoryTable.Rows.Add( dataRow );
    }

    #endregion

    #region Private methods.

    /// <summary>
    /// This method clears the command parameters.
    /// </summary>
    /// <param name="id"></param>
    private void deleteRsvClass( int id )
    {
      PhdAdoClass.clearParameters();
    }

    private void SetupUpdate( CorpRsvClassStruc struc, PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdo )
    {
      phdAdo.clearParameters();

      //Key
      if ( struc.Status == RecordStatus.Change )
      {
        phdAdo.AddInputParameter<int>( "inRsvClassId", struc.RsvClassId );
      }

      phdAdo.AddInputParameter<int>( "inRsvClassSortNumber", struc.RsvClassSortNumber );
      phdAdo.AddInputParameter<string>( "inAbbr", struc.Abbr );
      phdAdo.AddInputParameter<string>( "inLabel", struc.Label );

      if ( struc.Status == RecordStatus.Insert )
      {
        phdAdo.AddOutputParameter<int>( "outAutoId" );
      }
    }

    /// <summary>
    /// Prepares a read of every row on the given connection, sorted by sort number.
    /// </summary>
    private void PrepRead( IPhdAdo ado )
    {
      ado.clearParameters();

      ado.CmdType = System.Data.CommandType.Text;
      ado.CmdText = "select rclass.RsvClassId, rtrim(rclass.Abbr) [Abbr], rtrim(rclass.Label) [Label], \r\n" +
                    "                 rclass.RsvClassSortNumber, rclass.InUse\r\n" +
                    "          from Corp.RsvClass rclass\r\n" +
                    "          order by RsvClassSortNumber";
    }

    /// <summary>
    /// A classId of 1 or more reads only the categories linked to that classification through
    /// MM_ClassToCategory. Zero or less reads every row. Both are sorted by sort number.
    /// </summary>
    private void PrepRead( int classId = 0 )
    {
      PhdAdoClass.clearParameters();

      if ( classId > 0 )
      {
        //this is a hairy SQL statement.
        PhdAdoClass.AddInputParameter<int>( "inClassificationId", classId );
        PhdAdoClass.CmdText = "select rclass.RsvClassId, rtrim(rclass.Abbr) [Abbr], rtrim(rclass.Label) [Label], \r\n" +
                              "                   rclass.RsvClassSortNumber, rclass.InUse\r\n" +
                              "            from corp.MM_ClassToCategory mm \r\n" +
                              "            inner join Corp.RsvClass rclass on \r\n" +
                              "              mm.ClassificationId = @inClassificationId\r\n" +
                              "            where (rClass.RsvClassId = mm.RsvClassId)  \r\n" +
                              "            order by RsvClassSortNumber ;";
      }
      else
      {
        PhdAdoClass.CmdText = "select rclass.RsvClassId, rtrim(rclass.Abbr) [Abbr], rtrim(rclass.Label) [Label], \r\n" +
                              "                   rclass.RsvClassSortNumber, rclass.InUse\r\n" +
                              "            from Corp.RsvClass rclass\r\n" +
                              "            order by RsvClassSortNumber";
      }

      PhdAdoClass.CmdType = CommandType.Text;
    }

    /// <summary>
    /// This method prepares to read the RsvClass table for a given label.
    /// </summary>
    private void PrepRead( string label )
    {
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<string>( "inLabel", label );

      PhdAdoClass.CmdText = "select rclass.RsvClassId, rtrim(rclass.Abbr) [Abbr], rtrim(rclass.Label) [Label], \r\n" +
                            "                 rclass.RsvClassSortNumber, rclass.InUse\r\n" +
                            "          from Corp.RsvClass rclass\r\n" +
                            "          where rClass.Label = @inLabel; ";
      PhdAdoClass.CmdType = CommandType.Text;
    }

    /// <summary>
    /// This method setup the read and executes it.
    /// </summary>
    private void ReadRows()
    {
      //The 'PhdAdoClass' is properly set, it is being called in read all, read by pk, etc..
      this.PhdAdoClass.ExecuteReader();

      while ( this.PhdAdoClass.Read() )
      {
        // AddFromRead is used for rows read from the database, apart from list adds made by
        // callers.
        fillWorkStruct();  //Build the structure from the current table row - workStruct is the property method.
        workList.AddFromRead( workStruct );
      }
    }

    /// <summary>
    /// This method fills the instance of the workStruc.
    /// </summary>
    protected override void fillWorkStruct()
    {

      workStruct = new CorpRsvClassStruc();

      // Reader ordinals 0 to 4 follow the column order of the PrepRead select statements.
      workStruct.RsvClassId = PhdAdoClass.GetInt32( 0 );
      workStruct.Abbr = PhdAdoClass.GetString( 1 );
      workStruct.Label = PhdAdoClass.GetString( 2 );
      workStruct.RsvClassSortNumber = PhdAdoClass.GetInt32( 3 );
      workStruct.InUse = PhdAdoClass.GetBoolean( 4 );

      // Sub-categories are not read here. Each row starts with an empty list.
      workStruct.SubCategories = new phdBaseListCl<CorpRsvCategoryStruc>();
    }

    private void setupSqlStatements()
    {
      base.TableName = "RsvClass";

      //Method invocation
      this.buildTableSchema();

      // Temporary ids for new rows come from this generator, which is built with a start and step
      // of -1.
      seqGenerator = new SequenceGenerator( -1, -1 );
    }

    /// <summary>
    /// Because the key to the Corp.RsvClass table is autoIncrement you will always get
    /// the first row back!! So it is best to do your own get by searching the work list.
    /// 
    /// This method now fills in all the fields in the find by key structure.
    /// Will return an empty struc if the itemToFind was not found.
    /// Behavior differs from the relational one key read.
    /// </summary>
    /// <param name="idToFind">
    ///   consists of the Label to find.
    /// </param>
    /// <returns>struc is returned as being empty if not found.</returns>
    public override CorpRsvClassStruc findByLabel( CorpRsvClassStruc idToFind )
    {
      CorpRsvClassStruc struc = new CorpRsvClassStruc();

      if ( workList.Count <= 0 )
      {
        throw new Exception( "Attempt to locate a record with an empty list. Reload the list and try again." );
      }
      
      for ( int x = 0; x < workList.Count; x++ )
      {
        if ( String.Compare( workList[ x ].Label, idToFind.Label, true ) == 0 )
        {
          struc = workList[ x ];
          break;
       }
     }

      return struc;
    }

    protected override void ListAddEventHandler( object sender, CorpRsvClassStruc data )
    {
      PhdDbEventArgs<CorpRsvClassStruc> evArgs = new PhdDbEventArgs<PRIVARA.PhdSql.Tables.Corp.CorpRsvClassStruc>( data, "RsvClassList" );

      evMgr.Fire<RsvClassEvEnum, PhdDbEventArgs<CorpRsvClassStruc>>( RsvClassEvEnum.RsvClassListAdded, this, evArgs );

      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler( object sender, CorpRsvClassStruc data )
    {
      PhdDbEventArgs<CorpRsvClassStruc> evArgs = new PhdDbEventArgs<PRIVARA.PhdSql.Tables.Corp.CorpRsvClassStruc>( data, "RsvClassList" );

      evMgr.Fire<RsvClassEvEnum, PhdDbEventArgs<CorpRsvClassStruc>>( RsvClassEvEnum.RsvClassListChanged, this, evArgs );

      // A row flagged deleted is put on the deleted list, so the next setAll deletes it from the
      // database.
      if ( data.Status == RecordStatus.Delete )
      {
        this.WorkList.saveToDeleted( data );
      }

      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler( object sender, CorpRsvClassStruc data )
    {
      PhdDbEventArgs<CorpRsvClassStruc> evArgs = new PhdDbEventArgs<PRIVARA.PhdSql.Tables.Corp.CorpRsvClassStruc>( data, "RsvClassList" );

      evMgr.Fire<RsvClassEvEnum, PhdDbEventArgs<CorpRsvClassStruc>>( RsvClassEvEnum.RsvClassListDeleted, this, evArgs );

      workList.ListDirty = true;
    }

    protected void buildTableSchema()
    {
      CategoryTable = new DataTable( "RsvClass" );

      base.buildTableSchema( "RsvClassId", "int", ref CategoryTable );
      base.buildTableSchema( "Abbr", "string", ref CategoryTable );
      base.buildTableSchema( "Label", "string", ref CategoryTable );
      base.buildTableSchema( "RsvClassSortNumber", "int", ref CategoryTable );
    }

    #endregion


    //***************
    //DbProcedures for Renumbering
    //***************

    public void renumberSortOrder()
    {
      bool wasClosed = false;

      try
      {
        PhdAdoClass.clearParameters();

        PhdAdoClass.CmdType = CommandType.StoredProcedure;
        PhdAdoClass.CmdText = "corp.RenumberCategoriesSortId";

        if ( PhdAdoClass.State != ConnectionState.Open )
        {
          PhdAdoClass.openConnection();
          wasClosed = true;
        }

        PhdAdoClass.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        throw new System.Exception( ex.Message );
      }
      finally
      {
        if ( wasClosed == true )
        {
          if ( PhdAdoClass.State != ConnectionState.Closed )
          {
            PhdAdoClass.closeConnection();
          }
        }
      }
    }

    /// <summary>
    /// This method retrieves the next sort number using the currentNextSortId. The
    /// class attribute currentNextSortId will be zero if this method has not been
    /// executed previously.
    /// 
    /// The value returned will be the currentNextSortId + 1 and result is stored
    /// in the currentNextSortId attribute.
    /// </summary>
    public int getNextSortNumber()
    {
      int nextSortNum;
      bool wasClosed = false;

      // Zero means no number is cached, so the largest sort number is read from the table.
      if ( currentNextSortId == 0 )
      {
        if ( PhdAdoClass.State != ConnectionState.Open )
        {
          PhdAdoClass.openConnection();
          wasClosed = true;
        }

        try
        {
          //This method uses the phdAdoClass and the retention of the value in a private
          //method will allow for quick resolution of each sort number query.
          PhdAdoClass.clearParameters();
          nextSortNum = PhdAdoClass.ExecuterScalar<int>( "select max(RsvClassSortNumber) from Corp.RsvClass;", System.Data.CommandType.Text );

          nextSortNum++;
          currentNextSortId = nextSortNum;
        }
        catch (PhdDbException ex)
        {
          throw new PhdDbException( ex.Message );
        }
        finally
        {
          if ( wasClosed == true )
          {
            PhdAdoClass.closeConnection();
          }
        }
      }
      else
      {
        currentNextSortId++;
        nextSortNum = currentNextSortId;
      }

      return nextSortNum;
    }
  }

  /// <summary>
  /// The DAL class for the Corp.MM_CategoryToSubCat table.
  /// </summary>
  public class MM_CategoryToSubCatClass : phdSqlBaseTable<MM_CategoryToSubCatStruc>
  {
    #region Public, readonly fields.

    private object lockObj;

    public SequenceGenerator seqGenerator;

    #endregion

    #region Private, static, readonly fields.

    private static readonly MM_CategoryToSubCatClass instance = new MM_CategoryToSubCatClass();

    #endregion

    #region Public, static properties.

    /// <summary>
    /// Gets the default MM_CategoryToSubCatClass instance.
    /// </summary>
    /// <value></value>
    /// <returns>MM_CategoryToSubCatClass</returns>
    public static MM_CategoryToSubCatClass MM_CategoryToSubCatClassInstance
    {
      get
      {
        return instance;
      }
    }

    public static MM_CategoryToSubCatClass MM_CategoryToSubCatClassNewInstance( string dalLabel )
    {
      return new MM_CategoryToSubCatClass( dalLabel );
    }

    #endregion

    #region Private, instantiation methods.

    /// <summary>
    /// This instantiation method is used for the singleton pattern and typically used to access
    /// the default database.
    /// </summary>
    internal MM_CategoryToSubCatClass()
    {
      setupSqlStatements();
      lockObj = new object();

    }

    /// <summary>
    /// This instantiation method is to create instances of the class for access to non-default
    /// database.
    /// </summary>
    /// <param name="dalLabel"></param>
    internal MM_CategoryToSubCatClass( string dalLabel )
      : base( dalLabel )
    {
      setupSqlStatements();
      lockObj = new object();

    }

    #endregion

    #region Public methods.

    /// <summary>
    /// This is a read method that empties the worklist list and then reads in with
    /// the records matching the SQL statements parameters.
    /// </summary>
    /// <returns>
    /// A reference is return for this is the live working records / working list.
    /// </returns>
    public override PRIVARA.PhdSql.Tables.Base.phdBaseListCl<MM_CategoryToSubCatStruc> getAll()
    {
      //prep the SQL read method.
      PrepRead();

      doTheRead();

      return workList;
    }

    public override PRIVARA.PhdSql.Tables.Base.phdBaseListCl<MM_CategoryToSubCatStruc> getByPk( MM_CategoryToSubCatStruc struc )
    {
      // Reads the row whose RsvClassId and RsvCategoryId match the struc.
      this.PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>( "inRsvClassId", struc.RsvClassId );
      PhdAdoClass.AddInputParameter<int>( "inRsvCategoryId", struc.RsvCategoryId );

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect + " where (mccat.RsvClassId = @inRsvClassId and mccat.RsvCategoryId = @inRsvCategoryId); ";

      doTheRead();
      return this.workList;
    }

    /// <summary>
    /// This method upsert's the entire list that is contained in the workList.
    /// </summary>
    public override void setAll()
    {
      MM_CategoryToSubCatStruc struc = new MM_CategoryToSubCatStruc();
      bool opened = false;

      var objInstance = this.lockObj;
      System.Threading.Monitor.Enter( objInstance );
      try
      {
        try
        {
          opened = OpenConn( true );

          // Each row is saved according to its own Status inside the one transaction opened above.
          for ( int x = 0; x < this.workList.Count; x++ )
          {
            struc = base.workList[ x ];
            SetRow( ref struc );
          }

          return;
        }
        catch ( Exception ex )
        {
          PhdAdoClass.TransactionError = true;
          throw new Exception( ex.Message );
        }
        finally
        {
          CloseConn( opened, true );
        }
      }
      finally
      {
        System.Threading.Monitor.Exit( objInstance );
      }
    }

    public MM_CategoryToSubCatStruc setById( MM_CategoryToSubCatStruc struc )
    {
      bool opened = false;
      var objInstance = this.lockObj;
      System.Threading.Monitor.Enter( objInstance );
      try
      {
        try
        {
          opened = base.OpenConn( true );

          //   SetRow -- will look at the status.
          SetRow( ref struc );
        }
        catch ( Exception ex )
        {
          PhdAdoClass.TransactionError = true;
          throw new Exception( ex.Message );
        }
        finally
        {
          CloseConn( opened, true );
        }
      }
      finally
      {
        System.Threading.Monitor.Exit( objInstance );
      }

      return struc;
    }

    /// <summary>
    /// Only new and deleted rows touch the database. Rows with any other status are skipped.
    /// </summary>
    private void SetRow( ref MM_CategoryToSubCatStruc struc )
    {
      switch ( struc.Status )
      {
        case RecordStatus.Insert:
          //upsert the table with the parameters set from the struc - no auto-id needed.
          this.UpsertTable( ref struc, this.PhdAdoClass );
          break;
        case RecordStatus.Delete:
          //need to delete the row whose primary key matches.
          deleteByPk( struc );
          break;
      }
    }

    private void deleteByPk( MM_CategoryToSubCatStruc struc )
    {

      this.PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>( "inRsvClassId", struc.RsvClassId );
      PhdAdoClass.AddInputParameter<int>( "inRsvCategoryId", struc.RsvCategoryId );

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = "delete from Corp.MM_CategoryToSubCat where (RsvClassId = @inRsvClassId and RsvCategoryId = @inRsvCategoryId);";

      try
      {
        this.PhdAdoClass.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        throw new Exception( ex.Message );
      }
    }

    /// <summary>
    /// This method setups the command parameters for the query.
    /// </summary>
    /// <param name="struc"></param>
    private void SetupUpdate( MM_CategoryToSubCatStruc struc, PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdo )
    {
      phdAdo.clearParameters();

      //Key
      phdAdo.AddInputParameter<int>( "inClassificationId", struc.ClassificationId );
      phdAdo.AddInputParameter<int>( "inRsvClassId", struc.RsvClassId );
      phdAdo.AddInputParameter<int>( "inRsvCategoryId", struc.RsvCategoryId );

      phdAdo.AddOutputParameter<int>( "outAutoId" );
    }

    private int UpsertTable( ref MM_CategoryToSubCatStruc struc, PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdo )
    {
      int retVal;

      SetupUpdate( struc, phdAdo );

      //The SQL is getting the output parameter as refrenced into the following expression.
      retVal = phdAdo.ExecuteNonQueryOut( PhdSqlCode.UpsertStatement, CommandType.Text, PhdAdoClass.Command.Parameters.Count - 1 );

      struc.Status = RecordStatus.Clean;

      return retVal;
    }

    #endregion

    #region Private methods.

    private void PrepRead()
    {
      this.PhdAdoClass.clearParameters();

      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = this.PhdSqlCode.BaseSelect + " order by mccat.RsvClassId; ";
    }

    /// <summary>
    /// This method setup the read and executes it.
    /// </summary>
    private void ReadRows()
    {
      //The 'PhdAdoClass' is properly set, it is being called in read all, read by pk, etc..
      this.PhdAdoClass.ExecuteReader();

      // Column positions are looked up by name on every read and kept in shared static fields that
      // fillWorkStruct uses.
      PrimeOrdinals();

      while ( this.PhdAdoClass.Read() )
      {
        fillWorkStruct();
        // Rows are added with Add, unlike the category class, which uses AddFromRead.
        workList.Add( workStruct );
      }
    }

    /// <summary>
    /// This method fills the instance of the workStruc.
    /// </summary>
    protected override void fillWorkStruct()
    {

      workStruct = new MM_CategoryToSubCatStruc();

      workStruct.RsvClassId = PhdAdoClass.GetInt32( MM_CategoryToSubCatConst.RsvClassIdPos );
      workStruct.RsvCategoryId = PhdAdoClass.GetInt32( MM_CategoryToSubCatConst.RsvCategoryIdPos );
    }

    private void PrimeOrdinals()
    {
      MM_CategoryToSubCatConst.RsvClassIdPos = PhdAdoClass.GetOrdinal( "RsvClassId" );
      MM_CategoryToSubCatConst.RsvCategoryIdPos = PhdAdoClass.GetOrdinal( "RsvCategoryId" );
    }

    private void doTheRead()
    {
      bool opened = false;
      var objInstance = this.lockObj;
      System.Threading.Monitor.Enter( objInstance );
      try
      {
        // The working list is cleared while the lock is held, so a read running at the same time
        // cannot mix rows into it.
        this.WorkList.Clear();

        try
        {
          opened = OpenConn( false );
          ReadRows();
        }
        catch ( Exception ex )
        {
          throw new Exception( "Unable to read the MM_CategoryToSubCat table.", ex );
        }
        finally
        {
          CloseConn( opened, false );
        }
      }
      finally
      {
        System.Threading.Monitor.Exit( objInstance );
      }
    }

    private void setupSqlStatements()
    {
      base.TableName = "MM_CategoryToSubCat";

      try
      {
        // The select and upsert statements are built once from the table name, schema and alias.
        // PrepRead adds an order by on the mccat alias, which relies on the alias given here.
        PhdSqlCode.BuildSelectStatment( this.TableName, "Corp", "mccat" );
        PhdSqlCode.BuildUpsertStatment( this.TableName, "Corp", "mccat" );
      }
      catch (Exception ex)
      {
        throw new Exception( ex.Message );
      }

      buildTableSchema();

      seqGenerator = new SequenceGenerator( -1, -1 );
    }

    protected override void ListAddEventHandler( object sender, MM_CategoryToSubCatStruc data )
    {
      PhdDbEventArgs<MM_CategoryToSubCatStruc> evArgs = new PhdDbEventArgs<MM_CategoryToSubCatStruc>( data, "MM_CategoryToSubCatList" );

      evMgr.Fire<MM_CategoryToSubCatEvEnum, PhdDbEventArgs<MM_CategoryToSubCatStruc>>( MM_CategoryToSubCatEvEnum.MM_CategoryToSubCatListAdded, this, evArgs );

      workList.ListDirty = true;
    }

    protected override void ListChangeEventHandler( object sender, MM_CategoryToSubCatStruc data )
    {
      PhdDbEventArgs<MM_CategoryToSubCatStruc> evArgs = new PhdDbEventArgs<MM_CategoryToSubCatStruc>( data, "MM_CategoryToSubCatList" );

      evMgr.Fire<MM_CategoryToSubCatEvEnum, PhdDbEventArgs<MM_CategoryToSubCatStruc>>( MM_CategoryToSubCatEvEnum.MM_CategoryToSubCatListChanged, this, evArgs );

      if ( data.Status == RecordStatus.Delete )
      {
        this.WorkList.saveToDeleted( data );
      }

      workList.ListDirty = true;
    }

    protected override void ListDeleteEventHandler( object sender, MM_CategoryToSubCatStruc data )
    {
      PhdDbEventArgs<MM_CategoryToSubCatStruc> evArgs = new PhdDbEventArgs<MM_CategoryToSubCatStruc>( data, "MM_CategoryToSubCatList" );

      evMgr.Fire<MM_CategoryToSubCatEvEnum, PhdDbEventArgs<MM_CategoryToSubCatStruc>>( MM_CategoryToSubCatEvEnum.MM_CategoryToSubCatListDeleted, this, evArgs );

      workList.ListDirty = true;
    }

    protected void buildTableSchema()
    {
      base.createDataTable( "MM_CategoryToSubCat" );

      base.buildTableSchema( "RsvClassId", "int" );
      base.buildTableSchema( "RsvCategoryId", "int" );

      // RowAction is a column of the in-memory table only; neither class fills it in the code
      // shown.
      base.buildTableSchema( "RowAction", "int" );
    }

    #endregion
  }
}
