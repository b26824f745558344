/*
 * Reports progress as one line written to both the debug log and the console. E.g. 50 and "Done"
 * give "50%: Done", while a negative percentage or a blank message is left out together with the
 * separator.
 */
using System;
using System.Linq;

namespace Package
{
    public class ConsoleProgress : IPackageProgress<ProgressStatus>
    {
        public void Report(ProgressStatus args)
        {
            var percentage = args.Percentage >= 0 ? args.Percentage + "%" : "";
            var messageText = String.IsNullOrWhiteSpace(args.Message) ? "" : args.Message;
            var line = JoinWhereNotEmpty(percentage, messageText);
            DatabasePackage.Package.DebugLogger.Log(line);
            Console.WriteLine(line);
        }

        private static string JoinWhereNotEmpty(string percent, string text)
        {
            const string separator = ": ";

            var elements = new[] { percent, text };

            var filtered = elements.Where(x => !string.IsNullOrWhiteSpace(x));

            return string.Join(separator, filtered);
        }
    }
}
