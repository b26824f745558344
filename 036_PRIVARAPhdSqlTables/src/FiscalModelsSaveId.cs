/*
 * Orders save ids by the first '/'-separated segment of hid after its first character, so sorting
 * groups ids sharing that segment; hid needs at least one character.
 */
using System;

namespace PRIVARA.PhdSql.Tables {
	internal class FiscalModelsSaveId : IComparable<FiscalModelsSaveId> {
		internal int modelId;

		public int CompareTo(FiscalModelsSaveId struc)
		{
			int returnValue = 0;
			string[] thisParts = hid.Substring(1).Split(new char[] { '/' });
			string[] otherParts = struc.hid.Substring(1).Split(new char[] { '/' });
			if (otherParts.Length == 0) {
				returnValue = -1;
			} else {
				returnValue= thisParts[0].CompareTo(otherParts[0]);
			}
			return returnValue;
		}

		internal string hid = String.Empty;
    }
}
