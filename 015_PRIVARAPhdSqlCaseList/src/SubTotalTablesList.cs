using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.CaseList
{
    /// <summary>
    /// The case list tables (metaData.Tables) by id, giving a subtotal row the table and alias
    /// its select column reads from.
    /// </summary>
    public class SubTotalTablesList
    {
        private Dictionary<int, string> tables = new Dictionary<int, string>();
        private Dictionary<int, string> aliases = new Dictionary<int, string>();

        public void LoadTables()
        {
            bool closeIt = false;
            IPhdAdo ado = phdSqlDalCl.CreatePhdSqlDal(false);

            tables.Clear();
            aliases.Clear();
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText = "select lt.C_ListTablesId, lt.TableName, lt.Alias from metaData.Tables lt;";
            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    closeIt = true;
                }
                ado.ExecuteReader();
                while (ado.Read())
                {
                    tables[ado.GetInt32(0)] = ado.GetString(1).Trim();
                    aliases[ado.GetInt32(0)] = ado.GetString(2).Trim();
                }
                ado.CloseReader();
            }
            finally
            {
                if (closeIt && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }

        /// <summary>
        /// "table alias" for the table id; an id code column's alias carries the id code id, as
        /// its select column does. An unknown id gives an empty string.
        /// </summary>
        public string getTableName(int tableId, int idCodeId)
        {
            if (!tables.ContainsKey(tableId))
                return string.Empty;
            return tables[tableId] + " " + aliases[tableId] + (idCodeId > 0 ? idCodeId.ToString() : string.Empty);
        }
    }
}
