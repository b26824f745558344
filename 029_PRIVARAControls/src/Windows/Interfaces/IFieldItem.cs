namespace PRIVARA.Controls.Windows.Interfaces
{
	/// <summary>
	/// A form designer control bound to one field of a table.
	/// </summary>
	public interface IFieldItem
	{
	}
}
