/*
 * Checks a SQL Server instance for the support databases listed in SupportDbs and scripts objects
 * of a database to files through SMO. checkForSupportDbs runs its queries in master over a lazily
 * built Server and classes the instance as valid, empty or missing some databases. PhdDbScripter
 * extends PhdSmoBase and keeps one Scripter and one ScriptingOptions object. Each call sets the
 * output file and options on them before scripting, so settings made by one call carry into the
 * next. ScriptOneObject scripts one object kind per call, and with AppendToFile on, several calls
 * build one file. PhdServerConnection wraps an SMO ServerConnection made with Windows login or a
 * user name and password.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Sdk.Sfc;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.SmoAccess
{
    /// <summary>
    /// Holds one PhdServerConnection; makeServer creates the Server and the master Database on the
    /// first query, and later queries reuse them.
    /// </summary>
    public class checkForSupportDbs
    {
        private PhdServerConnection srvConn;
        private Microsoft.SqlServer.Management.Smo.Server server;
        private Microsoft.SqlServer.Management.Smo.Database db;
        public checkForSupportDbs(PhdServerConnection sc)
        {
            srvConn = sc;
        }
        /// <summary>
        /// Builds its own connection, using Windows login when IntegratedSecurity is set and the
        /// stored user name and password otherwise.
        /// </summary>
        public checkForSupportDbs(PhdSqlConnStrCl connStr)
        {
            if (connStr.IntegratedSecurity)
            {
                srvConn = new PhdServerConnection(connStr.SrvLabel);
            }
            else
            {
                srvConn = new PhdServerConnection(connStr.SrvLabel, connStr.UserName, connStr.PassW);
            }
        }
        /// <summary>
        /// Returns validInstance when every name in SupportDbs.dbList is present, oneOrMoreMissing
        /// when some are missing (their enum values go to missingDbs), and emptyInstance when none
        /// exist and checkForOneOrMain finds nothing either. missingDbs is always a new list, even
        /// when it stays empty.
        /// </summary>
        public InstanceStatusEnum checkForAllSupport(out List<supportDbEnum> missingDbs)
        {
            DataSet ds;
            InstanceStatusEnum cnstVal = InstanceStatusEnum.validInstance;
            missingDbs = new List<supportDbEnum>();
            // database_id above 4 leaves out master, tempdb, model and msdb; formatDbQuery
            // replaces #dbNames# with the quoted list of expected names.
            string qry = @"select d.name
          from sys.databases d
          where d.database_id > 4 and
                d.name in (#dbNames#)
          order by d.name; ";

            makeServer();
            ds = db.ExecuteWithResults(formatDbQuery(qry));
            // When no support database is found, checkForOneOrMain then tells an empty instance
            // from one that still has a matching user database.
            if (ds.Tables[0].Rows.Count == 0)
            {
                cnstVal = checkForOneOrMain();
            }

            if (cnstVal != InstanceStatusEnum.emptyInstance)
            {
                // The row count is compared with the length of the whole dbList, which the IN
                // list holds from phdUsers through phdReports.
                if (ds.Tables[0].Rows.Count < SupportDbs.dbList.Count)
                {
                    // Each index i of dbList is cast to supportDbEnum, so the list order must
                    // match the enum order; a name with no matching row is recorded as missing.
                    // Example: if dbList holds three names and only the first and third are found,
                    // missingDbs gets (supportDbEnum)1 and the result is oneOrMoreMissing.
                    for (int i = 0; i < SupportDbs.dbList.Count; i++)
                    {
                        if (ds.Tables[0].Select("name = '" + SupportDbs.dbList[i].dbName + "'").Length == 0)
                        {
                            missingDbs.Add((supportDbEnum)i);
                        }
                    }

                    cnstVal = InstanceStatusEnum.oneOrMoreMissing;
                }
                else
                    cnstVal = InstanceStatusEnum.validInstance;
            }
            
            return cnstVal;
        }

        private void DropRules()
        {
            // The database is first set to single user with rollback immediate, which ends other
            // sessions so the drop is not blocked; nothing happens when PhdRules does not exist.
            string cmd = @"if (db_id('PhdRules') is not null) begin alter database PhdRules set single_user with rollback immediate; drop database PhdRules; end;";

            makeServer();
            db.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Returns emptyInstance when no matching user database exists, and validInstance otherwise.
        /// </summary>
        public InstanceStatusEnum checkForOneOrMain()
        {
            InstanceStatusEnum cnstVal = InstanceStatusEnum.validInstance;
            // In LIKE, _ matches exactly one character, so after lower-casing 'phd_' matches
            // four-character names such as PhdA but not phd_users; rows whose owner_sid is 1 are
            // left out.
            string qry = @"select d.name
          from sys.databases d
          where d.owner_sid <> 1 and
                lower(d.name) like('phd_')
          order by d.name; ";

            makeServer();
            DataSet ds = db.ExecuteWithResults(qry);
            if (ds.Tables[0].Rows.Count == 0)
                return InstanceStatusEnum.emptyInstance;

            return cnstVal;
        }

        /// <summary>
        /// Only the first call does anything; later calls keep that Server and its master Database,
        /// which every query in this class uses.
        /// </summary>
        private void makeServer()
        {
            if (server == null)
            {
                server = new Microsoft.SqlServer.Management.Smo.Server(srvConn.srvConn);
                db = server.Databases["Master"];
            }
        }

        /// <summary>
        /// Builds a quoted, comma-separated list of the dbList names for every enum value from
        /// phdUsers to phdReports inclusive, e.g. 'A', 'B', 'C' for three entries. The names are
        /// put straight into the SQL text.
        /// </summary>
        private string formatDbQuery(string query)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Relies on phdUsers through phdReports being consecutive enum values whose numbers
            // index dbList.
            for (supportDbEnum i = supportDbEnum.phdUsers; i <= supportDbEnum.phdReports; i++)
            {
                // The separator goes before every name but the first, so the list never starts or
                // ends with a comma.
                if (sb.Length > 0) sb.Append(", ");
                sb.Append("'" + SupportDbs.dbList[(int)i].dbName + "'");
            }

            return query.Replace("#dbNames#", sb.ToString());
        }
    }

    public class PhdDbScripter : PhdSmoBase
    {
        private Microsoft.SqlServer.Management.Smo.Scripter scripter;

        /// <summary>
        /// Decides whether the extended properties of each scripted object, and of table columns
        /// and indexes, are scripted after it.
        /// </summary>
        protected bool IncludeExtendedProps { set; get; }

        /// <summary>
        /// One options object per instance; ScriptObjectsStatements and ScriptOneObject give it to
        /// the scripter, and ScriptOneObject changes it in place.
        /// </summary>
        private Microsoft.SqlServer.Management.Smo.ScriptingOptions options;
        /// <summary>
        /// Protected access since its out side class only for constructing and setting the parmeters.
        /// No where else
        /// </summary>
        public ScriptingOptions ScriptOptions { get => options; protected set => options = value; }

        public PhdDbScripter(PhdSqlConnStrCl connStr, bool includeProps = true) : base(connStr)
        {
            options = new ScriptingOptions();

            IncludeExtendedProps = includeProps;
            IncludeExtendedProps = false;
        }

        /// <summary>
        /// Looks each entry up by name and schema in the database named by connStr.DataBaseLabel,
        /// chosen by type code: U tables, P procedures, and FN and IF user-defined functions. All
        /// of them are then scripted to filePath in one call. An entry that is not found stops the
        /// whole call with an exception before anything is scripted.
        /// </summary>
        public void ScriptObjectsStatements(List<PhdSmoObjects> rptSp, string filePath)
        {
            SqlSmoObject obj = null;
            SqlSmoObject[] smoObjs;
            Database db = CurrentDatabase(connStr.DataBaseLabel);


            // The scripter is created once and is given ScriptOptions only here; later the shared
            // options object is changed rather than assigned again.
            if (scripter == null)
            {
                scripter = new Scripter(CurrentServer);
                scripter.Options = ScriptOptions;
            }

            scripter.Options.FileName = filePath;

            smoObjs = new SqlSmoObject[rptSp.Count];
            for (int i = 0; i < rptSp.Count; i++)
            {
                switch (rptSp[i].ObjectType)
                {
                    //table
                    case "U":
                        obj = db.Tables[rptSp[i].ObjectName, rptSp[i].schemaName];
                        smoObjs[i] = obj;
                        break;

                    case "P":
                        obj = db.StoredProcedures[rptSp[i].ObjectName, rptSp[i].schemaName];
                        smoObjs[i] = obj;
                        break;

                    case "FN":
                        obj = db.UserDefinedFunctions[rptSp[i].ObjectName, rptSp[i].schemaName];
                        smoObjs[i] = obj;
                        break;

                    case "IF":
                        obj = db.UserDefinedFunctions[rptSp[i].ObjectName, rptSp[i].schemaName];
                        smoObjs[i] = obj;
                        break;
                }

                if (obj == null)
                    throw new Exception("Requested Database Object was not found. Name requested " + rptSp[i].schemaName.Trim() + "." + rptSp[i].ObjectName.Trim());
            }

            // With ScriptData on, EnumScript is used and its lines are walked and discarded;
            // otherwise Script is called.
            if (scripter.Options.ScriptData)
                foreach (string line in scripter.EnumScript(smoObjs)) { }
            else
                scripter.Script(smoObjs);
        }

        /// <summary>
        /// Scripts currentDatabase as a whole, so CurrentDatabase must have been called first; any
        /// exception, including one from a null currentDatabase, gives false.
        /// </summary>
        public bool ScriptDatabase(string filePath)
        {
            bool didScript = true;

            ScriptOptions.FileName = filePath;

            try
            {
                currentDatabase.Script(ScriptOptions);
            }
            catch (Exception)
            {
                didScript = false;
            }
            
            return didScript;
        }

        /// <summary>
        /// Scripts every object of one kind, chosen by objType, from dbName into filePath.
        /// AppendToFile is set, so calls in a row add to the same file in call order; for example,
        /// SC then U then FK puts schemas before tables and keys after them. U and V need changed,
        /// and FN and CK_FN need dependFunc; an unknown objType scripts nothing.
        /// </summary>
        public void ScriptOneObject(string filePath, string objType, string dbName
            ,List<string> dependFunc = null, schemaChangedCl changed = null, bool allowUserDefined = false)
        {
            Microsoft.SqlServer.Management.Smo.Database currentDatabase = CurrentDatabase(dbName);

            // Unlike ScriptObjectsStatements, this method gives ScriptOptions to the scripter on
            // every call, after the per-kind settings below.
            if (scripter == null)
                scripter = new Scripter(CurrentServer);

            ScriptOptions.FileName = filePath;
            ScriptOptions.AppendToFile = true;
            ScriptOptions.NoCollation = true;

            // These table settings go on the shared options object and are not reset, so they stay
            // in force for later calls of other kinds on this instance.
            if (objType == "U")
            {
                ScriptOptions.Indexes = true;
                ScriptOptions.DriAllConstraints = false;
                ScriptOptions.DriPrimaryKey = true;
                ScriptOptions.NoCollation = true;
                ScriptOptions.DriChecks = true;
                ScriptOptions.DriDefaults = true;
            }

            scripter.Options = ScriptOptions;

            switch (objType)
            {
                case "U":
                    scriptTables(currentDatabase, changed, allowUserDefined);
                    break;

                case "TT":
                    scriptTableTypes(currentDatabase);
                    break;

                case "CK_FN":
                    scriptCheckFunctions(currentDatabase, dependFunc);
                    break;

                case "FN":
                    scriptUdf(currentDatabase, dependFunc);
                    break;

                case "FK":
                    scriptFks(currentDatabase);
                    break;

                case "SC":
                    scriptShemas(currentDatabase);
                    break;

                case "AS":
                    scriptAssy(currentDatabase);
                    break;

                case "P":
                    scriptStoredProcedures(currentDatabase);
                    break;

                case "V":
                    scriptViews(currentDatabase, changed, allowUserDefined);
                    break;

                case "DbT":
                    scriptDatabaseTriggers(currentDatabase);
                    break;

                case "TbT":
                    scriptTableTriggers(currentDatabase);
                    break;

                case "SO":
                    scriptsequences(currentDatabase);
                    break;
            }
        }

        /// <summary>
        /// Scripts the non-system functions whose name is not in dependFunc, and
        /// scriptCheckFunctions takes the rest, so the two split the functions between them.
        /// BinarySearch needs dependFunc sorted in default string order, or names can be missed.
        /// Example: with dependFunc ["a","c"], function b is scripted here and c in
        /// scriptCheckFunctions.
        /// </summary>
        private void scriptUdf(Microsoft.SqlServer.Management.Smo.Database db, List<string> dependFunc)
        {
            foreach (Microsoft.SqlServer.Management.Smo.UserDefinedFunction udf in db.UserDefinedFunctions)
            {
                if (!udf.IsSystemObject)
                {
                    if (dependFunc.BinarySearch(udf.Name) < 0)
                    {
                        scripter.Script(new Urn[] { udf.Urn });

                        if (this.IncludeExtendedProps)
                        {
                            for (int j = 0; j < udf.ExtendedProperties.Count; j++)
                            {
                                scripter.Script(new Urn[] { udf.ExtendedProperties[j].Urn });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scripts every foreign key of every table, each key on its own, with no system-object
        /// filter.
        /// </summary>
        private void scriptFks(Microsoft.SqlServer.Management.Smo.Database db)
        {
            foreach (Microsoft.SqlServer.Management.Smo.Table tbl in db.Tables)
            {
                foreach (Microsoft.SqlServer.Management.Smo.ForeignKey k in tbl.ForeignKeys)
                {
                    scripter.Script(new Urn[] { k.Urn });

                    if (this.IncludeExtendedProps)
                    {
                        for (int j = 0; j < k.ExtendedProperties.Count; j++)
                        {
                            scripter.Script(new Urn[] { k.ExtendedProperties[j].Urn });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only schemas that are not system objects are scripted.
        /// </summary>
        private void scriptShemas(Microsoft.SqlServer.Management.Smo.Database db)
        {
            for (int i = 0; i < db.Schemas.Count; i++)
            {
                if (!db.Schemas[i].IsSystemObject)
                {
                    scripter.Script(new Urn[] { db.Schemas[i].Urn });
                }
            }
        }

        /// <summary>
        /// The same filter as scriptShemas, applied to CLR assemblies.
        /// </summary>
        private void scriptAssy(Microsoft.SqlServer.Management.Smo.Database db)
        {
            for (int i = 0; i < db.Assemblies.Count; i++)
            {
                if (!db.Assemblies[i].IsSystemObject)
                {
                    scripter.Script(new Urn[] { db.Assemblies[i].Urn });
                }
            }
        }

        /// <summary>
        /// Non-system procedures, each followed by its extended properties when
        /// IncludeExtendedProps is set.
        /// </summary>
        private void scriptStoredProcedures(Microsoft.SqlServer.Management.Smo.Database db)
        {
            for (int i = 0; i < db.StoredProcedures.Count; i++)
            {
                if (!db.StoredProcedures[i].IsSystemObject)
                {
                    scripter.Script(new Urn[] { db.StoredProcedures[i].Urn });
                    if (this.IncludeExtendedProps)
                    {
                        for (int j = 0; j < db.StoredProcedures[i].ExtendedProperties.Count; j++)
                        {
                            scripter.Script(new Urn[] { db.StoredProcedures[i].ExtendedProperties[j].Urn });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Database-level triggers that are not system objects.
        /// </summary>
        private void scriptDatabaseTriggers(Microsoft.SqlServer.Management.Smo.Database db)
        {
            for (int i = 0; i < db.Triggers.Count; i++)
            {
                if (!db.Triggers[i].IsSystemObject)
                {
                    scripter.Script(new Urn[] { db.Triggers[i].Urn });
                }
            }
        }

        /// <summary>
        /// Every trigger of every table, with no system-object filter.
        /// </summary>
        private void scriptTableTriggers(Microsoft.SqlServer.Management.Smo.Database db)
        {
            for (int i = 0; i < db.Tables.Count; i++)
            {
                for (int j = 0; j < db.Tables[i].Triggers.Count; j++)
                {
                    scripter.Script(new Urn[] { db.Tables[i].Triggers[j].Urn });
                    if (this.IncludeExtendedProps)
                    {
                        for (int k = 0; k < db.Tables[i].Triggers[j].ExtendedProperties.Count; k++)
                        {
                            scripter.Script(new Urn[] { db.Tables[i].Triggers[j].ExtendedProperties[k].Urn });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skips system views and any view whose schema.name, such as dbo.MyView,
        /// changed.findViewObject reports.
        /// </summary>
        private void scriptViews(Microsoft.SqlServer.Management.Smo.Database db, schemaChangedCl changed, bool allowUserDefined)
        {
            for (int i = 0; i < db.Views.Count; i++)
            {
                if (!db.Views[i].IsSystemObject)
                {
                    if (!changed.findViewObject(db.Views[i].Schema + "." + db.Views[i].Name))
                    {
                        scripter.Script(new Urn[] { db.Views[i].Urn });
                    }
                }
            }
        }

        /// <summary>
        /// Every sequence in the database, with no filter.
        /// </summary>
        private void scriptsequences(Microsoft.SqlServer.Management.Smo.Database db)
        {
            for (int i = 0; i < db.Sequences.Count; i++)
            {
                scripter.Script(new Urn[] { db.Sequences[i].Urn });
                if (this.IncludeExtendedProps)
                {
                    for (int j = 0; j < db.Sequences[i].ExtendedProperties.Count; j++)
                    {
                        scripter.Script(new Urn[] { db.Sequences[i].ExtendedProperties[j].Urn });
                    }
                }
            }
        }

        /// <summary>
        /// Every user-defined table type, with no filter.
        /// </summary>
        private void scriptTableTypes(Microsoft.SqlServer.Management.Smo.Database db)
        {
            foreach (Microsoft.SqlServer.Management.Smo.UserDefinedTableType tt in db.UserDefinedTableTypes)
            {
                scripter.Script(new Urn[] { tt.Urn });

                if (this.IncludeExtendedProps)
                {
                    for (int j = 0; j < tt.ExtendedProperties.Count; j++)
                    {
                        scripter.Script(new Urn[] { tt.ExtendedProperties[j].Urn });
                    }
                }
            }
        }

        /// <summary>
        /// Scripts each table that validDataTable accepts and that is not a system object. With
        /// IncludeExtendedProps set, the table's properties follow it, then those of each column,
        /// then those of each index.
        /// </summary>
        private void scriptTables(Microsoft.SqlServer.Management.Smo.Database db, schemaChangedCl changed, bool allowUserDefined)
        {
            foreach (Microsoft.SqlServer.Management.Smo.Table tbl in db.Tables)
            {
                if (validDataTable(tbl, changed, allowUserDefined) && !tbl.IsSystemObject)
                {
                    scripter.Script(new Urn[] { tbl.Urn });

                    if (this.IncludeExtendedProps)
                    {
                        for (int j = 0; j < tbl.ExtendedProperties.Count; j++)
                        {
                            scripter.Script(new Urn[] { tbl.ExtendedProperties[j].Urn });
                        }

                        for (int c = 0; c < tbl.Columns.Count; c++)
                        {
                            for (int j = 0; j < tbl.Columns[c].ExtendedProperties.Count; j++)
                            {
                                scripter.Script(new Urn[] { tbl.Columns[c].ExtendedProperties[j].Urn });
                            }
                        }

                        for (int x = 0; x < tbl.Indexes.Count; x++)
                        {
                            for (int j = 0; j < tbl.Indexes[x].ExtendedProperties.Count; j++)
                            {
                                scripter.Script(new Urn[] { tbl.Indexes[x].ExtendedProperties[j].Urn });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A table is left out when changed.includetableTransOut rejects its schema.name, or when
        /// its schema name contains usertables in any case, such as a schema named UserTables_Old.
        /// </summary>
        private bool validDataTable(Microsoft.SqlServer.Management.Smo.Table t, schemaChangedCl changed, bool allowUserDefined)
        {
            bool isValid = true;

            if (!changed.includetableTransOut(t.Schema + "." + t.Name, allowUserDefined))
                isValid = false;

            if (t.Schema.ToLower().Contains("usertables"))
                isValid = false;

            return isValid;
        }

        /// <summary>
        /// The counterpart of scriptUdf: scripts only the non-system functions whose name
        /// BinarySearch finds in dependFunc, so dependFunc must be sorted.
        /// </summary>
        public void scriptCheckFunctions(Microsoft.SqlServer.Management.Smo.Database db, List<string> dependFunc)
        {
            foreach (Microsoft.SqlServer.Management.Smo.UserDefinedFunction udf in db.UserDefinedFunctions)
            {
                if (!udf.IsSystemObject)
                {
                    if (dependFunc.BinarySearch(udf.Name) >= 0)
                    {
                        scripter.Script(new Urn[] { udf.Urn });

                        if (this.IncludeExtendedProps)
                        {
                            for (int j = 0; j < udf.ExtendedProperties.Count; j++)
                            {
                                scripter.Script(new Urn[] { udf.ExtendedProperties[j].Urn });
                            }
                        }
                    }
                }
            }
        }
    }
}


namespace PRIVARA.PhdSql.SmoAccess
{
    using Microsoft.SqlServer.Management.Common;
    using Microsoft.SqlServer.Management.Smo;
    using System;

    /// <summary>
    /// Holds the SMO ServerConnection that checkForSupportDbs passes to its Server.
    /// </summary>
    public class PhdServerConnection
    {
        public ServerConnection srvConn;

        /// <summary>
        /// Leaves the connection with ServerConnection's own defaults.
        /// </summary>
        public PhdServerConnection()
        {
            this.srvConn = new ServerConnection();
        }

        /// <summary>
        /// Uses Windows login when IntegratedSecurity is set and otherwise the stored user name and
        /// password, the same choice as PhdSmoBase.SetupServer.
        /// </summary>
        public PhdServerConnection(PhdSqlConnStrCl connStr)
        {
            if (connStr.IntegratedSecurity)
            {
                this.srvConn = new ServerConnection(connStr.SrvLabel);
            }
            else
            {
                this.srvConn = new ServerConnection(connStr.SrvLabel, connStr.UserName, connStr.PassW);
            }
        }

        public PhdServerConnection(string srvLabel)
        {
            this.srvConn = new ServerConnection(srvLabel);
        }

        public PhdServerConnection(string srvLabel, string userName, string pw)
        {
            this.srvConn = new ServerConnection(srvLabel, userName, pw);
        }
    }
}
