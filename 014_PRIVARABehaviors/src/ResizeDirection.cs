/*
 * Chooses whether resizing applies to columns, rows or both.
 */
namespace PRIVARA.Behaviors
{
	public enum ResizeDirection
	{
		Columns,
		Rows,
		Both
	}
}
