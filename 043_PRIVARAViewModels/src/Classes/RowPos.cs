/*
 * Two row positions; Middle is zero and so the default value.
 */
namespace PRIVARA.ViewModels.Classes
{
	public enum RowPos
	{
		Middle, First
	}
}
