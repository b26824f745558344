using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// Database support for the CorpProductTypes table.
    /// </summary>
    public class CorpProductTypesClass : phdSqlBaseTable<CorpProductTypesStruc>
    {
        #region Properties

        /// <summary>
        /// Reference to the class instance (singleton).
        /// </summary>
        public static CorpProductTypesClass CorpProductTypesClassInstance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Creates a new instance 
        /// </summary>
        /// <param name="dalLabel">The dal label to install</param>
        /// <returns>A new class instance</returns>
        public static CorpProductTypesClass CorpProductTypesClassNewInstance(String dalLabel)
        {
            // Each call builds a separate instance bound to the given dal label, with its own lock
            // object, so its reads are not serialized with the singleton's.
            return new CorpProductTypesClass(dalLabel);
        }
        #endregion

        #region InstanceDeclarations
        /// <summary>
        /// Internal Instance.
        /// </summary>
        static readonly CorpProductTypesClass instance = new CorpProductTypesClass();

        /// <summary>
        /// SeqGenerator.
        /// </summary>
        public SequenceGenerator seqGenerator = null;

        private Object lockObj;

        #endregion

        /// <summary>
        /// Test to see if the list has been loaded.
        /// </summary>
        /// <returns>true if the list has been loaded, false if not</returns>
        public bool hasBeenLoaded()
        {
            bool rc = false;

            // An empty list counts as not loaded, so a table with no rows is queried again on
            // every call.
            if (workList != null && workList.Count > 0)
            {
                rc = true;
            }
            return rc;
        }
        #region Constructor
        /// <summary>
        /// an internal constructor.
        /// </summary>
        internal CorpProductTypesClass()
        {
            setupSqlStatements();
            lockObj = new object();
        }

        /// <summary>
        /// constructor with dal label to bind to
        /// </summary>
        /// <param name="dalLabel">the dal label</param>
        internal CorpProductTypesClass(String dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }
        #endregion

        #region getData
        #region getAll
        /// <summary>
        /// Retrieves all rows
        /// </summary>
        /// <returns>A reference to a list of structures</returns>
        public override phdBaseListCl<CorpProductTypesStruc> getAll()
        {
            // The load happens only when the list is empty; rows already cached are returned as
            // they are, with no refresh.
            if (!hasBeenLoaded())
            {
                PrepRead();
                doTheRead();
            }
            return workList;
        }
        #endregion

        #region getByPk
        /// <summary>
        /// Retrieves a row by its primary key
        /// </summary>
        /// <param name="struc">The struc to search by</param>
        /// <returns>A reference to a list of structures</returns>
        public override phdBaseListCl<CorpProductTypesStruc> getByPk(CorpProductTypesStruc struc)
        {
            phdBaseListCl<CorpProductTypesStruc> foundList = new phdBaseListCl<CorpProductTypesStruc>();
            Int32 ndx = 0;

            if (!hasBeenLoaded())
            {
                getAll();
            }
            // This is a linear scan because the list is kept in label order, not id order. It
            // stops at the first match, so the result holds zero or one row.
            for (ndx = 0; ndx < workList.Count; ndx++)
            {
                if (workList[ndx].CorpProductTypesId == struc.CorpProductTypesId)
                {
                    foundList.Add(workList[ndx]);
                    break;
                }
            }

            return foundList;
        }
        #endregion

        #region getByLabel
        /// <summary>
        /// Retrieves a row by its labeh
        /// </summary>
        /// <param name="struc">The struc to search by</param>
        /// <returns>A reference to a list of structures</returns>
        public override phdBaseListCl<CorpProductTypesStruc> getByLabel(CorpProductTypesStruc struc)
        {
            phdBaseListCl<CorpProductTypesStruc> foundList = new phdBaseListCl<CorpProductTypesStruc>();
            int ndx;

            if (!hasBeenLoaded())
            {
                getAll();
            }

            // BinarySearch uses CorpProductTypesStruc.CompareTo, a case-insensitive compare of
            // Label only, so the list must stay in Label order. A negative index is a miss and
            // leaves the result empty.
            ndx = workList.BinarySearch(struc);
            if (ndx >= 0)
                foundList.Add(workList[ndx]);
            return foundList;
        }

        /// <summary>
        /// Retrieves a row by its label.
        /// </summary>
        /// <param name="inLabel">The label to search by</param>
        /// <returns>A reference to a list of structures</returns>
        public virtual phdBaseListCl<CorpProductTypesStruc> getByLabel(String inLabel)
        {
            CorpProductTypesStruc struc = new CorpProductTypesStruc();
            struc.dbLabel = inLabel;
            struc.Label = inLabel;
            return getByLabel(struc);
        }
        #endregion
        #endregion

        #region sql Statements and loading
        /// <summary>
        /// Setup sql statements.
        /// </summary>
        private void setupSqlStatements()
        {
            TableName = "ProductTypes";
            try
            {
                // Builds the BaseSelect text for the corp schema with alias cpt. PrepRead appends
                // its order clause to that text, and the clause uses the same alias.
                PhdSqlCode.BuildSelectStatment(TableName, "corp", "cpt");
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            buildTableSchema();
            seqGenerator = new SequenceGenerator(-1, -1);
        }

        /// <summary>
        /// Implements the select for all rows.
        /// </summary>
        private void PrepRead()
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            // The DisplayLabel order here is what getByLabel's binary search relies on, because
            // fillWorkStruct puts DisplayLabel into Label.
            PhdAdoClass.CmdText = PhdSqlCode.BaseSelect + " order by cpt.DisplayLabel; ";
        }

        /// <summary>
        /// Read the rows.
        /// </summary>
        private void ReadRows()
        {
            PhdAdoClass.ExecuteReader();
            // Ordinals can only be resolved after ExecuteReader has opened the result set, and
            // they must be set before the first fillWorkStruct. They are static members of
            // CorpProductTypesConst, shared by every instance.
            PrimeOrdinals();
            while (PhdAdoClass.Read())
            {
                fillWorkStruct();
                workList.Add(workStruct);
            }
        }

        /// <summary>
        /// Fill in the work structure.
        /// </summary>
        protected override void fillWorkStruct()
        {
            // Each row gets a new object. The list holds references, so reusing one object would
            // leave every entry showing the last row read.
            workStruct = new CorpProductTypesStruc();
            workStruct.CorpProductTypesId = PhdAdoClass.GetInt32(CorpProductTypesConst.CorpProductTypesIdPos);
            // The names cross over here: Label takes the DisplayLabel column and dbLabel takes the
            // Label column.
            workStruct.Label = PhdAdoClass.GetString(CorpProductTypesConst.DisplayLabelPos).Trim();
            workStruct.dbLabel = PhdAdoClass.GetString(CorpProductTypesConst.LabelPos).Trim();
            workStruct.Description = PhdAdoClass.GetString(CorpProductTypesConst.DescriptionPos).Trim();
        }


        /// <summary>
        /// Complete the findinf of the ordinals.
        /// </summary>
        private void PrimeOrdinals()
        {
            CorpProductTypesConst.CorpProductTypesIdPos = PhdAdoClass.GetOrdinal("CorpProductTypesId");
            CorpProductTypesConst.DisplayLabelPos = PhdAdoClass.GetOrdinal("DisplayLabel");
            CorpProductTypesConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
            CorpProductTypesConst.DescriptionPos = PhdAdoClass.GetOrdinal("Description");
        }

        /// <summary>
        /// execute the select all sql.
        /// </summary>
        private void doTheRead()
        {
            Boolean connOpen = false;
            lock (lockObj)
            {
                // The list is cleared inside the lock before reading, so a failed read leaves it
                // empty and the next call tries again.
                WorkList.Clear();
                try
                {
                    connOpen = OpenConn(false);
                    ReadRows();
                }
                catch (Exception e)
                {
                    // The original exception is kept as the inner exception.
                    throw new Exception("Unable to read the CorpProductTypes table.", e);
                }
                finally
                {
                    CloseConn(connOpen, false);
                }
            }
        }
        #endregion

        #region events
        /// <summary>
        /// Fires off the list added event.
        /// </summary>
        /// <param name="sender">Object that fired the event.</param>
        /// <param name="data">The data to pass in the fire.</param>
        protected override void ListAddEventHandler(Object sender, CorpProductTypesStruc data)
        {
            PhdDbEventArgs<CorpProductTypesStruc> args = new PhdDbEventArgs<CorpProductTypesStruc>(data, "CorpProductTypesList");
            evMgr.Fire<CorpProductTypesEvEnum, PhdDbEventArgs<CorpProductTypesStruc>>(CorpProductTypesEvEnum.CorpProductTypesListAdded, this, args);
            // Every add, change or delete marks the list dirty.
            workList.ListDirty = true;
        }

        /// <summary>
        /// Fires off the list change event
        /// </summary>
        /// <param name="sender">Object that fired the event.</param>
        /// <param name="data">The data to pass in the fire.</param>
        protected override void ListChangeEventHandler(Object sender, CorpProductTypesStruc data)
        {
            PhdDbEventArgs<CorpProductTypesStruc> args = new PhdDbEventArgs<CorpProductTypesStruc>(data, "CorpProductTypesList");
            evMgr.Fire<CorpProductTypesEvEnum, PhdDbEventArgs<CorpProductTypesStruc>>(CorpProductTypesEvEnum.CorpProductTypesListChanged, this, args);
            if (data.Status == RecordStatus.Delete)
            {
                // A row marked DeleteRow is saved to the deleted list before the list is flagged
                // dirty, so a later save can send its delete.
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        /// <summary>
        /// Fires off the list delete event
        /// </summary>
        /// <param name="sender">Object that fired the event.</param>
        /// <param name="data">The data to pass in the fire.</param>
        protected override void ListDeleteEventHandler(Object sender, CorpProductTypesStruc data)
        {
            PhdDbEventArgs<CorpProductTypesStruc> args = new PhdDbEventArgs<CorpProductTypesStruc>(data, "CorpProductTypesList");
            evMgr.Fire<CorpProductTypesEvEnum, PhdDbEventArgs<CorpProductTypesStruc>>(CorpProductTypesEvEnum.CorpProductTypesListDeleted, this, args);
            workList.ListDirty = true;
        }
        #endregion

        #region schema
        /// <summary>
        /// builds the table schema
        /// </summary>
        protected void buildTableSchema()
        {
            createDataTable("CorpProductTypes");
            buildTableSchema("CorpProductTypesId", "int", true);
            buildTableSchema("DisplayLabel", "string");
            buildTableSchema("Label", "string");
            buildTableSchema("Description", "string");
            buildTableSchema("RowAction", "int");
        }
        #endregion
    }
}
