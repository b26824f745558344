/*
 * Loads one product's daily production history for the graphs, taking it from batch-print case
 * data or from the current case, and supplies a comparer that orders daily records by ascending
 * production day.
 */
using System.Collections.Generic;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.Graphics {
	/// <summary>
	/// This is a class to compares and sort the Daily data
	/// </summary>
	class DailyDateSort : IComparer<CaseDailyProductionStruc> {

		#region IComparer<CaseDailyProductionStruc> Members

		public int Compare(CaseDailyProductionStruc x, CaseDailyProductionStruc y) {
			if (x.ProductionDay > y.ProductionDay) {
				return 1;
			} else if (x.ProductionDay < y.ProductionDay) {
				return -1;
			}
			return 0;
		}

		#endregion
	}

	public static class DailyHistoryUtil {
		private static DailyDateSort dailyDateSort = new DailyDateSort();
	    public static List<CaseDailyProductionStruc> GetDailyHistory(GraphsCaseDataModel caseData, int corpProductId) {
			List<CaseDailyProductionStruc> dailyHistory = null;
			// The days requested are the daily setting's Id times 30, so Id 3 asks for 90 days.
			int numDays = GraphSettingsViewModel.Instance.DailyItem.Id * 30;
			// Any exception, and the case with no source (not batch print and no current case),
			// ends in an empty list rather than null, so callers can iterate the result directly.
			try {
				if (caseData != null && caseData.IsBatchPrint) {
					dailyHistory = caseData.GetDailyHistory(corpProductId, numDays);
				} else if (Common.CurrentUser.CurrentCaseId > 0) {
					var ccClass = caseData.GetCurrentCaseClassData();
					if (ccClass != null) {
						dailyHistory = ccClass.GetDailyProductionGraph(corpProductId, numDays);
					}
				}
			} catch { dailyHistory = null; }
			if (dailyHistory == null) {
				dailyHistory = new List<CaseDailyProductionStruc>();
			}
			return dailyHistory;
		}
	}
}
