/*
 * SQL text listing databases named "Phd_..." in name order; firstDbName returns only the first.
 */
namespace PRIVARA.PhdSql.Tables.Base
{
    public static class readDbNamesConst
    {
        /// <summary>
        /// database_id &gt; 4 skips the system databases, and [_] matches a literal underscore
        /// instead of any character.
        /// </summary>
        public const string firstDbName = @"select top(1) d.name
        from sys.databases d	
        where d.database_id > 4 and 
              d.name like('Phd[_]%')
        order by d.name";

        public const string readAllDbNames = @"select d.name
        from sys.databases d	
        where d.database_id > 4 and 
              d.name like('Phd[_]%')
        order by d.name";
    }
}
