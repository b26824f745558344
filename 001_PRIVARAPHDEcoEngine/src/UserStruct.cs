/*
 * Plain value type grouping a user id with a name and host.
 */
namespace PRIVARA.PHD.EcoEngine {
	public struct UserStruct {
		public int UserId;
		public string Name;
		public string Host;

		/// <summary>
		/// Yields Name alone, so a null Name returns null.
		/// </summary>
		public override string ToString() {
			return Name;
		}
	}
}
