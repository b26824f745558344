/*
 * Carries an id, a label and a protection level for one selectable item.
 */
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Rpt.BatchPrint {
	public class supportStruc {
		public int Id { get; set; }
		public string label { get; set; }
		public ProtectionLevels ProtectionLevel { get; set; }
	}
}
