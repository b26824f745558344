/*
 * When a designer adorner is shown: always, only selected, or only unselected.
 */
namespace PRIVARA.Controls.Form_Builder.ControlsFactory.Adorners
{
	public enum DesignerAdornerVisibility
	{
		Always,
		OnlyWhenSelected,
		OnlyWhenNotSelected
	}
}
