/*
 * Layout choices: automatic arrangement or explicit positions.
 */
namespace PRIVARA.Controls.Windows.Special
{
	public enum LayoutModes
	{
		Automatic,
		Positional
	}
}
