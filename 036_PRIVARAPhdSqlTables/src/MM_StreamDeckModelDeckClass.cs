/*
 * Wraps the MM_StreamDeckModelDeck table with the same base-table machinery as the other table
 * classes: a singleton plus per-label instances, a lock around reads, and list event handlers that
 * fire change events and mark the list dirty. Its setup leaves every SQL string empty and builds
 * no row table schema. getByCaseProdStream therefore builds no statement of its own: it clears
 * parameters, runs BaseExecuteReader into a new list and passes the rows to MergeLists.
 */
using System.Data;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    public class MM_StreamDeckModelDeckClass: phdSqlBaseTable<MM_StreamDeckModelDeckStruc> 
    {
        /// <summary>
        /// Serialises use of the shared connection and its parameter list within this instance.
        /// </summary>
        private object lockObj;
  
    // Singleton paradigm
        internal MM_StreamDeckModelDeckClass()
        {
            setupSqlStatements();
			lockObj = new object();
        }

        /// <summary>
        /// Created on first use of the type; MM_StreamDeckModelDeckClassNewInstance gives separate
        /// instances bound to another data access label, each with its own lock object.
        /// </summary>
        private static readonly MM_StreamDeckModelDeckClass instance =
            new MM_StreamDeckModelDeckClass();

        public static MM_StreamDeckModelDeckClass MM_StreamDeckModelDeckClassInstance
        {
            get
            {
                return instance;
            }
        }

        public static MM_StreamDeckModelDeckClass MM_StreamDeckModelDeckClassNewInstance(string dalLabel)
        {
            return new MM_StreamDeckModelDeckClass(dalLabel);
        }
        
        public int NextInsertedId {
			get
			{
				return WorkList.NextInsertedId;
			}
		}

	    internal MM_StreamDeckModelDeckClass(string dalLabel)
            :base(dalLabel)
        {
            setupSqlStatements();
			lockObj = new object();
        }

        public phdBaseListCl<MM_StreamDeckModelDeckStruc> getByCaseProdStream(
           MM_StreamDeckModelDeckStruc struc)

        {
           phdBaseListCl<MM_StreamDeckModelDeckStruc> returnList =
               new phdBaseListCl<MM_StreamDeckModelDeckStruc>(); 
           lock (lockObj)
            {
		        // Parameters left on the shared connection by an earlier call are cleared before
		        // the read.
		        PhdAdoClass.clearParameters();
                try
                {
                    BaseExecuteReader(returnList);
                    MergeLists(returnList);
                }
                catch (PhdDbException ex)
                {
                    // Rethrown as a new PhdDbException carrying only the message.
                    throw new PhdDbException(ex.Message);
                }
            }
           return returnList;
        }
        private void setupSqlStatements()
        {
            // Unlike other table classes, setup here does not call buildTableSchema.
            TableId = TableIdCl.TableId("MM_StreamDeckModelDeck");
            TableName = "MM_StreamDeckModelDeck";
            baseSelect = string.Empty;
	        DefaultOrderBy = string.Empty;
            PkDefaultOrderBy = string.Empty;
	        defaultWhere = string.Empty;
            defaultRange = string.Empty;
	        InsertRowsSql = string.Empty;
	        UpdateRowsSql = string.Empty;
	        DeleteRowsSql = string.Empty;
        }
        #region Private functions
        protected override void fillWorkStruct()
       {
            // Columns are read by position: ProdStreamDeckId first, ModelDeckId second.
            workStruct.ProdStreamDeckId = PhdAdoClass.GetInt32(0); 
            workStruct.ModelDeckId = PhdAdoClass.GetInt32(1); 
        }
# endregion
         # region Event handlers

        protected override void ListAddEventHandler(
            object sender,
            MM_StreamDeckModelDeckStruc data)
        {
            // The new entry takes the work list's next id before the event fires.
            data.NextInsertedId = workList.NextInsertedId;
            PhdDbEventArgs<MM_StreamDeckModelDeckStruc> args =
                new PhdDbEventArgs<MM_StreamDeckModelDeckStruc>(data, "MM_StreamDeckModelDeckList");
            
            evMgr.Fire(MM_StreamDeckModelDeckEvEnum.MM_StreamDeckModelDeckListChanged, 
                this, args);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, MM_StreamDeckModelDeckStruc data)
        {
            PhdDbEventArgs<MM_StreamDeckModelDeckStruc> args =
                new PhdDbEventArgs<MM_StreamDeckModelDeckStruc>(data, "MM_StreamDeckModelDeckList");
            
            evMgr.Fire(MM_StreamDeckModelDeckEvEnum.MM_StreamDeckModelDeckListChanged,
                this, args);

            // Only a change to Delete status hands the entry to saveToDeleted.
            if (data.Status == RecordStatus.Delete)
                WorkList.saveToDeleted(data);
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(
            object sender,
            MM_StreamDeckModelDeckStruc data)
        {
            PhdDbEventArgs<MM_StreamDeckModelDeckStruc> args =
                new PhdDbEventArgs<MM_StreamDeckModelDeckStruc>(data, "MM_StreamDeckModelDeckList");
            // Removals fire the separate ListDeleted event rather than ListChanged.
            evMgr.Fire(MM_StreamDeckModelDeckEvEnum.MM_StreamDeckModelDeckListDeleted,
                this, args);
            workList.ListDirty = true;
        }
# endregion 
        }
}
