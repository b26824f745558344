/*
 * Holds one data-access object, which the constructor gets from phdSqlDalCl.CreatePhdSqlDal with
 * the argument true.
 */
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables
{
    public class InterestLabelsClass
    {
        private IPhdAdo ado;
        public InterestLabelsClass()
        {
            this.ado = phdSqlDalCl.CreatePhdSqlDal(true);
        }
        
    
    }
}
