/*
 * Twelve control kinds for a design surface, distinct from the same-named Surface enum.
 */
namespace PRIVARA.Controls.Windows.Special
{
	public enum DesignSurfaceControlType
	{
		Label,
		Rectangle,
		Grid,
		Picture,
		TabControl,
		TextBox,
		Checkbox,
		Combobox,
		FieldLabel,
		FieldTextBox,
		MultiCombobox,
		FieldCheckBox
	}
}
