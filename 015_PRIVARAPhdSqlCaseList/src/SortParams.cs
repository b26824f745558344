/*
 * Holds a parameter label, value and DbType as public fields, each set by the constructor.
 */
using System;
using System.Data;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.ManageDatabase;

namespace PRIVARA.PhdSql.CaseList
{
    public class SortParams
    {
        public string pLabel;
        public Object pValue;
        public DbType pType;

        public SortParams(String l, Object v, DbType pt)
        {
            pLabel = l;
            pValue = v;
            pType = pt;
        }
    
    }
}
