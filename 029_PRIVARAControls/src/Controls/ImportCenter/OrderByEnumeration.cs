/*
 * Sort order choices: none, ascending or descending.
 */
namespace PRIVARA.Controls.Controls.ImportCenter
{
	public enum OrderByEnumeration
	{
		None,
		ASC,
		DESC
	}
}
