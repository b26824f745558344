/*
 * Pairs an integer sequence number with a column label; no behavior.
 */
namespace PRIVARA.ViewModels
{
	public class SubTotalViewModel : PhdBaseViewModel 
	{

		public int Sequence { get; set; }

		public string ColumnLabel { get; set; }
	}
}
