/*
 * Tracks a GUID per schema and table so callers can tell whether a table changed since they last
 * read it. UpdateGuidList keeps UpdateGuids entries in a static list sorted by schema, then table
 * name, ignoring case. readGuids and readOneGuid fill dbGuid from Corp.ReadGuid, and
 * IsReadRequired compares it with currentGuid. All calls share one static ado object made in the
 * static constructor. A failed read sets alwaysRead, so every later check reports that a read is
 * needed until a read succeeds.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.Common.Interfaces;

using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Corp {
    public static class UpdateGuidList {
        private static IPhdAdo ado;
        /// <summary>
        /// When true, IsReadRequired answers true for every table; a failed read sets it and the
        /// start of each read clears it.
        /// </summary>
        private static bool alwaysRead;

        /// <summary>
        /// Kept sorted by UpdateGuids.CompareTo: findGuid's BinarySearch depends on this, and
        /// entries are inserted only at the position it returns.
        /// </summary>
        private static List<UpdateGuids> guids;
        public static List<UpdateGuids> GuidList { get { return UpdateGuidList.guids; } }


        static UpdateGuidList() {
            UpdateGuidList.guids = new List<PRIVARA.PhdSql.Tables.Corp.UpdateGuids>();
            UpdateGuidList.ado = phdSqlDalCl.CreatePhdSqlDal(true, "update Guid");
        }

        public static void readGuids() {
            ado.clearParameters();
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = "select rg.schemaName, rg.TableName, rg.UpdateGuid\r\n" +
                "          from Corp.ReadGuid rg\r\n" + 
                "          order by rg.schemaName, rg.TableName; ";
            alwaysRead = false;
            try {
                ado.openConnection();
                ado.ExecuteReader();
                while (ado.Read()) {
                    UpdateGuids struc = new UpdateGuids();
                    struc.SchemaName = ado.GetString(0).Trim();
                    struc.tableName = ado.GetString(1).Trim();
                    // BinarySearch returns the bitwise complement of the insert position when the
                    // key is absent. Example: the list holds (corp,a) and (corp,c); searching
                    // (corp,b) returns ~1 = -2, and Insert(~pos) puts the entry at 1, keeping the
                    // order.
                    int pos = findGuid(struc.SchemaName, struc.tableName);
                    if (pos < 0) {
                        struc.dbGuid = ado.GetGuid(2);
                        UpdateGuidList.guids.Insert(~pos, struc);
                    } else {
                        // Existing entries get only dbGuid refreshed; currentGuid is kept so that
                        // IsReadRequired can detect the change.
                        UpdateGuidList.guids[pos].dbGuid = ado.GetGuid(2);
                    }
                }
            } catch (Exception ex) {
                // Errors are written to the console and not rethrown; entries merged before the
                // failure stay in the list.
                System.Console.WriteLine(ex.Message);
                alwaysRead = true;
            } finally {
                if (ado.State != System.Data.ConnectionState.Closed)
                    ado.closeConnection();
            }
        }

        /// <summary>
        /// Read the update guid value for a single schema.table combination.
        /// </summary>
        /// <param name="schemaName"></param>
        /// <param name="tableName"></param>
        public static void readOneGuid(String schemaName, String tableName) {
            ado.clearParameters();
            ado.AddInputParameter<String>("inSchemaName", schemaName);
            ado.AddInputParameter<String>("intableName", tableName);
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = "select rg.schemaName, rg.TableName, rg.UpdateGuid\r\n" +
                "          from Corp.ReadGuid rg\r\n" +
                "          where rg.schemaName = @inSchemaName and \r\n                rg.TableName = @inTablename; ";
            // Same merge as readGuids, limited to rows matching the two parameters.
            alwaysRead = false;
            try {
                ado.openConnection();
                ado.ExecuteReader();
                while (ado.Read()) {
                    UpdateGuids struc = new UpdateGuids();
                    struc.SchemaName = ado.GetString(0).Trim();
                    struc.tableName = ado.GetString(1).Trim();
                    int pos = findGuid(struc.SchemaName, struc.tableName);
                    if (pos < 0) {
                        struc.dbGuid = ado.GetGuid(2);
                        UpdateGuidList.guids.Insert(~pos, struc);
                    } else {
                        UpdateGuidList.guids[pos].dbGuid = ado.GetGuid(2);
                    }
                }
            } catch (Exception ex) {
                System.Console.WriteLine(ex.Message);
                alwaysRead = true;
            } finally {
                if (ado.State != System.Data.ConnectionState.Closed)
                    ado.closeConnection();
            }
        }

        /// <summary>
        /// Indicator for current status of the table when the read occurs.
        /// </summary>
        /// <param name="schName"></param>
        /// <param name="tblName"></param>
        /// <returns></returns>
        public static bool readIsCurrent(String schName, String tblName) {
            // Calls IsReadRequired, so checking here also marks a changed table as current.
            bool f = true;
            if (IsReadRequired(schName, tblName))
                f = false;

            return f;
        }


        /// <summary>
        /// Has a side effect: when dbGuid differs from currentGuid it copies dbGuid over. Example:
        /// dbGuid G2 and currentGuid G1 give true, and the next call, with both G2, gives false. A
        /// pair missing from the list always gives true.
        /// </summary>
        public static bool IsReadRequired(String schName, String tblName) {
            if (alwaysRead) return true;

            bool f;
            int pos = findGuid(schName, tblName);
            if(pos < 0) 
                f = true;
            else {
                if (UpdateGuidList.guids[pos].dbGuid == UpdateGuidList.guids[pos].currentGuid) {
                    f = false;
                } else {
                    f = true;
                    UpdateGuidList.guids[pos].currentGuid = UpdateGuidList.guids[pos].dbGuid;
                }
            }

            return f;
        }

        /// <summary>
        /// Builds an entry holding only the two names to search with; returns its index, or a
        /// negative value whose complement is the insert position.
        /// </summary>
        public static int findGuid(String schName, String tblName) {
            UpdateGuids search = new UpdateGuids(schName, tblName);
            return guids.BinarySearch(search);
        }
    }


    public class UpdateGuids : IComparable<UpdateGuids> {
        public String SchemaName { get; set; }
        public String tableName { get; set; }
        public Guid dbGuid { get; set; }
        public Guid currentGuid { get; set; }

        public UpdateGuids() { }
        public UpdateGuids(String schemaName, String tableName) {
            SchemaName = schemaName;
            this.tableName = tableName;
        }

        public int CompareTo(UpdateGuids struc) {
            // Schema first, then table, both compared ignoring case, so "Corp" and "corp" find the
            // same entry.
            int t = String.Compare(this.SchemaName, struc.SchemaName, true);
            if (t == 0)
                t = String.Compare(this.tableName, struc.tableName, true);

            return t;
        }
    }

}
