/*
 * Lists the databases on the connected server whose names start with Phd_, skipping the four
 * system databases by requiring a database id above 4. Both methods run a text query. Each opens
 * the connection only when it is not already open, and closes it again only in that case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Base
{
    /// <summary>Read the PhD database names</summary>
    public class readDbNames
    {
        private IPhdAdo ado;

        public readDbNames(IPhdAdo ado)
        {
            this.ado = ado;
        }

        /// <summary>
        /// Returns the alphabetically first match, trimmed, or an empty string when there is none.
        /// </summary>
        public string firstDatabaseName()
        {
            string dbName = string.Empty;
            bool disconnect = false;

            ado.clearParameters();
            ado.AddInputParameter<int>("placeHolder", 0);
            ado.CmdType = CommandType.Text;
            // The bracketed underscore matches only a literal underscore, since a bare underscore
            // in LIKE stands for any single character.
            ado.CmdText = @"select top(1) d.name
        from sys.databases d	
        where d.database_id > 4 and 
              d.name like('Phd[_]%')
        order by d.name";

            if (ado.State != ConnectionState.Open)
            {
                ado.openConnection();
                disconnect = true;
            }

            ado.ExecuteReader();

            if (ado.Read())
            {
                dbName = ado.GetString(0).Trim();
            }

            if ((disconnect) && (ado.State != ConnectionState.Closed))
            {
                ado.closeConnection();
            }

            return dbName;
        }

        /// <summary>
        /// Returns every match in name order, trimmed. The list is empty when nothing matches.
        /// </summary>
        public List<string> readAllDatabaseNames()
        {
            bool disconnect = false;

            ado.clearParameters();
            ado.AddInputParameter<int>("placeHolder", 0);
            ado.CmdType = CommandType.Text;
            ado.CmdText = @"select d.name
        from sys.databases d	
        where d.database_id > 4 and 
              d.name like('Phd[_]%')
        order by d.name";

            if (ado.State != ConnectionState.Open)
            {
                ado.openConnection();
                disconnect = true;
            }

            List<string> dbNames = new List<string>();

            ado.ExecuteReader();

            while (ado.Read())
            {
                dbNames.Add(ado.GetString(0).Trim());
            }

            if ((disconnect) && (ado.State != ConnectionState.Closed))
            {
                ado.closeConnection();
            }

            return dbNames;
        }
    }
}
