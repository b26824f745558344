/*
 * Loads and saves model projection segments for graphing. A load calls one stored procedure that
 * returns two result sets: segment rows go into WorkList, and scheduled-segment rows are attached
 * by a control-break pass to the SchedSegList of their parent segment. A save goes the other way
 * through three table classes: it writes the projection header, then the segment under the
 * header's new id, then each scheduled segment under the segment's new id. Add, change and delete
 * events for the list go out through the event manager, and a list class at the end fires the same
 * events from its own handlers.
 */
using System;
using System.Data;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.PhdSql.Tables {
public class GraphSegmentInfoClass : phdSqlBaseTable<GraphSegmentInfoStruc> {
    /// <summary>
    /// Holds the segment table schema built in buildTableSchema, kept apart from the table made by
    /// createDataTable.
    /// </summary>
    private DataTable ModelProjSegmentTable;
    /// <summary>
    /// Shared instance, built once through the parameterless constructor.
    /// </summary>
    private static readonly GraphSegmentInfoClass instance = new GraphSegmentInfoClass();
    public static GraphSegmentInfoClass GraphSegmentInfoClassInstance {
        get {
            return instance;
        }
    }
    /// <summary>
    /// Returns a new instance bound to the given dalLabel instead of the shared one; each call
    /// makes another object.
    /// </summary>
    public static GraphSegmentInfoClass GraphSegmentInfoClassNewInstance(string dalLabel) {
        return new GraphSegmentInfoClass(dalLabel);
    }

    /// <summary>
    /// Both constructors run SetupSqlStatements, so the stored procedure name and the schemas are
    /// set before getById or a save can run.
    /// </summary>
    internal GraphSegmentInfoClass() {
        SetupSqlStatements();

    }

    internal GraphSegmentInfoClass(string dalLabel)
        : base(dalLabel) {
        SetupSqlStatements();

    }

    // Overloaded methods of GetBy
    public virtual phdBaseListCl<GraphSegmentInfoStruc> getById(GraphSegmentInfoStruc struc) {
        // Records whether this call opened the connection, so that finally closes only a
        // connection it opened and leaves a caller's open connection as it was.
        bool internalBlockOpen = 

          false;
        phdBaseListCl<GraphSegmentInfoStruc> qlist = 
          new phdBaseListCl<GraphSegmentInfoStruc>();


        // Parameters and WorkList are cleared first, so neither an earlier call's parameter nor
        // its rows carry into this read.
        PhdAdoClass.clearParameters();
        WorkList.Clear();
        // Only ModelProjectionId is taken from struc; its other fields play no part in the query.
        PhdAdoClass.AddInputParameter("inModelProjectionId", struc.ModelProjectionId);

        PhdAdoClass.CmdText = baseSelect;
        PhdAdoClass.CmdType = CommandType.StoredProcedure;
        try {
            if (PhdAdoClass.State != ConnectionState.Open) {
                PhdAdoClass.openConnection();
                internalBlockOpen = true;
            } else {
                internalBlockOpen = false;
            }
            PhdAdoClass.ExecuteReader();
            ReadTable();

        } catch (PhdDbException phdDbEx) {
            // Only PhdDbException is caught, and it is rethrown as a new one that carries only the
            // message; other exceptions pass through unchanged, and finally still runs.
            throw new PhdDbException(phdDbEx.Message);
            
        } finally {
            if (internalBlockOpen) {
                PhdAdoClass.closeConnection();
            }
        }

        // Copies the rows read into a new list object, so the caller gets a list of its own rather
        // than the working list.
        for (int exNdx = 0; exNdx < workList.Count; exNdx++) {
            qlist.AddFromRead(workList[exNdx]);
             		}
		return qlist;
	}

    /// <summary>
    /// Builds a cleared struct with only the key set, which is all getById reads from its argument.
    /// </summary>
    public virtual GraphSegmentInfoStruc primePkFields(int inModelProjectionId) {
        GraphSegmentInfoStruc tStruc = new GraphSegmentInfoStruc();
        tStruc.Clear();

        tStruc.ModelProjectionId = inModelProjectionId;
        return tStruc;
    }

    // Overloaded methods for saving a record to the database
    public override GraphSegmentInfoStruc setById(GraphSegmentInfoStruc struc) {
        // The struct returned at the end is this one as constructed, with no saved values or new
        // ids set in it.
        GraphSegmentInfoStruc qStruc = new GraphSegmentInfoStruc();


        ModelProjectionClass modelProjClass = ModelProjectionClass.ModelProjectionClassInstance;
        int LastSegmentNdx;
        int newSchedNdx;

        ModelProjSegmentStruc newModelSeg = new ModelProjSegmentStruc();
        ModelProjSegmentClass newModelSegClass = ModelProjSegmentClass.ModelProjSegmentClassInstance;
        ModelProjectionStruc modelProjStruc = new ModelProjectionStruc();

        ModelProjSchedSegmentStruc newSchedStruc = new ModelProjSchedSegmentStruc();
        ModelProjSchedSegmentClass newSchedSegClass = ModelProjSchedSegmentClass.ModelProjSchedSegmentClassInstance;

		// set the Model projection header
        modelProjStruc.ModelProjectionId = struc.ModelProjectionId;
        modelProjStruc.CumXProductId = struc.CumXProductId;
        modelProjStruc.IsPublished = struc.IsPublished;
        modelProjStruc.Status = struc.Status; 
 
        modelProjStruc.Label = struc.Label;
        modelProjStruc.StartDate.LinkDate = struc.SegmentDate;
        modelProjStruc.BeginCum = struc.BegCum;
        // The header is saved first because the segment row needs its id, which is read from
        // LastAutoInc right after the save.
        modelProjClass.setById(modelProjStruc);

        LastSegmentNdx = modelProjClass.LastAutoInc; // Get the single projection header id
        // set the segment
        newModelSeg.ModelProjSegmentId = 0;
        // Links the segment to the header id just created, not to struc.ModelProjectionId.
        newModelSeg.ModelProjectionId = LastSegmentNdx;
        newModelSeg.Segment = struc.SegNdx;
        newModelSeg.ProjectionType = (int)struc.TypeCurve;
        // The length is stored as the seconds from SegmentDate to SegmentEnd; on read the length is
        // added to SegmentDate as a count of seconds.
        newModelSeg.SegmentLength = (Int64)(struc.SegmentEnd - struc.SegmentDate).TotalSeconds;
        newModelSeg.Qi = struc.Q_Beg;
        newModelSeg.Qf = struc.Q_End;
        newModelSeg.Decline = struc.Decline;
        newModelSeg.BFactor = struc.BFactor;
        newModelSeg.SegmentCum = struc.EndCum;
        newModelSeg.DMin = struc.DeclMin;
        newModelSeg.SolveFor = struc.SolveFor;
        newModelSeg.Status = struc.Status;
        
        newModelSegClass.setById(newModelSeg);

        // The segment id for the scheduled rows is read the same way, right after the segment
        // save.
        newSchedNdx = newModelSegClass.LastAutoInc;
        // Set the scheduled Segments
        for (int ndx = 0; ndx < struc.SchedSegList.Count; ndx++) {
            // Fill
            newSchedStruc.Clear(); 
            // newSchedStruc is reused for each row, so the Clear above resets it before each fill;
            // MonthOffset and ProductValue are saved as they stand in SchedSegList.
            newSchedStruc.ModelProjSegmentId = newSchedNdx;
            newSchedStruc.ModelProjSchedSegmentId = 0;
            newSchedStruc.MonthOffset = struc.SchedSegList[ndx].MonthOffset;
            newSchedStruc.ProductValue = struc.SchedSegList[ndx].ProductValue;
            newSchedStruc.Status = struc.SchedSegList[ndx].Status;

            // Save values
            newSchedSegClass.setById(newSchedStruc); 
        }

        return qStruc;
    }

    /// <summary>
    /// Saves every WorkList entry through setById in list order, whatever its Status, so each entry
    /// goes through the full header, segment and scheduled-row save.
    /// </summary>
    public override void setAll() {
        
		for (int ndx = 0; ndx < WorkList.Count; ndx++) {
            setById(WorkList[ndx]);
        }
    }
    /// <summary>
    /// baseSelect is the stored procedure that getById runs as CommandType.StoredProcedure; TableId
    /// and TableName identify this table to the base class.
    /// </summary>
    private void SetupSqlStatements() {
        base.TableId = 1;
        base.TableName = "GraphSegmentInfo";
        baseSelect = "dbo.load_ModelSegmentInfo";
        DefaultOrderBy = string.Empty;
        PkDefaultOrderBy = string.Empty;
        defaultWhere = "";
        defaultRange = "";
        buildTableSchema(); // Overloaded method
    }

    /// <summary>
    /// The first result set must hold segment rows and the second scheduled rows. All segment rows
    /// are read before moving on, because each scheduled row looks up its parent in WorkList.
    /// </summary>
    protected override void ReadTable() {        
		while (PhdAdoClass.Read()) {
            fillWorkStruct();
            WorkList.AddFromRead(workStruct);

		}
        
		//Moving to the next resultset (This is where Sched Segment will be read)
        PhdAdoClass.NextResultSet();
        readSchedSegment();
    }

    private void readSchedSegment() {
        GraphSchedSegmentInfoStruc readSchedStruc = null;
        int ndx = 0;
        int lastProjSegId = 0;
        int lastSegment = 0;

        // The first row is filled twice: first with index 0 just to read its keys, then with the
        // parent found from those keys, since its production date and value depend on that parent.
        bool dataRead = PhdAdoClass.Read();
        if (dataRead) {
            readSchedStruc = fillSchedSegment(ndx);
            ndx = CtrlBreakSchedSeg(readSchedStruc);
            readSchedStruc = fillSchedSegment(ndx);
            lastProjSegId = readSchedStruc.ProjectionSegId;
            lastSegment = readSchedStruc.Segment;
        }
        while (dataRead) {
            // A change in ProjectionSegId or Segment from the previous row starts a new group, so
            // the parent is looked up again and the row is refilled from it. Example: rows keyed
            // (5,1), (5,1), (7,2) need one lookup for the first two rows and a second for the
            // third. Rows that share a key need not be adjacent, since each change leads to a new
            // lookup.
            if (lastProjSegId != readSchedStruc.ProjectionSegId || lastSegment != readSchedStruc.Segment) {
                ndx = CtrlBreakSchedSeg(readSchedStruc);
                readSchedStruc = fillSchedSegment(ndx);
            }
            WorkList[ndx].SchedSegList.AddFromRead(readSchedStruc);
            lastProjSegId = readSchedStruc.ProjectionSegId;
            lastSegment = readSchedStruc.Segment;
            dataRead = PhdAdoClass.Read();
            if (dataRead) {
                // The parent index passed here is the one for the previous row; when the row just
                // read starts a new group it is filled again once its own parent is found.
                readSchedStruc = fillSchedSegment(ndx);
            }
        }
    }

    /// <summary>
    /// Returns the WorkList index of the row's parent and makes sure that parent has a list to add
    /// to; fillWorkStruct already gives each row it reads an empty list, so the null case only
    /// covers entries added some other way.
    /// </summary>
    private int CtrlBreakSchedSeg(GraphSchedSegmentInfoStruc schedStruc) {
        GraphSegmentInfoStruc struc;
        int wlNdx = 0;

        wlNdx = findParentIndex(schedStruc);
        struc = WorkList[wlNdx];
        
        if (struc.SchedSegList == null) {
            struc.SchedSegList = new phdBaseListCl<GraphSchedSegmentInfoStruc>();
        }

        WorkList[wlNdx] = struc;
        return wlNdx;
    }

    /// <summary>
    /// Builds a probe from the projection id, the segment number and the Proj_ProjSched type, then
    /// binary searches WorkList for it. The match depends on how GraphSegmentInfoStruc compares on
    /// these fields, and as with any binary search, WorkList must already be in that order.
    /// </summary>
    private int findParentIndex(GraphSchedSegmentInfoStruc struc) {
        GraphSegmentInfoStruc sstruc = new GraphSegmentInfoStruc();
        sstruc.ModelProjectionId = struc.ProjectionId;
        sstruc.SegNdx = struc.Segment;
        sstruc.TypeCurve = Projection_TypesEnum.Proj_ProjSched;

        int lookupNdx = WorkList.BinarySearch(sstruc);
        // A negative index means no parent row was found, and the plain Exception thrown here ends
        // the whole read in getById.
        if (lookupNdx < 0) {
            throw new Exception("Invalid lookup for a Scheduled Segment Record.");
        }
        return lookupNdx;
    }

    protected override void fillWorkStruct() {
       
        // Column ordinals are fixed, so the first result set must return these 21 columns in this
        // order.
        workStruct.SegNdx = PhdAdoClass.GetInt32(0);
        workStruct.Label = PhdAdoClass.GetString(1);
        workStruct.IsPublished = PhdAdoClass.GetBoolean(2);
        workStruct.CumXProductId = PhdAdoClass.GetInt32(3);
        workStruct.TypeCurve = (Common.Projection_TypesEnum)PhdAdoClass.GetInt32(4);
        
        workStruct.SegmentDate = PhdAdoClass.GetDateTime(5);
        Int64 longTime = PhdAdoClass.GetInt64(6);
        // Column 6 holds the length in whole seconds. Example: a SegmentDate at midnight with 3600
        // gives a SegmentEnd of 01:00; setById writes the same span back and drops any fraction of
        // a second through its Int64 cast.
        workStruct.SegmentEnd = workStruct.SegmentDate.AddSeconds(longTime);
        workStruct.Q_Beg = PhdAdoClass.GetDouble(7);
        workStruct.Q_End = PhdAdoClass.GetDouble(8);
        workStruct.Decline = PhdAdoClass.GetDouble(9);
        workStruct.DeclMin = PhdAdoClass.GetDouble(10);
        workStruct.BegCum = PhdAdoClass.GetDouble(11);

        workStruct.EndCum = PhdAdoClass.GetDouble(12);
        workStruct.BFactor = PhdAdoClass.GetDouble(13);
        workStruct.SegAi = PhdAdoClass.GetDouble(14);
        workStruct.DMinDate = PhdAdoClass.GetDateTime(15);

        workStruct.SegDMinAi = PhdAdoClass.GetDouble(16);
        workStruct.SegDMinQi = PhdAdoClass.GetDouble(17);
        workStruct.SolveFor = PhdAdoClass.GetInt32(18);
        workStruct.ModelProjectionId = PhdAdoClass.GetInt32(19);
        workStruct.SegId = PhdAdoClass.GetInt32(20);

        // Each row read gets its own empty list for readSchedSegment to fill, and Clean status
        // marks it as matching the database.
        workStruct.SchedSegList = new phdBaseListCl<GraphSchedSegmentInfoStruc>();
        workStruct.Status = RecordStatus.Clean;
    }

    /// <summary>
    /// Reads the six columns of a scheduled row and derives two values from the parent at ndx:
    /// ProdDate is the parent's SegmentDate plus MonthOffset months, and ProductValue is the stored
    /// value added to the parent's Q_Beg. Example: Q_Beg 120, stored value 8 and offset 3 give 128,
    /// three months after SegmentDate.
    /// </summary>
    private GraphSchedSegmentInfoStruc fillSchedSegment(int ndx) {
        GraphSchedSegmentInfoStruc struc = new GraphSchedSegmentInfoStruc();

        struc.ProjectionSegId = PhdAdoClass.GetInt32(0);
        struc.SchedSegId = PhdAdoClass.GetInt32(1);

        struc.MonthOffset = PhdAdoClass.GetInt32(2);
        struc.ProductValue = PhdAdoClass.GetDouble(3);
        struc.ProjectionId = PhdAdoClass.GetInt32(4);
        struc.Segment = PhdAdoClass.GetInt32(5);

        struc.ProdDate = WorkList[ndx].SegmentDate.AddMonths(struc.MonthOffset);
        struc.ProductValue = WorkList[ndx].Q_Beg + struc.ProductValue;
        struc.Status = RecordStatus.Clean;

        return struc;
    }


    /// <summary>
    /// Builds two schemas: one through createDataTable for ModelProjection, and one held in
    /// ModelProjSegmentTable under the IUD_ModelProjSegmentType name. Each ends with a RowAction
    /// int column, and the column names are the strings given here, "Protection" and "EndCum"
    /// included, not the struct's field names.
    /// </summary>
    protected void buildTableSchema() {
        // This will be used to setup the insert/update/deletes.
        createDataTable("ModelProjection");
        buildTableSchema("ModelProjectionId" ,"int");
        buildTableSchema("CumXProductId", "int");
        buildTableSchema("Protection", "int");
        buildTableSchema("Label", "string");
        buildTableSchema("SegmentDate", "date");
        buildTableSchema("BeginCum" , "float");
        buildTableSchema("RowAction", "int");

        ModelProjSegmentTable = new DataTable("IUD_ModelProjSegmentType");
        buildTableSchema("ModelProjSegmentId" , "int" , ref ModelProjSegmentTable);		
        buildTableSchema("ModelProjectionId" , "int" , ref ModelProjSegmentTable);
        buildTableSchema("Segment" , "int" , ref ModelProjSegmentTable);
        buildTableSchema("ProjectionType" , "int" , ref ModelProjSegmentTable);
        buildTableSchema("SegmentLength" , "bigint" , ref ModelProjSegmentTable);
        buildTableSchema("Qi" ,"float" , ref ModelProjSegmentTable);
        buildTableSchema("Qf" , "float" , ref ModelProjSegmentTable);
        buildTableSchema("Decline" , "float" , ref ModelProjSegmentTable);
        buildTableSchema("BFactor" , "float" , ref ModelProjSegmentTable);
        buildTableSchema("EndCum" , "float" , ref ModelProjSegmentTable);
        buildTableSchema("DMin" , "float" , ref ModelProjSegmentTable);
        buildTableSchema("SolveFor" , "int" , ref ModelProjSegmentTable);
        buildTableSchema("RowAction" , "int" , ref ModelProjSegmentTable);
    }

    /// <summary>
    /// Fires GraphSegmentInfoListAdded with this table as sender and the struct in the args,
    /// labelled "GraphSegmentInfoClass"; the change and delete handlers below follow the same
    /// pattern with their own event values.
    /// </summary>
    protected override void ListAddEventHandler(object sender, GraphSegmentInfoStruc data) {
        PhdDbEventArgs<GraphSegmentInfoStruc> evArgs =
            new PhdDbEventArgs<GraphSegmentInfoStruc>(data, "GraphSegmentInfoClass");
        evMgr.Fire(GraphSegmentInfoEnum.GraphSegmentInfoListAdded, this, evArgs);

	}

    protected override void ListChangeEventHandler(object sender, GraphSegmentInfoStruc data) {
        PhdDbEventArgs<GraphSegmentInfoStruc> evArgs =
            new PhdDbEventArgs<GraphSegmentInfoStruc>(data, "GraphSegmentInfoClass");
        evMgr.Fire(GraphSegmentInfoEnum.GraphSegmentInfoListChanged, this, evArgs);

    }

    protected override void ListDeleteEventHandler(object sender, GraphSegmentInfoStruc data) {
        PhdDbEventArgs<GraphSegmentInfoStruc> evArgs =
            new PhdDbEventArgs<GraphSegmentInfoStruc>(data, "GraphSegmentInfoClass");
        evMgr.Fire(GraphSegmentInfoEnum.GraphSegmentInfoListDeleted, this, evArgs);
    }

 } //=============

/// <summary>
/// List type whose own handlers fire the same three events, with the list as sender and the same
/// "GraphSegmentInfoClass" label; these handlers are plain protected methods, not overrides.
/// </summary>
public class xxGraphSegmentInfoListClass : phdBaseListCl<GraphSegmentInfoStruc> {
    /// <summary>
    /// Each list takes its event manager from PhdEventMgrCl.EventManager when it is created.
    /// </summary>
    private PhdEventMgrCl evMgr = PhdEventMgrCl.EventManager;
    public xxGraphSegmentInfoListClass() {
    }

    protected void ListAddEventHandler(object sender, GraphSegmentInfoStruc data) {
        PhdDbEventArgs<GraphSegmentInfoStruc> evArgs =
            new PhdDbEventArgs<GraphSegmentInfoStruc>(data, "GraphSegmentInfoClass");
        evMgr.Fire(GraphSegmentInfoEnum.GraphSegmentInfoListAdded, this, evArgs);
	}

    protected void ListChangeEventHandler(object sender, GraphSegmentInfoStruc data) {
        PhdDbEventArgs<GraphSegmentInfoStruc> evArgs =
            new PhdDbEventArgs<GraphSegmentInfoStruc>(data, "GraphSegmentInfoClass");
        evMgr.Fire(GraphSegmentInfoEnum.GraphSegmentInfoListChanged, this, evArgs);
    }

    protected void ListDeleteEventHandler(object sender, GraphSegmentInfoStruc data) {
        PhdDbEventArgs<GraphSegmentInfoStruc> evArgs =
            new PhdDbEventArgs<GraphSegmentInfoStruc>(data, "GraphSegmentInfoClass");
        evMgr.Fire(GraphSegmentInfoEnum.GraphSegmentInfoListDeleted, this, evArgs);

	}

 }//========
}
