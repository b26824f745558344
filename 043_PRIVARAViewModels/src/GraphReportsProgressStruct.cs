/*
 * Mutable progress record for one report: its id, an increment count and two flags.
 */
namespace PRIVARA.ViewModels
{
	public struct GraphReportsProgressStruct
	{
		public int reportId;
		public int incrementCount;
		public bool incrementProgress;
		public bool completed;

	}
}
