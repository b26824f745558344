/*
 * Immutable record of one SQL batch: its text, its position within the script it came from, and
 * optional script and assembly names used in error reports.
 */
namespace Package
{
    public class SqlBatch
    {
        /// <summary>
        /// The sourceFileName argument is stored as SqlScriptName; both names default to null when
        /// omitted.
        /// </summary>
        public SqlBatch(string sql, int batchIndex,
                        string sourceFileName = null,
                        string assemblyName = null)
        {
            BatchIndex = batchIndex;
            Sql = sql;
            AssemblyName = assemblyName;
            SqlScriptName = sourceFileName;
        }

        public int BatchIndex { get; private set; }
        public string Sql { get; private set; }
        public string AssemblyName { get; private set; }
        public string SqlScriptName { get; private set; }
    }
}
