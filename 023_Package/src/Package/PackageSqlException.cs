/*
 * Carries a SQL Server failure together with the name stored as the batch's assembly, the script
 * name and the SQL text that was running, so callers can show where a batch failed; its Message is
 * the SqlException's message.
 */
using System.Data.SqlClient;

namespace Package
{
    public class PackageSqlException : PackageException
    {
        private readonly string m_FileName;
        private readonly string m_SqlScriptName;
        private readonly string m_ExecutedSql;

        /// <summary>
        /// innerException must not be null, because its Message is read to build the base message.
        /// </summary>
        public PackageSqlException(string fileName, string sqlScriptName, string sql, SqlException innerException)
            : base(innerException.Message, innerException)
        {
            m_FileName = fileName;
            m_SqlScriptName = sqlScriptName;
            m_ExecutedSql = sql;
        }

        public string FileName { get { return m_FileName; } }
        public string SqlScriptName { get { return m_SqlScriptName; } }
        public string ExecutedSql { get { return m_ExecutedSql; } }

        public override string ToString()
        { 
			// The base text is trimmed of trailing whitespace so that each extra field starts on
			// its own line.
			return string.Format("{0}\nFile name: {1}\nSQL script name: {2}\nExecuted SQL: {3}", 
            base.ToString().TrimEnd(), FileName, SqlScriptName, ExecutedSql); 
		}
    }
}
