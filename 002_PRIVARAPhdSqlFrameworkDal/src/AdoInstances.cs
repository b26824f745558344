/*
 * Pairs an IPhdAdo instance with a string id and a caller label; entries compare by id, ignoring
 * case, and TableIdCl uses CompareTo to find an entry when removing it.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Framework.Dal
{
	public class AdoInstances : IComparable<AdoInstances>,IComparer<AdoInstances>
	{
		public volatile IPhdAdo ado;
		public volatile string id;
		public string callerName;

		#region IComparable<AdoInstances> Members

		public int CompareTo(AdoInstances struc)
		{
      return string.Compare(this.id, struc?.id, true);
		}

		#endregion

		#region IComparer<AdoInstances> Members

		public int Compare(AdoInstances x, AdoInstances y)
		{
			return string.Compare(x.id, y?.id, true);
		}

		#endregion
	}
}
