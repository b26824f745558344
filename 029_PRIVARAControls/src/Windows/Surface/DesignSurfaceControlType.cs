/*
 * Eight control kinds for the Surface design code, including expanders and annotations.
 */
namespace PRIVARA.Controls.Windows.Surface
{
	public enum DesignSurfaceControlType
	{
		Label,
		Rectangle,
		Picture,
		TabControl,
		Grid,
		Expander,
		Annotation,
		StackPanel
	}
}
