/*
 * Holds a display text paired with an integer, copied by value as a struct.
 */
namespace PRIVARA.Controls {
	public struct GranularityDisplay {
		public string Label { get; set; }

		public int Value { get; set; }
	}
}
