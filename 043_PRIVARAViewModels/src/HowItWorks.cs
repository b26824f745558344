/*
 * Four enums naming directions, item selectors, item host kinds and positions; two of them include
 * NotAnItem.
 */
namespace PRIVARA.ViewModels
{
    public enum HowItWorksDirections
	{
		Up,
		Down,
		Left,
		Right
	}
	public enum HowItWorksItemSelectors
	{
		First,
		Last,
		Middle,
		Active,
		All,
		None,
		NotAnItem
	}
	public enum HowItWorksItemsHostTypes
	{
		XamDataGrid,
		TreeView,
		NotAnItem
	}
	public enum HowItWorksPositions
	{
		Top,
		Bottom,
		Left,
		Right
	}
}
