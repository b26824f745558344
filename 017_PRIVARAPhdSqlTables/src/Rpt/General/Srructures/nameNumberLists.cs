/*
 * Loads graph names and slot numbers from the reports stored procedure into two string lists. The
 * procedure is given the name of the connection's current database.
 */
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Rpt.General.Srructures {
	public class nameNumberLists {
		public List<string> graphNames;
		public List<string> slotNumbers;
		public nameNumberLists() {
			graphNames = new List<string>();
			slotNumbers = new List<string>();
		}
		/// <summary>
		/// Each call appends to the existing lists without clearing them, so calling it twice
		/// duplicates entries.
		/// </summary>
		public void fillLists(IPhdAdo ado) {
			bool openedHere = false;
			ado.clearParameters();
			ado.AddInputParameter<string>("databaseName", ado.getConnection().Database);
			ado.CmdType = CommandType.StoredProcedure;
			ado.CmdText = "phdReports.rptMeta.LoadNamesNumbers";
			// The connection is opened only if it is not already open, and the flag records that,
			// so that only a connection opened here gets closed.
			if (ado.State != ConnectionState.Open) {
				ado.openConnection();
				openedHere = true;
			}
			ado.ExecuteReader();
			while (ado.Read()) {
				graphNames.Add(ado.GetString(0).Trim());
			}
			// The second result set is optional; if it is missing, slotNumbers stays empty.
			if (ado.NextResultSet()) {
				while (ado.Read()) {
					// Slot numbers are stored one higher than in the database and as text, so a
					// stored 0 becomes "1".
					slotNumbers.Add(System.Convert.ToString(ado.GetInt32(0) + 1).Trim());
				}
			}
			if (openedHere && ado.State != ConnectionState.Closed) { ado.closeConnection(); }
		}
	}
}
