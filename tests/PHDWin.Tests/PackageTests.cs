/*
 * Tests how the packager reads its command line and splits SQL into batches. FromArgs turns slash
 * switches into options. It throws PackageException when required switches are missing, and
 * ShowHelpException for help, unknown switches or switches without a leading slash.
 */
using System.Linq;
using Package;
using Packager;
using Xunit;

namespace PHDWin.Tests
{
    public class PackageTests
    {
        [Fact]
        public void FromArgs_ReadsSwitchesCaseInsensitivelyAndSplitsOnTheFirstColon()
        {
            // Only the first colon splits name from value, so tcp:h,1433 stays whole; with no user
            // name given, integrated security is chosen, and /createdatabasesql sets MakeDatabase.
            var options = PackageExecutorOptions.FromArgs(new[] { "/SERVER:tcp:h,1433", "/database:D", "/createdatabasesql:x.sql" });

            Assert.Equal("tcp:h,1433", options.ServerName);
            Assert.Equal("D", options.DatabaseName);
            Assert.True(options.MakeDatabase);
            Assert.True(options.IntegratedSecurity);
        }

        [Theory]
        [InlineData("You must specify /database", "/server:s")]
        [InlineData("You must specify both /username and /password", "/server:s", "/database:d", "/username:u")]
        public void FromArgs_RefusesMissingSwitches(string message, params string[] args)
        {
            Assert.Contains(message, Assert.Throws<PackageException>(() => PackageExecutorOptions.FromArgs(args)).Message);
        }

        [Theory]
        [InlineData("Command line options:", "/help")]
        [InlineData("Unrecognized switch bogus", "/bogus")]
        [InlineData("Switches need to begin with /", "server:s")]
        public void FromArgs_ShowsHelpForHelpAndUnknownSwitches(string message, string arg)
        {
            Assert.StartsWith(message, Assert.Throws<ShowHelpException>(() => PackageExecutorOptions.FromArgs(new[] { arg })).Message);
        }

        [Fact]
        public void BatchSplitter_SplitsOnGoLinesOnly()
        {
            // These lines split: GO after CRLF, lowercase go with a semicolon, and two GO lines in
            // a row, which leave no empty batch. These do not split: GO inside quotes, comments or
            // brackets, GO after other text, and GOTO.
            var batches = BatchSplitter.Split("select 1\r\nGO\r\nselect 'GO'\ngo;\n-- GO\n/* GO */ select [GO]\nGO\nGO\n  SELECT 1 GO\nGOTO x").ToList();

            Assert.Equal(4, batches.Count);
            Assert.Equal("select 1", batches[0].Trim());
            Assert.Equal("select 'GO'", batches[1].Trim());
            Assert.Equal("-- GO\n/* GO */ select [GO]", batches[2].Trim());
            Assert.Equal("SELECT 1 GO\nGOTO x", batches[3].Trim());
        }
    }
}
