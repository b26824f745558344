/*
 * A report id, name and description bundled as one value.
 */
namespace PRIVARA.ViewModels
{
	public struct ReportTaskStruc
	{
		public int RptId;
		public string ReportName;
		public string Description;
	}
}
