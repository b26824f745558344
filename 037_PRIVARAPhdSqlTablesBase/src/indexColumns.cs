/*
 * Holds one index column's label and its primary-key, cluster and identity flags.
 */
namespace PRIVARA.PhdSql.Tables.Base
{
    public class indexColumns
    {
        public string colLabel;
        public bool isPk;
        public byte isCluster;
        public bool isIdentity;
    }
}
