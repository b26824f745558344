/*
 * Two placement choices; Top is zero and so the default value.
 */
namespace PRIVARA.ViewModels.Classes
{
	public enum PlaceEnum
	{
		Top,
		Bottom
	}
}
