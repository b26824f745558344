/*
 * Pairs an IPhdAdo with a string id and orders such pairs by id, ignoring case.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.CreateDal
{
    public class AdoInstances : IComparable<AdoInstances>, IComparer<AdoInstances>
    {
            #region IComparable<AdoInstances> Members

        public int CompareTo(AdoInstances struc)
        {
            // A null argument counts as a null id, which string.Compare sorts before any non-null
            // id.
            return (string.Compare(id, struc != null ? struc.id : null, true));
        }
            #endregion


            #region IComparer<AdoInstances> Members

        public int Compare(AdoInstances x, AdoInstances y)
        {
            return (string.Compare(x.id, y != null ? y.id : null, true));
        }

            #endregion


        public volatile IPhdAdo ado;
        public volatile string id;

    }

}
