/*
 * Wires up one deployment: it builds the batch executor, the executor provider, the resource-based
 * batch provider and the database creator around the given options, progress sink and token. It
 * then runs PackageExecutor.Run on a background task and returns that task.
 */
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DatabasePackage.Package;
using Packager;

namespace Package.UI
{
    public class DeploymentExecutor : IDeploymentExecutor
    {

        public Task Run(PackageExecutorOptions options, IPackageProgress<ProgressStatus> progress, CancellationToken token)
        {
            var sqlBatchExecutor = new SqlBatchExecutor( token, progress);
            var sqlExecutorProvider = new SqlExecutorProvider();
            // Resources are read here, on the calling thread, so an unrecognised script type
            // throws before any task starts.
            var sqlBatchProvider = new SqlBatchProvider(typeof(DeploymentExecutor).Assembly);
            var databaseCreator = new DatabaseCreator(options, sqlExecutorProvider, sqlBatchExecutor, 
		    progress,sqlBatchProvider, new Time());
            var packageExecutor = new PackageExecutor( options, sqlBatchProvider, sqlBatchExecutor, 
			databaseCreator, progress);
            // The same token also went to the batch executor, so cancelling can stop the run
            // before it starts or between batches.
            return Task.Factory.StartNew(packageExecutor.Run, token);
        }
    }
}
