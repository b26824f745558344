/*
 * Splits SQL text into batches and runs them one at a time on a supplied ISqlExecutor, checking
 * for cancellation before each batch and reporting progress to the shared progress sink. A
 * SqlException from any batch is rewrapped as PackageSqlException carrying the batch's script name
 * and text, and no later batch runs.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

namespace Package
{
    public class SqlBatchExecutor : ISqlBatchExecutor
    {
        private readonly CancellationToken m_CancellationToken;
        private readonly IPackageProgress<ProgressStatus> m_Progress;

        public SqlBatchExecutor(CancellationToken cancellationToken, IPackageProgress<ProgressStatus> progress)
        {
            m_CancellationToken = cancellationToken;
            m_Progress = progress;
        }

        public void RunSqlText(string sql, string sqlScriptName, string displayMessage, ISqlExecutor executor)
        {
            // Null or whitespace text, such as an unset post-deploy script, runs nothing and
            // reports no progress.
            if (string.IsNullOrWhiteSpace(sql))
                return;
            // The lambda captures index and increments it for each element, numbering batches 0,
            // 1, 2 in split order; ToList makes that numbering happen exactly once.
            int index = 0;
            List<string> stringBatches = BatchSplitter.Split(sql).ToList();
            List<SqlBatch> batches =
                stringBatches.Select(x => new SqlBatch(x, index++, sqlScriptName)).
                    ToList();
            RunSql(executor, batches, 0, batches.Count, displayMessage);
        }

        private static bool ShouldOutputProgress(int index, int totalCount, int maxReports)
        {
            // With fewer batches than maxReports every batch reports. Otherwise a batch reports
            // when its index is a multiple of totalCount/(maxReports-1): 20 batches with
            // maxReports 5 give a step of 5, so indexes 0, 5, 10 and 15 report.
            if (totalCount < maxReports)
                return true;
            return (index%(totalCount/(maxReports - 1))) == 0;
        }

        private void RunSql(ISqlExecutor executor, SqlBatch batch)
        {
            // Checked before each batch, so cancelling stops the run between batches but never
            // during one.
            m_CancellationToken.ThrowIfCancellationRequested();
            string sql = batch.Sql;
            try
            {
                executor.ExecuteNonQuery(sql);
            }
            catch (SqlException ex)
            {
                // Batches built by RunSqlText have no assembly name, so FileName is null in this
                // case.
                throw new PackageSqlException(batch.AssemblyName, batch.SqlScriptName, sql, ex);
            }
        }

        private void RunSql(ISqlExecutor executor, IEnumerable<SqlBatch> batches, int offset, int totalCount, string message)
        {
            foreach (SqlBatch batch in batches)
            {
                // The percentage uses integer division: batch 3 of 8 reports 100*3/8 = 37.
                int batchIndex = batch.BatchIndex + offset;
                if (ShouldOutputProgress(batchIndex, totalCount, 5))
                    m_Progress.Report(message, 100 * batchIndex /totalCount);
                RunSql(executor, batch);
            }
            // Reported after the loop even when there were no batches, so each script finishes at
            // 100.
            m_Progress.Report(message, 100);
        }
    }
}
