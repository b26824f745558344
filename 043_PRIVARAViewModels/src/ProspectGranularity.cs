/*
 * Time step for prospects: daily as 0 or monthly as 1.
 */
namespace PRIVARA.ViewModels
{
	public enum ProspectGranularity
	{
		Day = 0,
		Month = 1
	}
}
