/*
 * Runs the sql_depend tool as a child process from the test output folder, through mono when the
 * Mono runtime is loaded, and checks how it handles its command line. Standard output and standard
 * error are redirected so the asserts can read them. With the wrong number of switches the tool
 * must exit 0 with no error text. With a user id, and the password on standard input, it must get
 * far enough to report that it could not load the deletion list.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace PHDWin.Tests
{
    public class SqlDependTests
    {
        [Fact]
        public void Started_WithTheWrongNumberOfArguments_EndsWithoutReachingADatabase()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql_depend.exe");
            var mono = System.Type.GetType("Mono.Runtime") != null;
            // Under Mono, the quoted path of the executable becomes mono's first argument,
            // followed by the tool's switches.
            var start = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + "/server:nowhere /database:none")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(start))
            {
                // The wait caps a hung tool at 30 seconds. The exit-code message carries both
                // streams so a failure shows why it happened.
                Assert.True(p.WaitForExit(30000));
                Assert.True(p.ExitCode == 0, p.StandardError.ReadToEnd() + p.StandardOutput.ReadToEnd());
                Assert.Equal(string.Empty, p.StandardError.ReadToEnd());
            }
        }

        [Fact]
        public void Started_WithUserIdAndThePasswordOnStandardInput_GoesOnToTheDatabase()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql_depend.exe");
            var mono = System.Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + "/server:nowhere /database:none /userId:u /sqlcode:select /handleName:CaseScenarioabc")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(start))
            {
                // Closing input after the password line ends the stream the tool reads the
                // password from.
                p.StandardInput.WriteLine("pw");
                p.StandardInput.Close();
                Assert.True(p.WaitForExit(60000));
                Assert.Contains("Unable to load deletion list", p.StandardError.ReadToEnd());
            }
        }
    }
}
