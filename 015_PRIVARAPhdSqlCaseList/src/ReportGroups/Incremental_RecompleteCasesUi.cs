/*
 * Maintains a tree of cases for incremental, recompletion or risk-tree groups as a flat DataTable.
 * Each row's LinkLevel gives its depth, and a row's descendants are the consecutive rows after it
 * with greater levels. Loading fills CasesDt from a stored procedure chosen by GrpType, for the
 * whole scenario or for one case, and marks rows whose case is not in the case list as
 * FilteredOut. Edits (add, delete, move left or right, drag and drop) rearrange rows and recompute
 * LinkLevel and parent ids from row order; deletions are queued in deletedCases and icon changes
 * in flaggedCases. SaveCases runs on a caller-supplied ado: it reads linked scenarios, applies
 * queued deletions, clears the old saved rows and hands AddCasesTable to fillCaseWriteTable, which
 * throws here unless overridden. CheckForLinked must run before lookups that use
 * workingScenarioId, and the add and load methods call it first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.PhdSql.CaseList.ReportGroups {
  /// <summary>
  /// Rows are read by column position throughout: 0 newPath, 1 LinkLevel, 2 caseId, 3 Case Name, 4
  /// Classification and 5 ParentCaseId. For RiskTree the code instead writes the parent id to
  /// column 4, a percentage to column 5 and the classification to column 8.
  /// </summary>
  public class Incremental_RecompleteCasesUi : GroupHeadersCl {

    #region Internal Structures

    /// <summary>
    /// Reused as the search key in RemoveFromPropertyList; only CorpScenarioId and CaseId are set
    /// before each search.
    /// </summary>
    IncrementalPropertiesStruc deleteStruc;
    #endregion Internal Structures

    #region Data Members

    protected PhdEventMgrCl evMgr;

    /// <summary>
    /// Filled by readLinkedScenarios at the start of SaveCases. processDeletedList, DeleteOneCase
    /// and writeLinkedPortions loop over it, so that read has to run before them.
    /// </summary>
    protected List<int> linkedScenarioIds;

    /// <summary>
    /// Set through SetIncrmentalList; while it is null RemoveFromPropertyList does nothing.
    /// BinarySearch on it only finds entries if the list is kept in the order of the element
    /// comparison.
    /// </summary>
    phdBaseListCl<IncrementalPropertiesStruc> incrmentalList;

    #endregion Data Members

    #region Properties

    /// <summary>
    /// Set once by the constructor. It selects the read procedure, the column that gets the parent
    /// id and the classification, whether an Offset column exists, and the group type sent with
    /// each database call.
    /// </summary>
    protected Incr_RecomEnum GrpType;

    /// <summary>
    /// True after LoadCases(caseId) and false after LoadCases(). It decides whether adds reuse a
    /// saved tree and whether SaveCases deletes per case or the whole scenario group.
    /// </summary>
    protected bool OneCase;
    /// <summary>
    /// Set only around the reload inside AddCase and AddBaseCase, so LoadCases(caseId) keeps the
    /// rows already in CasesDt.
    /// </summary>
    protected bool fromAdd;

    private object lockObj;

    const int NumberGroupSelects = 1;

    /// <summary>
    /// Built together with AddCasesTable. Its LinkNode column holds bytes rather than a string, it
    /// adds RiskOfCase and it has no LinkLevel or ParentCaseId.
    /// </summary>
    DataTable AddCasesTableBulk;

    /// <summary>
    /// Pending case-list icon updates. processDeletedList and the two flagged-case methods add to
    /// it, and setUiFlags applies and empties it.
    /// </summary>
    protected List<FlaggedCases> flaggedCases;
    protected bool oneCase;

    protected DataTable AddCasesTable;
    /// <summary>
    /// Scenario that saved-case checks run against. CheckForLinked sets it to the linked scenario
    /// when one exists, otherwise to the current user's scenario; it is 0 until CheckForLinked
    /// first runs.
    /// </summary>
    protected int workingScenarioId;

    #region Base Cases

    protected HashSet<int> _allBaseCases;

    /// <summary>
    /// Creates the set on first access so callers never get null; getAllBaseIncRecIds refills the
    /// same set instance.
    /// </summary>
    public HashSet<int> AllBaseCases {
      get {
        if( _allBaseCases == null ) {
          _allBaseCases = new HashSet<int>();
        }
        return _allBaseCases;
      }
    }

    #endregion Base Cases

    /// <summary>
    /// Case ids removed from the tree since the last save, in removal order. processDeletedList
    /// sends them to the database and clears the list; an id removed twice appears twice.
    /// </summary>
    protected List<int> deletedCases;
    #endregion Properties

    /// <summary>
    /// Reflects the last CheckForLinked call: true when a linked scenario supplied
    /// workingScenarioId. Before any call workingScenarioId is 0, so the result is true unless the
    /// user's scenario id is 0.
    /// </summary>
    public bool IsLinkedChild {
      get {
        if( workingScenarioId == currentUser.ScenarioId ) {
          return false;
        }
        return true;
      }
    }

    public DataTable IncrRecompCases {
      get {
        return CasesDt;
      }

    }

    /// <summary>
    /// MakeTables runs here, before deletedCases and flaggedCases exist, so an override of
    /// MakeCaseTable called from this constructor must not use those lists.
    /// </summary>
    public Incremental_RecompleteCasesUi( Incr_RecomEnum incrRecomplete )
      : base( true ) {
      lockObj = new object();
      GrpType = incrRecomplete;
      MakeTables();

      deletedCases = new List<int>();
      flaggedCases = new List<FlaggedCases>();

      evMgr = PhdEventMgrCl.EventManager;
    }

    #region Make Tables

    /// <summary>
    /// Also resets deleteStruc to a fresh search key.
    /// </summary>
    internal void SetIncrmentalList( phdBaseListCl<IncrementalPropertiesStruc> incrList ) {
      incrmentalList = incrList;
      deleteStruc = new IncrementalPropertiesStruc();
    }

    protected override void MakeTables() {
      MakeHeaderTable();
      MakeCaseTable();
    }

    private void MakeHeaderTable() {
      BlindDt = new DataTable( "IncrementalHeader" );
    }

    /// <summary>
    /// Builds CasesDt and the write tables only once; later calls keep their columns. With caseId 0
    /// or less an existing CasesDt is emptied for a full reload, while a positive caseId keeps the
    /// current rows so a single-case load adds to them.
    /// </summary>
    protected virtual void MakeCaseTable(int caseId = 0) {
      DataColumn dc;

      if( CasesDt == null ) {
        CasesDt = new DataTable( Incr_RecomEnum.Incremental.ToString() );

        dc = new DataColumn( "newPath", Type.GetType( "System.String" ) );
        dc.DefaultValue = string.Empty;
        CasesDt.Columns.Add( dc );

        dc = new DataColumn( "LinkLevel", Type.GetType( "System.Int16" ) );
        dc.DefaultValue = 0;
        CasesDt.Columns.Add( dc );

        dc = new DataColumn( "caseId", Type.GetType( "System.Int32" ) );
        dc.DefaultValue = 0;
        CasesDt.Columns.Add( dc );

        dc = new DataColumn( "Case Name", Type.GetType( "System.String" ) );
        dc.DefaultValue = string.Empty;
        CasesDt.Columns.Add( dc );

        dc = new DataColumn( "Classification", Type.GetType( "System.String" ) );
        dc.DefaultValue = 0;
        CasesDt.Columns.Add( dc );

        dc = new DataColumn( "ParentCaseId", Type.GetType( "System.Int32" ) );
        dc.DefaultValue = 0;
        CasesDt.Columns.Add( dc );

        // Only Recompletion tables get Offset, so FilteredOut sits at index 6 or 7; LoadTheCases
        // finds it by name for that reason.
        if( GrpType == Incr_RecomEnum.Recompletion ) {
          dc = new DataColumn( "Offset", Type.GetType( "System.Int32" ) );
          dc.DefaultValue = 0;
          CasesDt.Columns.Add( dc );
        }

        dc = new DataColumn( "FilteredOut", Type.GetType( "System.Boolean" ) );
        dc.DefaultValue = false;
        CasesDt.Columns.Add( dc );

      } else {
        if( caseId <= 0 ) {
          CasesDt.Rows.Clear();
        }
      }

      if( AddCasesTable == null ) {
        AddCasesTable = new DataTable( "AddCases" );

        dc = new DataColumn( "LinkNode", Type.GetType( "System.String" ) );
        AddCasesTable.Columns.Add( dc );

        dc = new DataColumn( "LinkLevel", Type.GetType( "System.Int16" ) );
        AddCasesTable.Columns.Add( dc );

        dc = new DataColumn( "GroupType", Type.GetType( "System.Int32" ) );
        AddCasesTable.Columns.Add( dc );

        dc = new DataColumn( "CorpScenarioId", Type.GetType( "System.Int32" ) );
        AddCasesTable.Columns.Add( dc );

        dc = new DataColumn( "CaseId", Type.GetType( "System.Int32" ) );
        AddCasesTable.Columns.Add( dc );

        dc = new DataColumn( "ParentCaseId", Type.GetType( "System.Int32" ) );
        AddCasesTable.Columns.Add( dc );

        dc = new DataColumn( "Offset", Type.GetType( "System.Int32" ) );
        AddCasesTable.Columns.Add( dc );


        // The bulk table is built only in the same pass that builds AddCasesTable.
        AddCasesTableBulk = new DataTable( "AddCasesBulk" );

        dc = new DataColumn( "LinkNode", Type.GetType( "System.Byte[]" ) );
        AddCasesTableBulk.Columns.Add( dc );

        dc = new DataColumn( "GroupType", Type.GetType( "System.Int32" ) );
        AddCasesTableBulk.Columns.Add( dc );

        dc = new DataColumn( "CorpScenarioId", Type.GetType( "System.Int32" ) );
        AddCasesTableBulk.Columns.Add( dc );

        dc = new DataColumn( "CaseId", Type.GetType( "System.Int32" ) );
        AddCasesTableBulk.Columns.Add( dc );

        dc = new DataColumn( "Offset", Type.GetType( "System.Int32" ) );
        AddCasesTableBulk.Columns.Add( dc );
        dc = new DataColumn( "RiskOfCase", Type.GetType( "System.Double" ) );
        AddCasesTableBulk.Columns.Add( dc );
      }
    }
    #endregion Make Tables

    /// <summary>
    /// Returns the row for the case in column 0 of caseListRow. After a single-case load, a case
    /// already saved under workingScenarioId is not added again: its saved tree is loaded into the
    /// current rows and the first matching row is returned. Otherwise a null parentRow adds a base
    /// case and any other parent adds a child.
    /// </summary>
    public virtual DataRow AddCase( DataRow caseListRow, DataRow parentRow ) {
      CheckForLinked();
      DataRow newRow;
      // Verify the current case being copied isn't already in the tree somewhere.
      if( OneCase ) {
        int caseId = caseListRow.Field<int>( 0 );
        if( CaseInTree( caseId ) ) {
          // fromAdd stops LoadCases from clearing CasesDt, so rows added earlier in this session
          // stay in place during the reload.
          fromAdd = true;
          LoadCases( caseId );
          int ndx = FindCaseInTree( caseId );
          fromAdd = false;
          return CasesDt.Rows[ndx];
        }
      }

      if( parentRow == null ) {
        // At this point it shouldn't be null, but we will put in code to handle just in case.
        newRow = AddBaseCase( caseListRow );
      } else {
        newRow = AddChildCase( caseListRow, parentRow );
      }


      return newRow;
    }

    /// <summary>
    /// Places the child one level below parentRow and directly after parentRow's last descendant,
    /// so it becomes the last child. For example, a parent at index 2 with three descendants puts
    /// the child at index 6; an index past the end appends the row.
    /// </summary>
    protected virtual DataRow AddChildCase( DataRow caseListRow, DataRow parentRow ) {
      DataRow newRowDr = null;

      newRowDr = CasesDt.NewRow();

      newRowDr[0] = ""; // newPath

      newRowDr[1] = parentRow.Field<short>( 1 ) + 1;
      newRowDr[2] = caseListRow.Field<int>( 0 );

      fillColumns( caseListRow, newRowDr );

      int pIndex = CasesDt.Rows.IndexOf( parentRow );

      // The new child goes after the parent's existing descendants. This is computed as the
      // parent index plus the count of deeper rows within its block.
      int ndx = CountDescendants( parentRow ) + pIndex + 1;

      if( ndx >= CasesDt.Rows.Count ) {
        // Add to end of the view.
        CasesDt.Rows.Add( newRowDr );
      } else {
        // Insert before the desired row.
        CasesDt.Rows.InsertAt( newRowDr, ndx );
      }

      // pIndex still points at the parent because the child was inserted after it.
      int psId = CasesDt.Rows[pIndex].Field<int>( 2 );

      if( GrpType == Incr_RecomEnum.RiskTree ) {
        newRowDr.SetField( 4, psId );
        newRowDr.SetField( 5, (double)100 );
      } else {
        newRowDr.SetField( 5, psId );
      }

      if( GrpType == Incr_RecomEnum.RiskTree ) {
        SetPercentages( newRowDr, true );
      }

      // Committing here means a later row.Delete() only marks the row, keeping indexes stable
      // until the next AcceptChanges.
      CasesDt.AcceptChanges();

      return newRowDr;
    }

    /// <summary>
    /// Appends a base-level row at the end of CasesDt with the base-case parent id, after the same
    /// single-case reuse check as AddCase. fillColumns runs after the case id is set because its
    /// query reads column 2.
    /// </summary>
    public virtual DataRow AddBaseCase( DataRow caseListRow ) {
      DataRow dr = null;
      CheckForLinked();
      // Verify the current case being copied isn't already in the tree somewhere.
      if( OneCase ) {
        int caseId = caseListRow.Field<int>( 0 );
        if( CaseInTree( caseId ) ) {
          fromAdd = true;
          LoadCases( caseId );
          int ndx = FindCaseInTree( caseId );
          fromAdd = false;
          return CasesDt.Rows[ndx];
        }
      }


      dr = CasesDt.NewRow();

      FindLastBaseCase();

      dr[0] = ""; // newPath


      dr[1] = IncrRecompConst.baseCaseLevel;
      dr[2] = caseListRow.Field<int>( 0 );

      // RiskTree keeps the parent id in column 4; all other groups keep it in column 5.
      dr[GrpType == Incr_RecomEnum.RiskTree ? 4 : 5] = IncrRecompConst.IRBaseCaseParentId;
      fillColumns( caseListRow, dr );

      CasesDt.Rows.Add( dr );
      if( GrpType == Incr_RecomEnum.RiskTree ) {
        dr.SetField( 5, (double)100 );
        SetPercentages( dr, true );
      }
      CasesDt.AcceptChanges();
      return dr;
    }

    /// <summary>
    /// Copies the case name and looks up a classification made of three abbreviations joined by the
    /// default delimiter. dr must already hold its case id in column 2. Any database error is
    /// swallowed, leaving the classification at its previous value, and the connection is closed
    /// either way; a group type other than the three listed gets no classification.
    /// </summary>
    protected void fillColumns( DataRow caseListRow, DataRow dr ) {
      dr.SetField( 3, caseListRow.Field<string>( "Case Name" ) );

      phdAdo.clearParameters();
      phdAdo.AddInputParameter( "inCaseId", dr.Field<int>( 2 ) );
      phdAdo.CmdType = CommandType.Text;
      // Reads one delimiter from the defaults table, then joins the case to its classification,
      // reserve class and reserve category by sort number. Because the joins are inner, a case
      // missing any of the three returns no row and is left unchanged.
      phdAdo.CmdText = @"declare @delimiter varchar(5);

         select top 1 @delimiter = fd.FmDelimiter
         from PhdDefaults.defaults.FmDelimiter fd;

         select rtrim(c.Abbr) + @delimiter + rtrim(rc.Abbr) + @delimiter + rtrim(rca.Abbr) [Classification]
         from Cases.Cases cc 
         inner join corp.Classification c on 
           c.ClassSortNumber = cc.ClassSortNumber
         inner join corp.RsvClass rc on 
           rc.RsvClassSortNumber = cc.RsvClassSortNumber
         inner join corp.RsvCategory rca on 
           rca.RsvCatSortNumber = cc.RsvCatSortNumber
         where cc.CaseCaseId = @inCaseId; ";
      try {
        phdAdo.openConnection();
        phdAdo.ExecuteReader();
        if( phdAdo.Read() ) {
          var val = phdAdo.GetString( 0 ).Trim();
          switch( GrpType ) {
            case Incr_RecomEnum.Incremental:
              dr.SetField( 4, val );
              break;
            case Incr_RecomEnum.Recompletion:
              dr.SetField( 4, val );
              break;
            case Incr_RecomEnum.RiskTree:
              // RiskTree rows keep the classification in column 8.
              dr.SetField( 8, val );
              break;
            default:
              break;
          }
        }
      } catch( Exception ) {
      }
      finally {
        if( phdAdo.State != ConnectionState.Closed ) {
          phdAdo.closeConnection();
        }
      }

    }

    #region Delete processing

    /// <summary>
    /// Turns deletedCases into a comma-separated list, queues icon value 0 for each id, and removes
    /// those ids from the saved group rows in the current user's scenario and in each linked
    /// scenario. For ids 12 and 40 the list sent is "12,40". An empty list returns before any
    /// database work; linkedScenarioIds must already be read.
    /// </summary>
    protected void processDeletedList() {
      StringBuilder sb = new StringBuilder();
      if( deletedCases.Count <= 0 ) {
        return;
      }
      for( int i = 0; i < deletedCases.Count; i++ ) {
        if( sb.Length > 0 ) {
          sb.Append( "," );
        }
        sb.Append( deletedCases[i].ToString() );
        FlaggedCases fc = new FlaggedCases();
        fc.caseId = deletedCases[i];
        fc.grptype = GrpType;
        fc.iconValue = 0;
        flaggedCases.Add( fc );
      }
      execDelete( currentUser.ScenarioId, sb );
      for( int i = 0; i < linkedScenarioIds.Count; i++ ) {
        execDelete( linkedScenarioIds[i], sb );
      }
      deletedCases.Clear();
    }

    /// <summary>
    /// Deletes the LinksCaseGroup rows of this group type and scenario whose CaseId appears in the
    /// list that dbo.DelimitedSplit splits on commas. It opens no connection itself, so it runs on
    /// phdAdo as the caller left it.
    /// </summary>
    private void execDelete( int scenId, StringBuilder sb ) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter( "grpType", (int)GrpType );
      phdAdo.AddInputParameter( "scenId", scenId );
      phdAdo.AddInputParameter( "ids", sb.ToString() );
      phdAdo.CmdType = CommandType.Text;
      phdAdo.CmdText = @"delete from Cases.LinksCaseGroup
          from Cases.LinksCaseGroup lcg 
          inner join dbo.DelimitedSplit(@ids, ',') ds on 
            ds.Item = lcg.CaseId
          where lcg.GroupType = @grpType and 
                lcg.CorpScenarioId = @scenId";

      phdAdo.ExecuteNonQuery();
      phdAdo.CloseReader();
    }
    #endregion Delete processing
    /// <summary>
    /// Removes the row and its whole descendant block, queues their case ids for deletion at save
    /// time and drops them from the properties list. Descendants are only marked deleted inside
    /// DeleteDecendants, which keeps indexes stable; the AcceptChanges at the end removes them all
    /// and detaches them.
    /// </summary>
    public virtual void DeleteCase( DataRow row ) {
      if( row == null ) {
        throw new Exception( "Attempt to delete a row with an invalid data row input." );
      }
      // A row already removed with an ancestor deleted before it is skipped.
      if( row.RowState == DataRowState.Detached ) {
        return;
      }
      int ndx = CasesDt.Rows.IndexOf( row );
      if( HasChildren( row ) ) {
        DeleteDecendants( ndx );
      }
      // The id is read before Delete because a deleted row's current values can no longer be read.
      deletedCases.Add( CasesDt.Rows[ndx].Field<int>( 2 ) );
      RemoveFromPropertyList( row );
      row.Delete();
      CasesDt.AcceptChanges();
    }

    /// <summary>
    /// Skips rows already removed, which happens when an ancestor in the same array was deleted
    /// first and took its descendants with it.
    /// </summary>
    public virtual void DeleteCases( DataRow[] rows ) {
      if( rows == null ) {
        throw new Exception( "Attempt to delete a row with an invalid block of data rows input." );
      }
      for( int i = rows.Length - 1; i >= 0; i-- ) {
        if( rows[i].RowState != DataRowState.Deleted && rows[i].RowState != DataRowState.Detached ) {
          DeleteCase( rows[i] );
        }
      }
      CasesDt.AcceptChanges();
    }

    /// <summary>
    /// Marks each row after ndx that is deeper than the row at ndx as deleted, stopping at the
    /// first row at that level or shallower, or after the last row. Callers check HasChildren first
    /// because ndx + 1 must exist. Marked rows stay in the collection until AcceptChanges, so
    /// stepping indx by one reaches the next row.
    /// </summary>
    private void DeleteDecendants( int ndx ) {
      int fndNdx;
      short parentLevel;
      int indx = ndx + 1;
      DataRow childRow;
      DataRow row;

      row = CasesDt.Rows[ndx];
      parentLevel = row.Field<Int16>( 1 );

      childRow = CasesDt.Rows[indx];
      while( childRow.Field<Int16>( 1 ) > parentLevel ) {
        RemoveFromPropertyList( childRow );
        fndNdx = CasesDt.Rows.IndexOf( childRow );
        deletedCases.Add( CasesDt.Rows[fndNdx].Field<int>( 2 ) );
        childRow.Delete();
        if( indx >= CasesDt.Rows.Count - 1 ) {
          break;
        } else {
          indx++;
          childRow = CasesDt.Rows[indx];
        }
      }
    }

    /// <summary>
    /// Finds the property entry for the row's case in the current user's scenario by binary search
    /// and removes it, then clears the list's DeletedList. No match leaves the list unchanged.
    /// </summary>
    private void RemoveFromPropertyList( DataRow dr ) {
      if( incrmentalList == null ) {
        return;
      }
      if( deleteStruc == null ) {
        deleteStruc = new IncrementalPropertiesStruc();
      } else {
        deleteStruc.Clear();
      }
      deleteStruc.CorpScenarioId = currentUser.ScenarioId;

      deleteStruc.CaseId = dr.Field<int>( 2 );
      var ndx = incrmentalList.BinarySearch( deleteStruc );
      if( ndx >= 0 ) {
        incrmentalList.RemoveAt( ndx );
        incrmentalList.DeletedList.Clear();
      }
    }

    #region Children
    /// <summary>
    /// The row overloads look up the index with IndexOf, which gives -1 for a row not in CasesDt;
    /// the index overloads reject that with an exception.
    /// </summary>
    public int CountChildren( DataRow row ) {
      int ndx = CasesDt.Rows.IndexOf( row );
      return CountChildren( ndx );
    }

    public int CountDescendants( DataRow row ) {
      int ndx = CasesDt.Rows.IndexOf( row );
      return CountDescendants( ndx );
    }

    public bool HasChildren( DataRow row ) {
      int ndx = CasesDt.Rows.IndexOf( row );
      return HasChildren( ndx );
    }
    #endregion Children

    #region Parent
    /// <summary>
    /// Linear scan returning the index of the first row with this case id, or -1 when there is
    /// none.
    /// </summary>
    protected virtual int FindCaseInTree( int caseId ) {
      int ndx = -1;
      for( int i = 0; i < CasesDt.Rows.Count; i++ ) {
        if( CasesDt.Rows[i].Field<int>( 2 ) == caseId ) {
          ndx = i;
          break;
        }
      }
      return ndx;
    }

    public int FindParentCaseId( DataRow row ) {
      int ndx = CasesDt.Rows.IndexOf( row );
      return FindParentCaseId( ndx );
    }

    #region By Index

    /// <summary>
    /// Counts rows exactly one level below the row at ndx, scanning forward until a row at or above
    /// that level. For levels 1,2,3,2,1 starting at index 0 the result is 2, because the level-3
    /// row is skipped. ValidIndex rejects negative indexes and those above Count.
    /// </summary>
    public int CountChildren( int ndx ) {
      int children = 0;
      short childLevel;
      short parentLevel;
      bool looking = true;

      if( !ValidIndex( ndx ) ) {
        throw new Exception( "Request to Count Children with an invalid index." );
      }
      if( ndx == CasesDt.Rows.Count - 1 ) {
        return 0;
      }
      parentLevel = CasesDt.Rows[ndx].Field<short>( 1 );

      while( looking ) {
        ndx++;
        if( ndx >= CasesDt.Rows.Count ) {
          break;
        }
        childLevel = CasesDt.Rows[ndx].Field<Int16>( 1 );

        if( childLevel - 1 == parentLevel ) {
          // A child
          children++;
        } else if( ndx == CasesDt.Rows.Count - 1 || childLevel <= parentLevel ) {
          looking = false;
        }
      }

      return children;
    }

    /// <summary>
    /// Counts every row deeper than the row at ndx up to the first row at or above its level; for
    /// levels 1,2,3,2,1 from index 0 the result is 3. AddChildCase uses it to place a new last
    /// child.
    /// </summary>
    public int CountDescendants( int ndx ) {
      int children = 0;
      short childLevel;
      short parentLevel;
      bool looking = true;

      if( !ValidIndex( ndx ) ) {
        throw new Exception( "Request to Count Children with an invalid index." );
      }
      if( ndx == CasesDt.Rows.Count - 1 ) {
        children = 0;
      }
      parentLevel = CasesDt.Rows[ndx].Field<short>( 1 );

      while( looking ) {
        ndx++;
        if( ndx >= CasesDt.Rows.Count ) {
          break;
        }
        childLevel = CasesDt.Rows[ndx].Field<Int16>( 1 );

        if( childLevel > parentLevel ) {
          // A child
          children++;
        } else if( ndx == CasesDt.Rows.Count - 1 || childLevel <= parentLevel ) {
          looking = false;
        }
      }

      return children;
    }

    /// <summary>
    /// Only the next row is checked: the row has children exactly when that row is deeper. The last
    /// row never has children.
    /// </summary>
    public bool HasChildren( int ndx ) {
      bool hasKids = false;

      if( !ValidIndex( ndx ) ) {
        throw new Exception( "Request to test for Has Children with an invalid index." );
      }
      if( ndx == CasesDt.Rows.Count - 1 ) {
        hasKids = false;
      } else {
        short parentLevel = CasesDt.Rows[ndx].Field<Int16>( 1 );
        if( CasesDt.Rows[ndx + 1].Field<short>( 1 ) > parentLevel ) {
          hasKids = true;
        }
      }

      return hasKids;
    }

    /// <summary>
    /// Returns the case id of the nearest earlier row with a smaller level, the base-case parent
    /// constant for a base row, or 0 when no earlier row is shallower.
    /// </summary>
    public int FindParentCaseId( int ndx ) {
      int pid = 0;

      if( !ValidIndex( ndx ) ) {
        throw new Exception( "Request to locate parent case with an invalid index." );
      }
      short level = CasesDt.Rows[ndx].Field<Int16>( 1 );
      if( level == IncrRecompConst.baseCaseLevel ) {
        pid = IncrRecompConst.IRBaseCaseParentId;
      } else {
        for( int i = ndx - 1; i >= 0; i-- ) {
          if( CasesDt.Rows[i].Field<short>( 1 ) < level ) {
            pid = CasesDt.Rows[i].Field<int>( 2 );
            break;
          }
        }
      }
      return pid;
    }

    /// <summary>
    /// Same backward scan as FindParentCaseId but returns the index: -1 for a base row and 0 when
    /// no earlier row is shallower. SetParentId and ResetRow treat -1 as the base-case signal.
    /// </summary>
    public int FindParentIndex( int ndx ) {
      int pndx = 0;

      if( !ValidIndex( ndx ) ) {
        throw new Exception( "Request to locate parent case with an invalid index." );
      }
      short level = CasesDt.Rows[ndx].Field<Int16>( 1 );
      if( level == IncrRecompConst.baseCaseLevel ) {
        pndx = -1;
      } else {
        for( int i = ndx - 1; i >= 0; i-- ) {
          if( CasesDt.Rows[i].Field<Int16>( 1 ) < level ) {
            pndx = i;
            break;
          }
        }
      }

      return pndx;
    }
    #endregion By Index

    private bool ValidIndex( int ndx ) {
      bool valid = true;
      if( ndx > CasesDt.Rows.Count || ndx < 0 ) {
        valid = false;
      }
      return valid;
    }

    #endregion Parent

    #region Move Left/Right

    /// <summary>
    /// Moving right makes the row a child of the nearest earlier row at its old level. The first
    /// row has no such row, and a row directly after its parent would end up two levels below it,
    /// so both are refused; the last row is refused too.
    /// </summary>
    public bool CanMoveRight( DataRow row ) {
      bool moveable = false;
      int ndx = CasesDt.Rows.IndexOf( row );
      if( ndx > 0 && ndx < CasesDt.Rows.Count - 1 ) {
        if( !IsFirstChild( ndx ) ) {
          moveable = true;
        }
      }
      return moveable;
    }

    /// <summary>
    /// Allowed for any row deeper than base level except the last row.
    /// </summary>
    public bool CanMoveLeft( DataRow row ) {
      bool moveable = false;
      int ndx = CasesDt.Rows.IndexOf( row );
      if( ndx >= 0 && ndx < CasesDt.Rows.Count - 1 ) {
        if( row.Field<short>( 1 ) > IncrRecompConst.baseCaseLevel ) {
          moveable = true;
        }
      }

      return moveable;
    }

    /// <summary>
    /// Increases the level of the row and its whole descendant block by one and recomputes each
    /// parent id from the new levels; row order is unchanged. The row is handled before its
    /// descendants so their parent scans see updated levels. When an Incremental base case becomes
    /// a child, CheckForProperties makes sure it has property records in the current scenario.
    /// Passing acceptChanges false leaves the edits uncommitted so a caller can batch moves.
    /// </summary>
    public virtual void MoveRight( DataRow row, bool acceptChanges = true ) {
      int ndx;
      List<int> children;
      bool linkedCheck = false;

      ndx = CasesDt.Rows.IndexOf( row );
      if( ndx <= 0 ) {
        return;
      }
      if( GrpType == Incr_RecomEnum.Incremental ) {
        if( row.Field<short>( 1 ) == IncrRecompConst.baseCaseLevel ) {
          linkedCheck = true;
        }
      }
      // Descendant indexes are gathered before any level changes, while the block still ends at
      // the first row that is not deeper than the row.
      children = FindDescendents( ndx );
      IncrementLinkLevel( row );
      SetParentId( row );
      for( int i = 0; i < children.Count; i++ ) {
        IncrementLinkLevel( children[i] );
        SetParentId( children[i] );

      }

      if( acceptChanges ) CasesDt.AcceptChanges();
      if( GrpType == Incr_RecomEnum.Incremental ) {
        if( linkedCheck ) {
          CheckForProperties( currentUser.ScenarioId, row.Field<int>( 2 ), RecordStatus.Insert );
        }
      }
    }

    /// <summary>
    /// Lifts the row and its descendants one level, then moves the row to just after the last
    /// descendant of its new parent, or to the end if it became a base case, and brings its
    /// descendants along behind it. Levels and parent ids are updated before moving because
    /// ResetRow finds the new parent from the row's new level.
    /// </summary>
    public virtual void MoveLeft( DataRow row, bool acceptChanges = true ) {
      if( row.Field<short>( 1 ) == IncrRecompConst.baseCaseLevel ) {
        return;   // Not allowed to move Base Cases Left
      }
      int ndx;
      List<int> children;

      ndx = CasesDt.Rows.IndexOf( row );
      if( CasesDt.Rows.IndexOf( row ) <= 0 ) {
        return;
      }
      children = FindDescendents( ndx );
      DecrementLinkLevel( row );
      SetParentId( row );
      for( int i = 0; i < children.Count; i++ ) {
        DecrementLinkLevel( children[i] );
        SetParentId( children[i] );
      }
      // Reset the moved row into its proper location.
      row = ResetRow( ndx );
      // Move the children.
      for( int i = 0; i < children.Count; i++ ) {
        ndx = CasesDt.Rows.IndexOf( row );
        // Each relocation removes a row above the insertion point, shifting later rows up by one,
        // and subtracting i + 1 undoes those shifts. With the row at 3 and descendants at 4 and 5,
        // removing the row moves them to 3 and 4, and after the first relocation the second is
        // back at 3. Each copy goes after the one placed before it, so their order is kept.
        row = RelocateChildRow( ndx + 1, children[i] - (i + 1) );
      }

      if( acceptChanges ) CasesDt.AcceptChanges();
    }

    /// <summary>
    /// Copies the row at currNdx, inserts the copy after the new parent's last descendant or
    /// appends it when FindParentIndex gives -1, then deletes and commits the original. The moved
    /// row is itself among the parent's descendants, so the insert lands after currNdx and currNdx
    /// still addresses the original when it is deleted.
    /// </summary>
    private DataRow ResetRow( int currNdx ) {
      DataRow dr = CasesDt.NewRow();

      for( int i = 0; i < CasesDt.Columns.Count; i++ ) {
        dr[i] = CasesDt.Rows[currNdx][i];
      }

      int parentNdx = FindParentIndex( currNdx );
      if( parentNdx < 0 ) {
        CasesDt.Rows.Add( dr );
      } else {
        List<int> decendents = FindDescendents( parentNdx );
        int ndx = decendents[decendents.Count - 1];
        ndx++;
        CasesDt.Rows.InsertAt( dr, ndx );
      }

      CasesDt.Rows[currNdx].Delete();
      CasesDt.AcceptChanges();
      return dr;
    }

    /// <summary>
    /// Inserts a copy at prevNdx and deletes the row at currNdx. This removes the original only
    /// when prevNdx is greater than currNdx, as it is in MoveLeft.
    /// </summary>
    private DataRow RelocateChildRow( int prevNdx, int currNdx ) {
      DataRow dr = CasesDt.NewRow();
      for( int i = 0; i < CasesDt.Columns.Count; i++ ) {
        dr[i] = CasesDt.Rows[currNdx][i];
      }
      CasesDt.Rows.InsertAt( dr, prevNdx );
      CasesDt.Rows[currNdx].Delete();
      CasesDt.AcceptChanges();
      return dr;
    }

    #endregion Move Left/Right
    #region Case IncrementalProperties

    /// <summary>
    /// The status written is the action passed in (Insert from MoveRight), and an exception from
    /// getCaseProperites is what selects the default-record path.
    /// </summary>
    private bool CheckForProperties( int scenId, int caseId, RecordStatus action ) {
      // Check to see if Properties exists for this case in this scenario.  If it does
      // check the status.  If Property record status is Unchanged, change the status to Updated.
      // If the Property record is not there, check for the record in the database.  If found,
      // load and update status.  If not found add a new property record with the default stream
      // records and set the the status to Updated.
      bool found = false;

      IncrmentalPropertiesClass propClass = IncrmentalPropertiesClass.IncrmentalPropertiesClassInstance;
      IncrementalPropertiesStruc pStruc = new IncrementalPropertiesStruc();
      bool getFromDefaults = false;

      pStruc.CorpScenarioId = scenId;
      pStruc.CaseId = caseId;

      if( propClass.FindCasePropertyIndex( ref pStruc ) < 0 ) {
        try {
          propClass.getCaseProperites( pStruc );
        } catch( Exception ) {
          getFromDefaults = true;
        }
        if( getFromDefaults ) {
          updateCaseProperty( scenId, caseId, action );
        }
      }
      return found;
    }


    /// <summary>
    /// For Change, fetches the stored record by key, takes the first result and stamps it and each
    /// of its stream properties with Change before saving. Any other action builds a new record
    /// with the default stream list and stamps the record and each stream with that action.
    /// </summary>
    private void updateCaseProperty( int scenId, int caseId, RecordStatus action ) {
      IncrmentalPropertiesClass propClass = IncrmentalPropertiesClass.IncrmentalPropertiesClassInstance;
      IncrementalPropertiesStruc pStruc = new IncrementalPropertiesStruc();

      if( action == RecordStatus.Change ) {
        pStruc.CorpScenarioId = scenId;
        pStruc.CaseId = caseId;
        pStruc = propClass.getByPk( pStruc )[0];
        pStruc.Status = action;
        for( int j = 0; j < pStruc.StreamProperties.Count; j++ ) {
          pStruc.StreamProperties[j].Status = action;
        }
        propClass.setById( pStruc );
      } else {
        pStruc = new IncrementalPropertiesStruc();
        pStruc.Clear();
        pStruc.CorpScenarioId = scenId;
        pStruc.CaseId = caseId;
        pStruc.Status = action;
        pStruc.StreamProperties = propClass.getDefaultStreamList( scenId, caseId );
        for( int j = 0; j < pStruc.StreamProperties.Count; j++ ) {
          pStruc.StreamProperties[j].Status = action;
        }
        propClass.setById( pStruc );
      }
    }
    #endregion Case IncrementalProperties

    /// <summary>
    /// Loads the saved tree for one case. Outside an add this clears CasesDt first; the positive
    /// caseId passed on keeps MakeCaseTable from clearing it again.
    /// </summary>
    public virtual void LoadCases( int caseId ) {
      if( !fromAdd ) {
        CasesDt.Rows.Clear();
      }
      CheckForLinked();
      LoadTheCases( caseId );
      OneCase = true;
    }

    /// <summary>
    /// Loads the whole scenario's tree; MakeCaseTable clears existing rows because the case id
    /// passed down is 0.
    /// </summary>
    public virtual void LoadCases() {
      CheckForLinked();
      LoadTheCases();
      OneCase = false;
    }

    /// <summary>
    /// After filling, each row whose case is not in caseList is marked FilteredOut. The column is
    /// found by name because its position depends on GrpType, and a table without it is left
    /// unmarked.
    /// </summary>
    private void LoadTheCases( int caseId = 0 ) {
      var filtName = "FilteredOut";
      MakeCaseTable( caseId );

      SetupLoadCases( caseId );

      // RiskTree rows come from FillTree, which is empty here; the other groups fill from the
      // stored procedure and then remove a duplicated block.
      if( GrpType == Incr_RecomEnum.RiskTree ) {
        FillTree();
      } else {
        adapter.Fill( CasesDt );
        removeDuplicates( caseId );
      }

      var filtIndx = CasesDt.Columns.IndexOf( filtName );

      if( filtIndx >= 0 ) {
        int cid;
        for( int i = 0; i < CasesDt.Rows.Count; i++ ) {
          cid = CasesDt.Rows[i].Field<int>( 2 );
          if( !caseList.CaseInCaseList( cid ) ) {
            CasesDt.Rows[i].SetField( filtIndx, true );
          }
        }
      }
    }

    private void removeDuplicates( int caseId ) {
      // For a single-case load of a tree, the fill can return the base case twice.
      // The first copy and the deeper rows that follow it are removed. A parent id of -1 or lower
      // means the case is itself a base case and nothing is removed.
      if( CasesDt.Rows.Count <= 0 ) {
        return;
      }
      if( caseId <= 0 ) {
        return;
      }
      var rows = CasesDt.Select( "Caseid = " + caseId.ToString() );
      if( rows.Length == 0 ) {
        return;
      }
      int pndx = rows[0].Field<int>( 5 );
      if( pndx <= -1 ) {
        // No base case record.
        return;
      }
      // Looks up rows carrying the parent id read from column 5; a single match means there is
      // nothing to remove.
      rows = CasesDt.Select( "CaseId = " + pndx.ToString() );
      if( rows.Length > 1 ) {
        // We have to eliminate one of the rows.
        List<DataRow> delRows = new List<DataRow>();
        delRows.Add( rows[0] );
        var ndx = CasesDt.Rows.IndexOf( rows[0] ) + 1;
        if( ndx < CasesDt.Rows.Count ) {
          while( CasesDt.Rows[ndx].Field<short>( 1 ) > IncrRecompConst.baseCaseLevel ) {
            delRows.Add( CasesDt.Rows[ndx] );
            ndx++;
          }
          if( delRows.Count > 0 ) {
            // Removal runs from the last collected row back to the first, so the rows still
            // waiting keep their indexes.
            for( int i = delRows.Count - 1; i >= 0; i-- ) {
              ndx = CasesDt.Rows.IndexOf( delRows[i] );
              CasesDt.Rows[ndx].Delete();
              CasesDt.Rows.RemoveAt( ndx );
            }
          }
          CasesDt.AcceptChanges();
        }
      }

    }

    /// <summary>
    /// Empty here, so a RiskTree load adds no rows unless this is overridden.
    /// </summary>
    protected virtual void FillTree() {
      // Fill with method based on the specific linked group.

    }

    protected override void CaseSpecificSql( C_ListQueryBuilder queryBuilder ) {
      queryBuilder.selectStr.Append( "exec sp_executesql @sqlCode, @paramStr, @inProjId, @inScenId, @inHid, @inGroupType" );

    }

    /// <summary>
    /// Points the data adapter at phdAdo's command, which must be a SqlCommand for the cast to
    /// succeed. It then sets the stored procedure for GrpType with scenario, group type and case id
    /// parameters; a full load sends case id 0.
    /// </summary>
    public virtual void SetupLoadCases( int caseId = 0 ) {

      adapter.SelectCommand = (System.Data.SqlClient.SqlCommand)phdAdo.Command;
      adapter.SelectCommand.CommandType = CommandType.StoredProcedure;

      switch( GrpType ) {
        case Incr_RecomEnum.Incremental:
          adapter.SelectCommand.CommandText = "links.read_IncrementalTree";
          break;
        case Incr_RecomEnum.Recompletion:
          adapter.SelectCommand.CommandText = "links.read_RecompletionTree";
          break;
        case Incr_RecomEnum.RiskTree:
          adapter.SelectCommand.CommandText = "links.read_RiskTree";
          break;
      }
      phdAdo.clearParameters();
      phdAdo.AddInputParameter( "inScenId", currentUser.ScenarioId );
      phdAdo.AddInputParameter( "inGrpTypeId", (int)GrpType );
      phdAdo.AddInputParameter( "inCaseId", caseId );
    }

    protected void CheckForLinked() {

      // When Loading a profile a case must be parented to a case in the Linked Scenario instead 
      // of the current scenario.  We will save all the values as needed in different places, 
      // but initially we will parent all new cases to the Linked scenario until the profile is 
      // accepted, when we will need to switch to Linked scenario.  Sets the workingScenarioId.
      if( GrpType == Incr_RecomEnum.Incremental ) {
        workingScenarioId = IsLinkedIncrScenario();
      } else {
        workingScenarioId = IsLinkedRecompScenario();
        if( workingScenarioId > 0 ) {
          // Only the non-incremental path refreshes AllBaseCases, and only when a linked scenario
          // was found.
          getAllBaseIncRecIds( workingScenarioId, Incr_RecomEnum.Recompletion );
        }
      }
      // Zero or a negative value means no linked scenario, so the user's own scenario is used.
      if( workingScenarioId <= 0 ) {
        workingScenarioId = currentUser.ScenarioId;
      }
    }
    /// <summary>
    /// Calls corp.getLinkedIncrScenarioId for the current user's scenario and returns its scalar
    /// result. Failures are rethrown wrapped, and the connection is closed either way.
    /// </summary>
    private int IsLinkedIncrScenario() {
      int isLinked = 0;
      phdAdo.clearParameters();
      phdAdo.AddReturnValue( "retv", isLinked );
      phdAdo.AddInputParameter( "inChildId", currentUser.ScenarioId );
      try {
        phdAdo.openConnection();
        isLinked = phdAdo.callScalar<int>( "corp.getLinkedIncrScenarioId" );
      } catch( Exception ex ) {
        throw new Exception( "Attempt to read Linked Scenarios failed.", ex );
      } finally {
        if( phdAdo.State != ConnectionState.Closed ) {
          phdAdo.closeConnection();
        }
      }
      return isLinked;
    }

    /// <summary>
    /// Get all cases that are based on IncR for the scenario.
    /// </summary>
    /// <param name="scenrioId">The scenario id.</param>
    private void getAllBaseIncRecIds( int scenrioId, Incr_RecomEnum groupType ) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter( "inScenarioId", scenrioId );
      phdAdo.AddInputParameter( "inGroupType", (int)groupType );

      try {
        phdAdo.CmdType = CommandType.StoredProcedure;
        phdAdo.CmdText = "corp.getAllBaseIncRecIds";
        phdAdo.openConnection();
        phdAdo.ExecuteReader();
        // The set is cleared only after the reader opens, so a failure before that leaves the
        // previous ids in place.
        if( _allBaseCases == null ) {
          _allBaseCases = new HashSet<int>();
        } else {
          _allBaseCases.Clear();
        }
        while( phdAdo.Read() ) {
          _allBaseCases.Add( phdAdo.GetInt32( 0 ) );
        }

      } catch( Exception ex ) {
        throw new Exception( "Attempt to read Linked Scenarios failed.", ex );
      } finally {
        phdAdo.closeConnection();
      }
    }

    /// <summary>
    /// Same pattern as IsLinkedIncrScenario, using corp.getLinkedRecompScenarioId.
    /// </summary>
    private int IsLinkedRecompScenario() {
      int isLinked = 0;
      phdAdo.clearParameters();
      phdAdo.AddReturnValue( "retv", isLinked );
      phdAdo.AddInputParameter( "inChildId", currentUser.ScenarioId );
      try {
        phdAdo.openConnection();
        isLinked = phdAdo.callScalar<int>( "corp.getLinkedRecompScenarioId" );
      } catch( Exception ex ) {
        throw new Exception( "Attempt to read Linked Scenarios failed.", ex );
      } finally {
        if( phdAdo.State != ConnectionState.Closed ) {
          phdAdo.closeConnection();
        }
      }
      return isLinked;
    }

    /// <summary>
    /// Writes the tree for scenId through the given ado, swapping it into phdAdo for the call and
    /// restoring the previous one in finally. Linked scenario ids are read first because the
    /// deletion steps loop over them, and queued deletions run next. A full-tree session then
    /// clears the whole saved group, while a single-case session deletes each loaded case and its
    /// children in scenId and linked scenarios. writeScenario runs last. On any error
    /// TransactionError is set on the passed ado before the exception is wrapped.
    /// </summary>
    protected void SaveCases( int scenId, IPhdAdo ado ) {
      var saveAdo = phdAdo;

      if( scenId <= 0 ) {
        throw new Exception( "Attempt to save Case tree with an invalid Scenario Id." );
      }
      phdAdo = ado;
      try {
        readLinkedScenarios( scenId );
        processDeletedList();
        if( !OneCase ) {
          DeleteScenario( scenId );
        } else {
          DataRow row;
          for( int i = 0; i < CasesDt.Rows.Count; i++ ) {
            row = CasesDt.Rows[i];
            DeleteOneCase( scenId, row.Field<int>( 2 ) );
          }
        }
        writeScenario( scenId );

      } catch( Exception ex ) {
        phdAdo.TransactionError = true;
        throw new Exception( "Unable to save the Cases for the Tree.", ex );
      } finally {
        // Reset the ado to the parent object state.
        phdAdo = saveAdo;
      }
    }

    /// <summary>
    /// Runs the case-and-children delete in scenId, then in each linked scenario.
    /// </summary>
    private void DeleteOneCase( int scenId, int caseId ) {
      deleteACase( scenId, caseId );
      for( int i = 0; i < linkedScenarioIds.Count; i++ ) {
        deleteACase( linkedScenarioIds[i], caseId );
      }
    }

    private void deleteACase( int scenId, int caseId ) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter( "inGrpType", (int)GrpType );
      phdAdo.AddInputParameter( "inscenId", scenId );
      phdAdo.AddInputParameter( "inCaseId", caseId );
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "dbo.Links_DeleteCaseAndChildren";
      phdAdo.ExecuteNonQuery();
      phdAdo.CloseReader();
    }

    /// <summary>
    /// Delegates to fillCaseWriteTable, which throws NotImplementedException unless a derived class
    /// overrides it.
    /// </summary>
    private void writeScenario( int scenId ) {
      fillCaseWriteTable( scenId, AddCasesTable );
    }

    protected virtual void fillCaseWriteTable( int scenId, DataTable dt ) {
      throw new NotImplementedException( "Derived classes must implement this method." );
    }

    /// <summary>
    /// Removes every saved row of this group type in the scenario through dbo.Links_DeleteScenario;
    /// linked scenarios are not touched here.
    /// </summary>
    private void DeleteScenario( int scenId ) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter( "inTypeId", (int)GrpType );
      phdAdo.AddInputParameter( "inScenId", scenId );
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "dbo.Links_DeleteScenario";
      phdAdo.ExecuteNonQuery();
    }

    /// <summary>
    /// Queues icon value 0 for each non-base row; setUiFlags turns that into a cleared Incremental
    /// flag or a Recompletion compare value of 0.
    /// </summary>
    protected void AdddeletedFlaggedCases() {
      for( int i = 0; i < CasesDt.Rows.Count; i++ ) {
        if( CasesDt.Rows[i].Field<Int16>( 1 ) != IncrRecompConst.baseCaseLevel ) {// Not base case
          FlaggedCases fc = new FlaggedCases();
          fc.grptype = GrpType;
          fc.caseId = CasesDt.Rows[i].Field<int>( 2 );
          fc.iconValue = 0;
          flaggedCases.Add( fc );
        }

      }
    }

    /// <summary>
    /// Queues each non-base row with icon 1 for Incremental or 51 otherwise; setUiFlags shows 1 as
    /// a set flag and writes 51 into the Recompletion compare column.
    /// </summary>
    protected void AddFlaggedCases() {
      for( int i = 0; i < CasesDt.Rows.Count; i++ ) {
        if( CasesDt.Rows[i].Field<Int16>( 1 ) != IncrRecompConst.baseCaseLevel ) {// Not base case
          FlaggedCases fc = new FlaggedCases();
          fc.grptype = GrpType;
          fc.caseId = CasesDt.Rows[i].Field<int>( 2 );
          if( GrpType == Incr_RecomEnum.Incremental ) {
            fc.iconValue = 1;
          } else {
            fc.iconValue = 51;
          }
          flaggedCases.Add( fc );
        }

      }
    }

    /// <summary>
    /// Sends AddCasesTable as a table-valued parameter to dbo.LinksIns_AllCases. The parameter is
    /// added straight to the SqlCommand after phdAdo.clearParameters, and its type is set through
    /// the last index because it is the one just added.
    /// </summary>
    protected virtual void writePortion( int scenId ) {
      var cmd = (System.Data.SqlClient.SqlCommand)phdAdo.Command;
      phdAdo.clearParameters();
      phdAdo.AddInputParameter( "inGrpType", (int)GrpType );
      phdAdo.AddInputParameter( "inscenId", scenId );
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "dbo.LinksIns_AllCases";
      cmd.Parameters.AddWithValue( "@inTable", AddCasesTable );
      var z = cmd.Parameters.Count - 1;
      cmd.Parameters[z].SqlDbType = SqlDbType.Structured;
      phdAdo.ExecuteNonQuery();
      phdAdo.CloseReader();
    }

    /// <summary>
    /// Writes only in single-case sessions; a full-tree session writes nothing to linked scenarios
    /// here.
    /// </summary>
    protected void writeLinkedPortions( int scenId ) {
      for( int i = 0; i < linkedScenarioIds.Count; i++ ) {
        if( OneCase ) {
          writePortion( linkedScenarioIds[i] );
        }
      }
    }

    /// <summary>
    /// Rebuilds linkedScenarioIds with the scenarios linked to scenid by label where
    /// SyncRecompletions is 1. An empty result leaves an empty list, so the later loops do nothing.
    /// </summary>
    private void readLinkedScenarios( int scenid ) {
      if( linkedScenarioIds == null ) {
        linkedScenarioIds = new List<int>();
      } else {
        linkedScenarioIds.Clear();
      }

      phdAdo.clearParameters();
      phdAdo.AddInputParameter( "inScenId", scenid );
      phdAdo.CmdType = CommandType.Text;
      phdAdo.CmdText = @"select s1.CorpScenarioId
          from corp.LinkedScenarios ls
          inner join corp.Scenario s on 
            s.Label = ls.ParentLabel
          inner join corp.Scenario s1 on 
            s1.Label = ls.LinkedLabel
          where s.CorpScenarioId = @inScenId and 
                ls.SyncRecompletions = 1; ";
      phdAdo.ExecuteReader();
      while( phdAdo.Read() ) {
        linkedScenarioIds.Add( phdAdo.GetInt32( 0 ) );
      }
      phdAdo.CloseReader();
    }

    /// <summary>
    /// Returns the scalar string from dbo.Links_GetTopParent for the case in the current user's
    /// scenario.
    /// </summary>
    private string FindTopParent( int caseId ) {

      var topParent = string.Empty;
      phdAdo.clearParameters();
      phdAdo.AddReturnValue( "retv", topParent );
      phdAdo.AddInputParameter( "inGrpType", (int)GrpType );
      phdAdo.AddInputParameter( "inScenId", currentUser.ScenarioId );
      phdAdo.AddInputParameter( "inCaseId", caseId );
      topParent = phdAdo.callScalar<string>( "dbo.Links_GetTopParent" );
      return topParent;
    }

    /// <summary>
    /// True when the row has a parent and is the row directly after it.
    /// </summary>
    protected bool IsFirstChild( int childIndex ) {
      bool first = false;
      int parentIndex = FindParentIndex( childIndex );
      if( parentIndex < 0 ) {
        first = false;
      } else if( childIndex - 1 == parentIndex ) {
        first = true;
      }
      return first;
    }

    /// <summary>
    /// Returns the newPath value of the last base-level row that Select returns, or an empty string
    /// when there is none.
    /// </summary>
    public string FindLastBaseCase() {
      string lndx;
      DataRow[] llrows = BaseCaseRows();
      if( llrows != null && llrows.Length > 0 ) {
        lndx = llrows[llrows.Length - 1].Field<string>( 0 );
      } else {
        lndx = string.Empty;
      }
      return lndx;
    }

    /// <summary>
    /// Filters CasesDt with a LinkLevel expression. Select gives an empty array when nothing
    /// matches, so the null check only guards.
    /// </summary>
    public DataRow[] BaseCaseRows() {
      DataRow[] rows;
      string query = "LinkLevel = ";
      string sel;
      short baseLevel = IncrRecompConst.baseCaseLevel;
      sel = query + baseLevel.ToString();
      rows = CasesDt.Select( sel );
      if( rows == null ) {
        rows = new DataRow[0];
      }
      return rows;
    }

    #region LinkLevel
    protected void IncrementLinkLevel( int ndx ) {
      DataRow dr = CasesDt.Rows[ndx];
      IncrementLinkLevel( dr );
    }
    /// <summary>
    /// Changes only the level; callers follow it with SetParentId.
    /// </summary>
    protected void IncrementLinkLevel( DataRow row ) {
      short inc = row.Field<Int16>( 1 );
      inc++;
      row.SetField<Int16>( 1, inc );
    }

    protected void DecrementLinkLevel( int ndx ) {
      DataRow dr = CasesDt.Rows[ndx];
      DecrementLinkLevel( dr );
    }
    protected void DecrementLinkLevel( DataRow row ) {
      short inc = row.Field<Int16>( 1 );
      inc--;
      row.SetField( 1, inc );
    }
    #endregion LinkLevel

    #region ParentIds
    private void SetParentId( int ndx ) {
      DataRow dr = CasesDt.Rows[ndx];
      SetParentId( dr );
    }

    /// <summary>
    /// Derives the parent id from row position: the case id of the nearest earlier shallower row,
    /// or the base-case parent id for a base row. Levels must already be final when it runs.
    /// </summary>
    private void SetParentId( DataRow row ) {
      var cndx = CasesDt.Rows.IndexOf( row );
      var pndx = FindParentIndex( cndx );
      int psId;

      if( pndx < 0 ) {
        psId = IncrRecompConst.IRBaseCaseParentId;
      } else {
        psId = CasesDt.Rows[pndx].Field<int>( 2 );
      }

      if( GrpType == Incr_RecomEnum.RiskTree ) {
        row.SetField( 4, psId );
      } else {
        row.SetField( 5, psId );
      }
    }

    #endregion ParentIds

    #region Descendents
    /// <summary>
    /// Returns the rows, not their indexes, of the block after parentIndex, so DropCaseFromSelf can
    /// still read them after inserts shift positions. A parentIndex at or past the end gives an
    /// empty list.
    /// </summary>
    public List<DataRow> FindDescendentRows( int parentIndex ) {
      List<DataRow> children = new List<DataRow>();
      int parentLevel;

      int ndx = parentIndex + 1;

      bool looking = true;

      if( parentIndex >= CasesDt.Rows.Count ) {
        parentLevel = CasesDt.Rows[CasesDt.Rows.Count - 1].Field<short>( 1 );
      } else {
        parentLevel = CasesDt.Rows[parentIndex].Field<short>( 1 );
      }

      while( looking && ndx <= CasesDt.Rows.Count - 1 ) {
        if( CasesDt.Rows[ndx].Field<short>( 1 ) > parentLevel ) {
          children.Add( CasesDt.Rows[ndx] );
        } else {
          // New child or new base case.
          looking = false;
        }
        ndx++;
      }

      return children;
    }

    /// <summary>
    /// With movingUp each index is reported one less than its current position. DropCaseFromSelf
    /// uses this to get the original indexes after a copy was inserted above the block.
    /// </summary>
    private List<int> FindDescendents( int parentIndex, bool movingUp = false ) {
      List<int> children = new List<int>();
      int parentLevel;

      int ndx = parentIndex + 1;

      bool looking = true;

      parentLevel = CasesDt.Rows[parentIndex].Field<short>( 1 );

      while( looking && ndx <= CasesDt.Rows.Count - 1 ) {
        if( CasesDt.Rows[ndx].Field<short>( 1 ) > parentLevel ) {
          if( !movingUp ) {
            children.Add( ndx );
          } else {
            children.Add( ndx - 1 );
          }
        } else {
          // New child or new base case.
          looking = false;
        }
        ndx++;
      }

      return children;
    }

    #endregion Descendents

    /// <summary>
    /// Moves droppedRow and its subtree under newParent, or to the end as a base case when
    /// newParent is null, by inserting copies and then deleting the originals with DeleteCase.
    /// Because DeleteCase queues the original ids, a save deletes those cases' saved rows before
    /// the tree is rewritten. Dropping a base case on nothing, or a row on itself, does nothing.
    /// </summary>
    public virtual void DropCaseFromSelf( DataRow droppedRow, DataRow newParent ) {

      List<DataRow> childeren = null;
      List<int> droppedChildIndexes;
      short parentLevel;
      int parentndx = 0;
      int startParent;
      bool move = false;
      int correction = 0;

      if( droppedRow == null ) {
        return;
      }
      if( droppedRow.Field<short>( 1 ) == IncrRecompConst.baseCaseLevel && newParent == null ) {
        return;   // Already a base case, don't need to do anything.
      }
      if( droppedRow == newParent ) {
        return;   // Can't drop on self.
      }
      if( newParent == null ) {
        // Make a base case.
        MakeDropBaseCase( droppedRow );

        if( HasChildren( droppedRow ) ) {
          // Add Descendents as well.
          parentLevel = droppedRow.Field<Int16>( 1 );
          // Example: a dropped row at level 5 gives offset 2, so its child at level 6 is copied at
          // level 4 and a grandchild at 7 at level 5. Each copy ends up at 3 plus its depth below
          // the dropped row.
          parentLevel -= 3;   // Level offset.
          droppedChildIndexes = FindDescendents( CasesDt.Rows.IndexOf( droppedRow ), false );
          for( int i = 0; i < droppedChildIndexes.Count; i++ ) {
            AddChildCaseDrop( droppedChildIndexes[i], parentLevel );
          }
        }
      } else {
        // Determine new link level.
        parentLevel = newParent.Field<Int16>( 1 );
        parentLevel++;
        startParent = CasesDt.Rows.IndexOf( newParent );
        // move is true when the new parent is above the dropped row, so each insert below the new
        // parent pushes the original block down by one.
        if( startParent < CasesDt.Rows.IndexOf( droppedRow ) ) {
          move = true;
        }
        startParent++;
        parentndx = startParent;
        // Descendant rows are captured before the copy is inserted. The same list supplies the
        // original levels used by InsertChildCase, and the inserted copies are then re-based by
        // AdjustChildLevels.
        childeren = FindDescendentRows( CasesDt.Rows.IndexOf( droppedRow ) );
        MakeChildDropCase( droppedRow, parentLevel, startParent );

        // Read after the dropped copy is inserted. When move is true that insert shifted the block
        // down by one, and movingUp maps it back to the original indexes.
        droppedChildIndexes = FindDescendents( CasesDt.Rows.IndexOf( droppedRow ), move );
        List<DataRow> newChilderen = new List<DataRow>();
        if( childeren.Count > 0 ) {
          // Add the children.
          for( int i = 0; i < droppedChildIndexes.Count; i++ ) {
            startParent++;
            if( move ) {
              correction++;
              // Adds back one shift for each copy inserted so far. With the dropped row at 7 and
              // children at 8 and 9, the reads go to 9 and then 11.
              droppedChildIndexes[i] = droppedChildIndexes[i] + correction;
            }
            // The level comes from the captured row and the case data from the current original.
            // Parent id columns are copied unchanged, which stays correct because the copied
            // subtree keeps the same cases and shape.
            InsertChildCase( droppedChildIndexes[i], startParent, childeren[i] );
            newChilderen.Add( CasesDt.Rows[startParent] );
          }
        }
        AdjustChildLevels( parentndx, parentLevel, newChilderen );
      }
      // Delete the dropped case.
      DeleteCase( droppedRow );
      CasesDt.AcceptChanges();
    }

    #region DropSelf

    /// <summary>
    /// Re-bases a copied subtree under a new parent. The first row goes to parentLevel + 1. Later
    /// rows keep their depth relative to the first row's original level. For example, levels 4,5,4
    /// under a new parent at level 5 become 6,7,6.
    /// </summary>
    private void AdjustChildLevels( int parentIndex, short parentLevel, List<DataRow> rows ) {
      short childLevel = 0;
      short rowLevel = 0;
      if( rows.Count > 0 ) {
        rowLevel = rows[0].Field<short>( 1 );
      } else {
        return;
      }

      for( int i = 0; i < rows.Count; i++ ) {
        if( i == 0 ) {
          childLevel = parentLevel;
          childLevel++;
          rows[0].SetField( 1, childLevel );
        } else {
          rows[i].SetField( 1, (short)( childLevel + rows[i].Field<short>( 1 ) - rowLevel ) );
        }
      }
    }

    /// <summary>
    /// Appends a base-level copy that keeps the case id and all data columns, then overwrites the
    /// parent id column with the base-case parent id.
    /// </summary>
    private void MakeDropBaseCase( DataRow row ) {
      DataRow newRow = CasesDt.NewRow();

      newRow[0] = "";                          // newPath
      newRow[1] = IncrRecompConst.baseCaseLevel;
      newRow[2] = row.Field<int>( 2 );

      for( int i = 3; i < CasesDt.Columns.Count; i++ ) {
        newRow[i] = row[i];
      }
      newRow[GrpType == Incr_RecomEnum.RiskTree ? 4 : 5] = IncrRecompConst.IRBaseCaseParentId;
      CasesDt.Rows.Add( newRow );

    }

    private void MakeBaseCase( DataRow row ) {
      DataRow newRow = CasesDt.NewRow();

      newRow[0] = "";                          // newPath
      newRow[1] = IncrRecompConst.baseCaseLevel;
      newRow[2] = row.Field<int>( 0 );

      for( int i = 3; i < CasesDt.Columns.Count; i++ ) {
        fillColumns( row, row );
      }
      CasesDt.Rows.Add( newRow );

    }

    /// <summary>
    /// Inserts a copy of row at startIndex with the new level, re-reads its name and classification
    /// through fillColumns, and sets its parent id from the rows above it. Since it sits directly
    /// after the new parent, that parent is the one found.
    /// </summary>
    private void MakeChildDropCase( DataRow row, short newLevel, int startIndex ) {
      DataRow newRow = CasesDt.NewRow();

      newRow.SetField<string>( 0, "" );                 // newPath
      newRow.SetField<short>( 1, newLevel );
      newRow.SetField<int>( 2, row.Field<int>( 2 ) );

      fillColumns( row, newRow );

      CasesDt.Rows.InsertAt( newRow, startIndex );
      SetParentId( newRow );
    }

    private void AddChildCase( int childNdx, short levelOffset ) {
      DataRow newRow = CasesDt.NewRow();

      newRow[0] = "";                          // newPath
      short curLevel = CasesDt.Rows[childNdx].Field<short>( 1 );
      curLevel -= levelOffset;
      newRow[1] = curLevel;
      newRow[2] = CasesDt.Rows[childNdx].Field<int>( 0 );

      for( int i = 3; i < CasesDt.Columns.Count; i++ ) {
        newRow[i] = CasesDt.Rows[childNdx].Field<string>( CasesDt.Columns[i].ColumnName );
      }
      CasesDt.Rows.Add( newRow );

    }

    /// <summary>
    /// Appends a copy of the row at childNdx with its level reduced by levelOffset. Appending in
    /// order after MakeDropBaseCase keeps the copied block directly after the new base row.
    /// </summary>
    private void AddChildCaseDrop( int childNdx, short levelOffset ) {
      DataRow newRow = CasesDt.NewRow();

      newRow[0] = "";                          // newPath
      short curLevel = CasesDt.Rows[childNdx].Field<short>( 1 );
      curLevel -= levelOffset;
      newRow[1] = curLevel;
      newRow[2] = CasesDt.Rows[childNdx].Field<int>( 2 );

      for( int i = 3; i < CasesDt.Columns.Count; i++ ) {
        newRow[i] = CasesDt.Rows[childNdx][i];
      }
      CasesDt.Rows.Add( newRow );

    }

    /// <summary>
    /// Inserts at newIndex a copy of the row at childNdx, but with the level held by row.
    /// </summary>
    private void InsertChildCase( int childNdx, int newIndex, DataRow row ) {
      DataRow newRow = CasesDt.NewRow();

      newRow[0] = "";                          // newPath

      newRow[1] = row.Field<short>( 1 );

      newRow[2] = CasesDt.Rows[childNdx].Field<int>( 2 );

      for( int i = 3; i < CasesDt.Columns.Count; i++ ) {
        newRow[i] = CasesDt.Rows[childNdx][i];
      }
      CasesDt.Rows.InsertAt( newRow, newIndex );

    }

    #endregion DropSelf

    /// <summary>
    /// Applies queued flags to the case list table: Incremental sets column 2 to whether the icon
    /// is 1, and Recompletion writes the icon into column 4. Other groups, and cases missing from
    /// the case list, are skipped. The flaggedCases field is cleared afterwards, whichever list was
    /// passed.
    /// </summary>
    protected void setUiFlags( List<FlaggedCases> cases ) {
      int niy;

      var caseListTbl = caseList.caseListTable.CaseListTable;

      for( int i = 0; i < cases.Count; i++ ) {
        niy = caseList.ReadCaseIndex( cases[i].caseId );
        if( niy >= 0 ) {

          switch( cases[i].grptype ) {
            case Incr_RecomEnum.Incremental:
              if( cases[i].iconValue == 1 ) {
                caseListTbl.Rows[niy].SetField( 2, true ); // flag is NIY
              } else {
                caseListTbl.Rows[niy].SetField( 2, false ); // flag
              }
              break;
            case Incr_RecomEnum.Recompletion:
              caseListTbl.Rows[niy].SetField( 4, cases[i].iconValue ); // Compare
              break;
          }

        }

      }
      flaggedCases.Clear();
    }


    /// <summary>
    /// True when LinksCaseGroup already has a row for this case, group type and workingScenarioId,
    /// so CheckForLinked must have set workingScenarioId first; AddCase and AddBaseCase call it
    /// before this. Database errors are rethrown wrapped.
    /// </summary>
    protected virtual bool CaseInTree( int caseId ) {
      bool caseInTree = true;
      var sqlCmdTxt = @"select cgl.LinkNode.ToString()
          from Cases.LinksCaseGroup cgl
          where (cgl.GroupType = @inGroupType) and 
                (cgl.CorpScenarioId = @inscenId and 
                 cgl.CaseId = @inCaseId);";

      phdAdo.clearParameters();
      phdAdo.AddInputParameter( "inGroupType", (int)GrpType );
      phdAdo.AddInputParameter( "inScenId", workingScenarioId );
      phdAdo.AddInputParameter( "inCaseId", caseId );
      phdAdo.CmdType = CommandType.Text;
      phdAdo.CmdText = sqlCmdTxt;

      try {
        phdAdo.openConnection();
        phdAdo.ExecuteReader();
        if( phdAdo.Read() ) {
          caseInTree = true;
        } else {
          caseInTree = false;
        }
      } catch( Exception ex ) {
        throw new Exception( "Unable to load the Parent Id for the tree.", ex );
      } finally {
        if( phdAdo.State != ConnectionState.Closed ) {
          phdAdo.closeConnection();
        }
      }
      return caseInTree;
    }


    /// <summary>
    /// A transaction is begun only when this call opened the connection, so joining an already open
    /// connection never starts one.
    /// </summary>
    protected bool OpenConnection( bool withTrans ) {
      // returns true if connection had to be opened, otherwise false.
      bool local = false;

      if( phdAdo.State != ConnectionState.Open ) {
        local = true;
        phdAdo.openConnection();
        if( withTrans ) {
          phdAdo.BeginTransaction();
        }
      }
      return local;
    }

    /// <summary>
    /// Pass the flag OpenConnection returned and the same withTrans value; only the call that
    /// opened the connection ends the transaction and closes it.
    /// </summary>
    protected void CloseConnection( bool local, bool withTrans ) {
      if( local ) {
        if( withTrans ) {
          phdAdo.EndTransaction();
        }
        // If the connection was single use close the connection
        if( phdAdo.State != ConnectionState.Closed ) {
          phdAdo.closeConnection();
        }
      }
    }

    /// <summary>
    /// Empty here. AddChildCase and AddBaseCase call it for RiskTree rows, so an override runs at
    /// those points.
    /// </summary>
    public virtual void SetPercentages( DataRow dr, bool fromDisplay ) {
      // Does nothing.
    }

    public virtual void SetPercentages( int index, bool fromDisplay ) {
      // Does nothing.
    }
  }
}
