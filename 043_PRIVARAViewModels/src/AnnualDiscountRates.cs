/*
 * Holds one character code paired with a string value; no behavior.
 */
namespace PRIVARA.ViewModels
{
	public class AnnualDiscountRates
	{
		public char Pw { get; set; }
		
		public string Value { get; set; }
	}
}
