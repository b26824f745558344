/*
 * Reads the list of investment inflation entries, each an id and a trimmed label, from the
 * corp.readInvestmentInflation stored procedure. It uses a data access object created for this
 * call under the name Inflation and destroys that object before returning.
 */
using System;
using System.Text;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Constants;
using System.Data;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public class investmentInflationCl
    {
        /// <summary>
        /// Both fields are set anew on each call to getInflationList.
        /// </summary>
        private IPhdAdo ado;
        private PhdSqlConnStrCl connStr;

        public phdBaseListCl<investmentInflationStruc> getInflationList()
        {
            investmentInflationStruc aStruc;
            phdBaseListCl<investmentInflationStruc> retList = new phdBaseListCl<investmentInflationStruc>();

            connStr = phdSqlDalCl.GetDefaultConnStr();
            ado = phdSqlDalCl.CreatePhdSqlDal("Inflation", connStr); // Creates the ado object and assigns it to the list of ado objects.
            ado.clearParameters();
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "corp.readInvestmentInflation";

            ado.openConnection();
            ado.ExecuteReader();
            while (ado.Read())
            {
                aStruc = new investmentInflationStruc();
                // Index is 0 based.
                aStruc.EscDeckId = ado.GetInt32(0);
                aStruc.Label = ado.GetString(1).Trim();

                retList.AddFromRead(aStruc);
            }
            ado.closeConnection();
            // The ado is taken off TableIdCl's list and its named entry is destroyed, so each call
            // works with a newly created object.
            TableIdCl.removeFromList(ado);
            phdSqlDalCl.DestroyPhdSqlDal("Inflation");
            return retList;
        }
    }  // End Class investmentInflationCl Implementation

    /// <summary>
    /// EscDeckId has an internal setter, so only code in this assembly fills it; its value comes
    /// from column 0 of the result.
    /// </summary>
    public class investmentInflationStruc
    {
        public int EscDeckId { get; internal set; }
        public string Label { get; set; }
    }  // End Struct investmentInflationStruc Implementation
}
