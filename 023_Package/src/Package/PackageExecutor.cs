/*
 * Drives one deployment run: it reports the start, switches the working directory to the folder of
 * the executing assembly, and obtains an ISqlExecutor from the database creator. It then runs
 * every schema batch, every data batch and finally the post-deploy script through the batch
 * executor, all on that one executor. The provider supplies scripts, the batch executor splits and
 * runs them, and the creator makes the connection; the executor is disposed first as the using
 * blocks close, and the old directory is restored after it.
 */
using System.IO;
using System.Reflection;

namespace Package
{
    public class PackageExecutor
    {
        private readonly PackageExecutorOptions m_PackageExecutorOptions;
        private readonly IPackageProgress<ProgressStatus> m_Progress;
        private readonly ISqlBatchProvider m_SQLBatchProvider;
        private readonly ISqlBatchExecutor m_BatchExecutor;
        private readonly IDatabaseCreator m_DatabaseCreator;

        public PackageExecutor(PackageExecutorOptions options,
                               ISqlBatchProvider sqlBatchProvider,
                               ISqlBatchExecutor batchExecutor,
                               IDatabaseCreator databaseCreator,
                               IPackageProgress<ProgressStatus> progress)
        {
            m_PackageExecutorOptions = options;
            m_Progress = progress;
            m_SQLBatchProvider = sqlBatchProvider;
            m_BatchExecutor = batchExecutor;
            m_DatabaseCreator = databaseCreator;
        }

        public void Run()
        {
            m_Progress.Report("Starting execution", 0);

            // Relative paths such as PostSqlFile resolve against this folder while the using block
            // is open, because File.ReadAllText uses the process working directory.
            string rootDirName =
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            using (new TemporaryCurrentDirectory(rootDirName))
            using (ISqlExecutor executor = m_DatabaseCreator.CreateDatabase())
            {
                ExecutePackage(executor);
                // With SqlBatchProvider, a null PostSqlFile yields null text, and RunSqlText
                // returns early on null or whitespace text, so an unset post script runs nothing.
                string postDeploySql = m_SQLBatchProvider.ReadFile(m_PackageExecutorOptions.PostSqlFile);
                m_BatchExecutor.RunSqlText(postDeploySql, Path.GetFileName(m_PackageExecutorOptions.PostSqlFile), 
               "Running post-deploy script...", executor);
            }

            // Not reached when any batch throws, because the exception leaves Run before this
            // report.
            m_Progress.Report("Complete", 100);
        }

        private void ExecutePackage(ISqlExecutor executor)
        {
            // All schema batches run before any data batch, in list order, and the first failing
            // batch stops the whole run.
            foreach (var batch in m_SQLBatchProvider.SchemaBatches)
                m_BatchExecutor.RunSqlText(batch.Sql, batch.SqlScriptName, 
            "Running schema script...", executor);

            foreach (var batch in m_SQLBatchProvider.DataBatches)
                m_BatchExecutor.RunSqlText(batch.Sql, batch.SqlScriptName, 
            "Running data script...", executor);
        }
    }
}
