/*
 * Pairs a display string with a public integer index field; no behavior.
 */
namespace PRIVARA.ViewModels
{
	public class ListBoxData
	{
		public string Value { get; set; }

		public int Index;
	}
}
