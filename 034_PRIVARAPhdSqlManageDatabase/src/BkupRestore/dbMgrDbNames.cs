using System;

namespace PRIVARA.PhdSql.ManageDatabase.BkupRestore
{
    public class dbMgrDbNames
    {
        public string FullName { get; internal set; }
        public string DisplayName { get; internal set; }
        string owner;
        public string Owner
        {
            // Strips a DOMAIN\ prefix, so "CORP\jsmith" gives "jsmith". Throws if the owner was
            // never set.
            get {
                int retDex = owner.LastIndexOf("\\");
                if (retDex > 0)
                    return owner.Substring(retDex + 1);
                else return owner; 
                }
            internal set { owner = value; }
        }
        public DateTime CreationDate { get; internal set; } 
    }
}
