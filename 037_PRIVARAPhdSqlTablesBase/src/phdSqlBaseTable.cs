/*
 * Generic base for a table class that loads rows of one element type into a phdBaseListCl through
 * a data-access object and exposes that list as WorkList. Derived classes supply the SQL and the
 * mapping: they build SqlStr from baseSelect, a where clause made with addFieldToWhereClause, and
 * an order by, then call BaseExecuteReader. Its ReadTable calls their fillWorkStruct for each row
 * and adds workStruct to the target list. Methods that open a connection close it only if they
 * opened it, so they can run inside a caller's open connection or transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.EventManager;


namespace PRIVARA.PhdSql.Tables.Base
{
    public class phdSqlBaseTable<t> :  IGetAll<t>
    {

        protected PhdEventMgrCl evMgr;

        //A list wide event.
        public ListEventHandler<t> ListAddedEvent;
        public ListEventHandler<t> ListChangedEvent;
        public ListEventHandler<t> ListDeletedEvent;

        /// <summary>
        /// Filled by fillWorkStruct for each row read, then added to the list by ReadTable.
        /// </summary>
        protected t workStruct;
        protected phdBaseListCl<t> workList;

        private phdSqlCodeTable  phdSqlCode;

        protected IPhdAdo phdAdoClass;

        private String  classLabel = null;
        private int lastAutoInc;   // When insert, the last auto incremented id.

        private String defaultOrderBy = null;
        public String pkDefaultOrderBy = null;
        

    
        public String DalLabel { get; protected set; }

        public String baseSelect { get; protected set; }
        public String defaultWhere { get; protected set; }
        public String defaultRange { get; protected set; }

        public string InsertRowsSql { get; protected set; }

        public string UpdateRowsSql { get; protected set; }

        public string DeleteRowsSql { get; protected set; }

        public bool WithChildren { get; set; }

        public Boolean NoInUseCheck { get; set; }
        public int TableId { get; protected set; }

        public string TableName { get; protected set; }

        public string TableTypeName { get; protected set; }

        protected String SqlStr { get; set; }

        public String DefaultOrderBy
        {
            // A non-empty TempOrderBy overrides the stored clause; TempOrderBy Name gives order by
            // Name with a leading space, ready to append to a select.
            get
            {
                //A cascading temp orderby
                if (TempOrderBy == String.Empty)
                    return defaultOrderBy;
                else
                    return " order by " + TempOrderBy;
            }
            set
            { defaultOrderBy = value; }
        }

        public String PkDefaultOrderBy
        {
            get
            {
                //A cascading temp orderby
                if (TempOrderBy == String.Empty)
                    return pkDefaultOrderBy;
                else
                    return " order by " + TempOrderBy;
            }
            set
            { pkDefaultOrderBy = value; }
        }

        public string TempOrderBy { get; protected set; }

        public Boolean AddEventsOff
        {
            get { return workList.AddEventsOff;  }
            set { workList.AddEventsOff =value; }
        }

        public Boolean DeleteEventsOff 
        {
            get { return workList.DeleteEventsOff; }
            set { workList.DeleteEventsOff = value; }
        }

        public Boolean ChangeEventsOff 
        {
            get { return workList.ChangeEventsOff; }
            set { workList.ChangeEventsOff = value; }
        }

        public string ClassLabel
        { 
            get { return classLabel; }
            set { classLabel = value;} 
        }
  

        // Number of elements in the collection.
        public int Count
        {
            get { return workList.Count; }
        }

        public IPhdAdo PhdAdoClass
        {
            get { return phdAdoClass; }
            set { phdAdoClass = value; }
        }

        //List of elements.
        public phdBaseListCl<t> WorkList
        {
            get { return workList; }
        }


        public int LastAutoInc
        {
            get { return lastAutoInc; }
            protected set { lastAutoInc = value; }
        }

        public phdSqlCodeTable PhdSqlCode
        {
            get { return phdSqlCode; }
        }
      
        public phdSqlBaseTable()
        {
            // The default constructor names its data-access object after the full type name of t.
            classLabel = typeof(t).FullName;

            setupObjects();

            TempOrderBy = string.Empty;
            DalLabel = string.Empty;

        }

        public phdSqlBaseTable(string dalLabel)
        {
            setupObjects(dalLabel);
            TempOrderBy = string.Empty;
            DalLabel = dalLabel;
        }

        /// <summary>
        /// When no data-access object exists yet under dalLabel, one is created from a copy of the
        /// default connection settings in which only the database label is replaced by dbLabel.
        /// </summary>
        public phdSqlBaseTable(string dalLabel, string dbLabel)
        {
            if (!phdSqlDalCl.HasDalBeenCreated(dalLabel))
            {
                PRIVARA.Constants.PhdSqlConnStrCl currConnStr = phdSqlDalCl.GetDefaultConnStr();

                PRIVARA.Constants.PhdSqlConnStrCl newConnStr = new PRIVARA.Constants.PhdSqlConnStrCl();
                newConnStr.AsyncConnection = currConnStr.AsyncConnection;
                newConnStr.DataBaseLabel = dbLabel;
                newConnStr.IntegratedSecurity = currConnStr.IntegratedSecurity;
                newConnStr.MarsEnabled = currConnStr.MarsEnabled;
                newConnStr.PassW = currConnStr.PassW;
                newConnStr.SrvLabel = currConnStr.SrvLabel;
                newConnStr.UserName = currConnStr.UserName;

                phdSqlDalCl.CreatePhdSqlDal(dalLabel, newConnStr);
            }

            setupObjects(dalLabel);

            TempOrderBy = string.Empty;
            DalLabel = dalLabel;

        }

        /// <summary>
        /// Finalization removes this table's data-access object from the list kept by phdSqlDalCl.
        /// </summary>
        ~phdSqlBaseTable()
        {
            if (phdAdoClass != null)
                phdSqlDalCl.RemoveFromList(phdAdoClass.adoId);
        }

        /// <summary>
        /// Returns true only when this call opened the connection; pass that value to CloseConn so
        /// a connection opened by a caller stays open. A transaction is begun only together with a
        /// newly opened connection.
        /// </summary>
        protected Boolean OpenConn(Boolean withTrans = false)
        {
            Boolean opened = false;
                if (PhdAdoClass.State != ConnectionState.Open)
                {
                    PhdAdoClass.openConnection();
                    if (withTrans)
                        PhdAdoClass.BeginTransaction();

                    opened = true;
                }

            return opened;
        }

        protected void CloseConn(Boolean opened, Boolean withTrans = false)
        {
            
            // Nothing happens unless opened is true, so passing the false returned by OpenConn
            // leaves the caller's connection untouched.
            if (opened )
                if (PhdAdoClass.State != ConnectionState.Closed)
                {
                    if (withTrans)
                       PhdAdoClass.EndTransaction();
                    PhdAdoClass.closeConnection();
                }
       }

        //Must be using in a derived class with more information in idToFind
        public   virtual phdBaseListCl<t> getByPk(t struc)
        {
            throw new NotImplementedException("Call to getByPk (structure param), you must implement this method in a derived class.");
        }

        public   virtual phdBaseListCl<t> getAll()
        {
            throw new NotImplementedException("Call to getAll, you must override this method in a derived class.");
        }

        public virtual phdBaseListCl<t> getByPk(t startId, t endId)
        {
            throw new NotImplementedException("Call to getByRange, you must implement this method in a derived class.");
        }

        public virtual phdBaseListCl<t> getByCluster(t struc)
        {
            throw new NotImplementedException("Call to getByIndex, you must implement this method in a derived class.");
        }
        public virtual phdBaseListCl<t> getByCluster(t struc, t endStruc)
        {
            throw new NotImplementedException("Call to getByIndex, you must implement this method in a derived class.");
        }

        public virtual phdBaseListCl<t> getByLabel(t struc)
        {
            throw new NotImplementedException("Call to getByLabel, you must implement this method in a derived class.");
        }

        protected Boolean LabelExists(string lbl, string sqlCode)
        {
            Boolean weOpenedIt = false;

            // Both arguments are required; the label is passed as the input parameter inLabel,
            // which sqlCode is expected to use.
            if (lbl == null || lbl == String.Empty)
                throw new Exception("Missing Label in the call to Label Exists.");

            if (sqlCode == null || sqlCode == String.Empty)
                throw new Exception("Missing Sql Statement in the call to Label Exists.");

            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<String>("inLabel", lbl);
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = sqlCode;
            try
            {
               if (PhdAdoClass.State != ConnectionState.Open)
                {
                   PhdAdoClass.openConnection();
                    weOpenedIt = true;
                }

               PhdAdoClass.ExecuteReader();
               // Returns true when the query yields at least one row, which the caller reads as
               // the label existing.
               return PhdAdoClass.Read();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to test for the request Label " + lbl + ".", ex);
            }
            finally
            {
                // The reader is always closed here; the connection is closed only when this
                // method opened it.
                PhdAdoClass.CloseReader();
                if (weOpenedIt)
                   if (PhdAdoClass.State != ConnectionState.Closed)
                        PhdAdoClass.closeConnection();
            }
        }
  

       // Must be using in a derived class with more information in struc
        public virtual t  setById(t struc)
        {
            throw new NotImplementedException("Call to setById, you must implement this method in a derived class.");
         }

        // Must be using in a derived class with more information in struc
        public virtual t setById(t struc, IPhdAdo ado)
        {
            // Runs setById on another connection and then restores the original one, even if
            // setById throws.
            IPhdAdo save = PhdAdoClass;
            PhdAdoClass = ado;
            try
            {
                return setById(struc);
            }
            finally
            {
                PhdAdoClass = save;
            }
        }

        public virtual void setAll(IPhdAdo ado)
        {
            // Same swap-and-restore as setById with a connection: setAll runs on ado, and the
            // previous data-access object comes back afterwards even if setAll throws.
            IPhdAdo save = PhdAdoClass;
            PhdAdoClass = ado;
            try
            {
                setAll();
            }
            finally
            {
                PhdAdoClass = save;
            }
        }        
        
        
        //Must be implemented in a derived class if needed
        public virtual void setAll()
        {
            throw new NotImplementedException("Call to setAll, you must implement this method in a derived class.");
        }

        public virtual t findByLabel(t idToFind)
        {
            throw new NotImplementedException("Call to findByLabel, you must implement this method in a derived class.");
        }

        protected virtual void fillWorkStruct()
        {
            throw new NotImplementedException("Call to fillWorkStruct, you must implement this method in a derived class.");
        }

        /// <summary>
        /// Empties WorkList, which for most element types also empties its deleted list, then
        /// clears the deleted list explicitly and resets ListDirty.
        /// </summary>
        public virtual void  Clear()
        {
                workList.Clear();
                workList.DeletedList.Clear();
                workList.ListDirty = false;
        }


        public virtual void  ClearAll()
        {
                Clear();
                workList.DeletedList.Clear();
        }
      

        public  virtual void BaseExecuteReader( phdBaseListCl<t> currList)
        {
            Boolean weOpenedConnection = false;
            // Add events are turned off while rows are read and the previous setting is restored
            // in finally. The reader is always closed, but the connection only when it was opened
            // here. SqlStr must be set beforehand.
            Boolean eventsWereOff = AddEventsOff;


            if (PhdAdoClass.State != ConnectionState.Open)
            {
                PhdAdoClass.openConnection();
                weOpenedConnection = true;
            }

            AddEventsOff = true;
            try
            {
                PhdAdoClass.ExecuteReader(SqlStr);
                ReadTable(currList);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                AddEventsOff = eventsWereOff;
                phdAdoClass.CloseReader();
                if (weOpenedConnection)
                    PhdAdoClass.closeConnection();
            }
        }


        protected void MergeLists(phdBaseListCl<t> newList)
        {
            int ndx;
            Boolean weAddedAnItem = false;

            // If WorkList is empty, it is replaced by newList itself, so the two names then refer
            // to one list.
            if (workList.Count <= 0)
            {
                workList = newList;
                return;
            }

            for (int i = 0; i < newList.Count; i++)
            {
                //capture where in the list is this item located.
                ndx = workList.BinarySearch(newList[i]);
                // Matches are found with the default comparer, so WorkList must be sorted by it.
                // New elements are appended without events; matched ones are overwritten through
                // the indexer, which raises a change event unless change events are off.
                if (ndx < 0)
                {
                    weAddedAnItem = true;
                    workList.AddFromRead(newList[i]);
                }
                else
                   workList[ndx] = newList[i];
            }
            // Sorting after appends restores order. With WorkList 1, 3 and newList 2, 3, the list
            // reads 1, 3, 2 after the loop (2 appended, 3 overwritten in place) and 1, 2, 3 after
            // the sort.
            if (weAddedAnItem)
                workList.Sort();

        }



        internal void MergeCaseLists(phdBaseListCl<t> newList)
        {
            int ndx;
            Boolean weAddedAnItem = false;

            // Returns at once when newList is the same list object as WorkList, since merging a
            // list into itself would only overwrite each element with itself.
            if (workList.Equals(newList))
                return;


            if (workList.Count < 0)
            {
                workList = newList;
                return;
            }

            for (int i = 0; i < newList.Count; i++)
            {
                //capture where in the list is this item located.
                ndx = workList.BinarySearch(newList[i]);
                if (ndx < 0)
                {
                    weAddedAnItem = true;
                    workList.AddFromRead(newList[i]);
                }
                else
                   workList[ndx] = newList[i];
            }
            if (weAddedAnItem)
                workList.Sort();

        }

        protected void buildPkSelectStatement(string pkWhere)
        {
           
            // With no where text the statement is baseSelect followed by PkDefaultOrderBy;
            // otherwise where and the text go between them, for example baseSelect plus where Id =
            // @InId plus the order by.
            if (pkWhere == null || pkWhere.Length <= 0  )
            {
                SqlStr = baseSelect + PkDefaultOrderBy;
                return;
            }
            else
                SqlStr = baseSelect + " where " + pkWhere + PkDefaultOrderBy; ;
       }

        protected void buildClusterSelectStatement(string clusterWhere)
        {

            // Same shape as buildPkSelectStatement, but it ends with DefaultOrderBy.
            if (clusterWhere == null || clusterWhere.Length <= 0)
            {
                SqlStr = baseSelect + DefaultOrderBy;
                return;
            }
            else
                SqlStr = baseSelect + " where " + clusterWhere + DefaultOrderBy; ;
        }

        protected virtual void  addFieldToWhereClause<j>(string label, StringBuilder   sb, j fkValue)
        {
            // Clauses are joined with and. A first call with label Id on an empty builder writes
            // Id = @InId and registers parameter InId; a second call with Name appends and Name =
            // @InName.
            if (sb.Length > 0)
               sb.Append(" and ");
            sb.Append(label + " = " + "@In" + label);
            PhdAdoClass.AddInputParameter<j>("In" + label, fkValue);
        }

        protected virtual void addFieldToWhereClause<j>(string label, StringBuilder   sb, j fkValue, string tAlias)
        {
            if (sb.Length > 0)
               sb.Append(" and ");

            // tAlias goes in front of the column name only; for example, t. gives t.Id = @InId,
            // while the parameter name stays InId.
            sb.Append(tAlias + label + " = " + "@In" + label);
            PhdAdoClass.AddInputParameter<j>("In" + label, fkValue);
        }

        protected virtual void addFieldToWhereClause<j>(string label, StringBuilder   sb, j fkValue, string cond, string IdStr)
        {
            if (sb.Length > 0)
               sb.Append(" and ");

            // cond is inserted as given between the column and the parameter, and IdStr prefixes
            // the parameter name, so one column can appear twice. Label Id, cond >= and IdStr
            // Start give Id>= @StartId, plus any spaces cond carries, with parameter StartId.
            sb.Append(label + cond + " @" + IdStr + label);
            PhdAdoClass.AddInputParameter<j>(IdStr + label, fkValue);
        }


        
        //A search on an index. Assumes no duplicates in Workist
        protected virtual int findById(t idToFind, IComparer<t> IComp)
        {
            int ndx;

            // Returns -1 for an empty WorkList, otherwise the BinarySearch result, which is
            // negative when the element is absent; WorkList must be sorted by IComp.
            if (workList.Count <= 0)
                ndx = -1;
            else
                ndx = workList.BinarySearch(idToFind, IComp);

           return ndx;
        }

        protected virtual void  ReadTable()
        {          
            //An active connection and sql statement are prerequisites.
            while (PhdAdoClass.Read())
            {
                // This overload only fills workStruct row by row; nothing is kept past the last
                // row unless fillWorkStruct stores it elsewhere.
                fillWorkStruct();
            }
        }

        protected virtual void ReadTable(phdBaseListCl<t> currList)
        {
            //An active connection and sql statement are prerequisites.
            while (PhdAdoClass.Read())
            {
                fillWorkStruct();
                // AddFromRead adds without events and still enforces NoDuplicates on the target
                // list.
                currList.AddFromRead(workStruct);
            }
        }

        //Protected
        protected virtual void LoadChild() { }

        protected virtual void ListAddEventHandler(object sender, t data)
        {
            // With add events off the call is ignored; otherwise a derived class must override it.
            if (AddEventsOff == false)
                throw new NotImplementedException("Call to a List Add Event that has not been implemented in the derived class.");
        }
        protected virtual void ListChangeEventHandler(object sender, t data)
        {
            throw new NotImplementedException("Call to a List Change Event that has not been implemented in the derived class.");
        }
        protected virtual void ListDeleteEventHandler(object sender, t data)
        {
            throw new NotImplementedException("Call to a List Delete Event that has not been implemented in the derived class.");
        }

        protected void createDataTable(string tableName)
        {
            PhdAdoClass.createDataTable(tableName);
            // The type name is the table name with Type appended, so X gives XType.
            TableTypeName = tableName + "Type";
        }

        protected void buildTableSchema(string colLabel, string colType) 
        {
            PhdAdoClass.buildTableSchema(colLabel, colType);
        }

        protected void buildTableSchema(string colLabel, string colType,Boolean autoInc)
        {
            PhdAdoClass.buildTableSchema(colLabel, colType, autoInc);
        }

        protected void buildTableSchema(string colLabel, string colType, ref DataTable dt)
        {
            PhdAdoClass.buildTableSchema(colLabel, colType, ref dt);
        }

        protected int addRowToTable( object[] obj, int autoColNumber ) 
        {  
            int value = 0;

            DataRow row = PhdAdoClass.WorkTable.NewRow();
            for (int i =0; i < obj.Length; i ++)
            {
                // Only the column at autoColNumber gets a placeholder id: the negative of one more
                // than the rows already in the table, so rows get -1, -2, -3 in order. That value
                // is returned; with no column at autoColNumber, for example -1, the return is 0.
                if (autoColNumber == i)
                {
                    value = ( PhdAdoClass.WorkTable.Rows.Count+1)* -1;
                    row[i] = value;
                }
                else
                   row[i] = obj[i];

            }

            PhdAdoClass.WorkTable.Rows.Add(row); 

            return value;
        }

        ///<summary>
        ///override
        ///Adds the row to the given table instead of the work table.
        /// </summary>  
        protected int addRowToTable(object[] obj, int autoColNumber, ref DataTable dt) 
        {  
            DataRow row;

            int value =0;


            row = dt.NewRow();
            for (int i =0; i < obj.Length; i ++)
            {
                if (autoColNumber == i)
                {
                    // Same numbering as the overload above, counted on the rows of dt.
                    value = (dt.Rows.Count+1)* -1;
                    row[i] = value ;
                }
                else
                   row[i] = obj[i];

            }

            dt.Rows.Add(row);
            return value;
        }

         ///<summary>
        ///override
        ///Expl: no new iId is created in this method
        ///      assigned by InsertRows of another method
        /// </summary>  
        protected void addRowToTable(object[] obj) 
        {  
                DataRow row;
                row = PhdAdoClass.WorkTable.NewRow();

                // Values are placed by position into the work table's columns, with no placeholder
                // id.
                for (int i = 0; i < obj.Length; i ++)
                    row[i] = obj[i];

                PhdAdoClass.WorkTable.Rows.Add(row); 

        }

        private void setupObjects()
        {
            // ClassLabel names the new data-access object. The work list, event manager and SQL
            // code table are created before setupListEvents so an override can use them.
            PhdAdoClass = phdSqlDalCl.CreatePhdSqlDal(true, ClassLabel);
            workList = new phdBaseListCl<t>();
            evMgr = PhdEventMgrCl.EventManager;
            phdSqlCode = new phdSqlCodeTable();

            WithChildren = false;  //assume we are no doing a full get all.

            setupListEvents();
        }

        private void setupObjects(string dalLabel)
        {
             
            try
            {
                PhdAdoClass = phdSqlDalCl.CreatePhdSqlDal(dalLabel, ClassLabel);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            WithChildren = false;  //assume we are no doing a full get all.
            workList = new phdBaseListCl<t>();
            evMgr = PhdEventMgrCl.EventManager;
            phdSqlCode = new phdSqlCodeTable();              

            setupListEvents();
        }

        /// <summary>
        /// Hook for derived classes, run from every constructor after workList exists. Because it
        /// runs during base construction, a derived override runs before the derived constructor's
        /// own body.
        /// </summary>
        protected virtual void setupListEvents()
        {

        }
  
    }
}
