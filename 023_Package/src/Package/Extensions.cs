/*
 * Adds Report overloads that wrap either a composite-format message or a message with a percentage
 * into a ProgressStatus.
 */
namespace Package
{
    public static class Extensions
    {
        public static void Report(this IPackageProgress<ProgressStatus> progress, string message, params object[] args)
        {
            progress.Report(new ProgressStatus(string.Format(message, args)));
        }

        public static void Report(this IPackageProgress<ProgressStatus> progress, string message, int percentage)
        {
            progress.Report(new ProgressStatus(message, percentage));
        }
    }
}
