using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.Framework.Dal;
using System.Data;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Tables.Base
{
    /// <summary>
    /// Holds the CREATE_TABLE and CREATE_VIEW entries of corp.schemaChangeLog for lookups while
    /// objects are transferred.
    /// </summary>
    public class schemaChangedCl
    {
        private PhdSqlConnStrCl connStr;
        private IPhdAdo ado;

        public List<schemaChangedStruc> tableChangeList  = new List<schemaChangedStruc>();
        public List<schemaChangedStruc> viewChangeList = new List<schemaChangedStruc>();

        /// <summary>
        /// Uses the caller's data access object; connStr stays null on this path.
        /// </summary>
        public schemaChangedCl(IPhdAdo ado)
        {
            this.ado = ado;
            tableChangeList = new List<schemaChangedStruc>();
            viewChangeList = new List<schemaChangedStruc>();
        }

        public schemaChangedCl()
        {
            connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "");

            tableChangeList = new List<schemaChangedStruc>();
            viewChangeList = new List<schemaChangedStruc>();
        }

        /// <summary>
        /// This routine is a bit odd in that the is one table in phd that
        /// is audited (SqlSchemaChangeLog) and must be truncated AFTER
        /// the backups are taken.  Otherwise, all the outstanding SQL DDL
        /// code gets backed up and restored.
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public bool clearSchemaLog(string dbName)
        {
            bool success = true;
            
            ado.clearParameters();
            ado.AddInputParameter("inDatabaseName", dbName); 

            ado.CmdType = CommandType.Text;
            // Scratch table rows are kept; only rows for the named database that are not scratch
            // are deleted.
            ado.CmdText = "delete scl from corp.schemaChangeLog scl where scl.databasename = @inDatabaseName and scl.scratchTable = 0;";

            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                success = false;
                // success = false is never returned, because the throw follows it; callers see an
                // exception, not false.
                throw new Exception("Unable to clear the schema change log.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                { 
                    ado.closeConnection();
                }
            }

            return success;
        }

        /// <summary>
        /// Loads the created tables and views from the schema change log.
        /// </summary>
        /// <param name="eventLabel"></param>

        public void loadChangedList(string eventLabel)
        { 
            tableChangeList.Clear();
            viewChangeList.Clear();

            ado.clearParameters();
            // The parameter is added but the query does not use it, so every logged event is read,
            // whatever the label.
            ado.AddInputParameter("inEvelLabel", eventLabel);

            ado.CmdType = CommandType.Text;
            ado.CmdText = "select scl.objectFullName, scl.scratchTable, scl.EventLabel\r\n       from corp.schemaChangeLog scl;";

            ado.openConnection();
            ado.ExecuteReader();

            while (ado.Read())
            {
                schemaChangedStruc chg = new schemaChangedStruc();

                chg.objectName = ado.GetString(0);
                chg.scratchTable = ado.GetBoolean(1);

                // Event labels other than these two are ignored.
                switch (ado.GetString(2).Trim())
                {
                    case ("CREATE_TABLE") :                    
                        {
                            tableChangeList.Add(chg);
                        } break;

                     case ("CREATE_VIEW") :
                        {
                            viewChangeList.Add(chg);
                        }
                        // The lists are filled in query order and sorted after the loop, because
                        // the lookups below use BinarySearch, which needs them sorted by
                        // schemaChangedStruc's comparison.
                        break;
                };
            }

            tableChangeList.Sort();
            viewChangeList.Sort();

            ado.closeConnection();
        }

        /// <summary>
        /// Routine to enable or disable the DDL triggers on the current database.  If onOff is true, triggers are enabled. If not,
        /// the triggers are disabled.
        /// </summary>
        /// <param name="ado"></param>
        /// <param name="onOff"></param>
        /// <returns></returns>
        public static bool toggleDDLTriggers(IPhdAdo ado, bool onOff)
        {
            bool success = true;

            ado.clearParameters();
            ado.CmdType = CommandType.Text;

            if (onOff)
            {
                // Applies to every database-level trigger, not only the DDL audit ones.
                ado.CmdText = "enable trigger all on database;";
            }
            else
            {
                ado.CmdText = "disable trigger all on database;";
            }

            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                success = false;
                throw new Exception("Unable to alter the DDL triggers.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }

            return success;
        }

        /// <summary>
        /// Routine to determine if a given table should be included for out processing. 
        /// Scratch tables should be set so they are never included where user defined
        /// tables are only included if the allowUserDefined flag is set to true.
        /// </summary>
        /// <param name="label"></param>
        /// <param name="allowUserDefined"></param>
        /// <returns></returns>
        public bool includetableTransOut(string label, bool allowUserDefined)
        {
            bool success = true;

            schemaChangedStruc chg = new schemaChangedStruc();

            chg.objectName = label;

            // Objects that are not in the log are included by default; logged scratch tables are
            // always excluded, and other logged tables are included only when allowUserDefined is
            // true.
            int result = tableChangeList.BinarySearch(chg);

            if (result >= 0)
            {
                if (tableChangeList[result].scratchTable)
                {
                    success = false;
                }
                else if (allowUserDefined)
                {
                    success = true;
                }
                else
                {
                    success = false;
                }
            }

            return success;
        }

        public bool findViewObject(string label)
        {
            bool success = false;
            schemaChangedStruc chg = new schemaChangedStruc();

            chg.objectName = label;

            if (viewChangeList.BinarySearch(chg) >= 0)
            {
                success = true;
            }
            
            return success;
        }
    }
}
