using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using PRIVARA.Common;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.Resources;

#pragma warning disable CA1720 // Identifier 'double' contains type name

namespace PRIVARA.Graphics {

	#region ScenarioListComparer
	/// <summary>
	/// Orders scenarios by ascending corpScenarioId.
	/// </summary>
	public class ScenarioListComparer : System.Collections.Generic.IComparer<ScenarioInfoStruct> {
		int System.Collections.Generic.IComparer<ScenarioInfoStruct>.Compare(ScenarioInfoStruct sis1, ScenarioInfoStruct sis2) {
			if (sis1.corpScenarioId > sis2.corpScenarioId) {
				return 1;
			} else if (sis1.corpScenarioId < sis2.corpScenarioId) {
				return -1;
			}
			return 0;
		}
	}
	#endregion


	/// <summary>
	/// End point of a no skip period: the date, the product cum at that date, and whether the entry
	/// has been used.
	/// </summary>
	public struct NoSkipInfoStruct {

		/// <summary>
		/// an end date for the given no skip period
		/// </summary>
		public DateTime endDate;
		/// <summary>
		/// the cum of the product at end of the no skip period
		/// </summary>
		public double endCum;
		/// <summary>
		/// a flag saying whether or not this struct has been used yet
		/// </summary>
		public bool used;

		/// <summary>
		/// Resets to CurrentUser.DefaultDate, a zero cum and unused.
		/// </summary>
		public void Clear() {
			endDate = CurrentUser.DefaultDate;
			endCum = 0;
			used = false;
		}
	}
}
#pragma warning restore CA1720 // Identifier 'double' contains type name
