/*
 * Tests the database transfer tool's handling of its command-line XML in two ways. In process,
 * ReadNodes fills a list of nine elements from the children of the Database node. Out of process,
 * the built executable runs under mono with a private HOME, so its registry writes land in a
 * temporary folder. The shared Xml template takes the direction through its single {0}
 * placeholder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using databaseTransfer;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace PHDWin.Tests
{
    public class DatabaseTransferTests
    {
        /// <summary>
        /// Database has nine children in a fixed order, and only Direction changes between tests;
        /// the process test backslash-escapes the quotes so mono passes the whole document to the
        /// tool as one argument.
        /// </summary>
        const string Xml = "<Transfer> <Database> <DatabaseServer>srvA</DatabaseServer> <DatabaseName>Phd_Sample</DatabaseName> <DatabaseUser></DatabaseUser> <DatabasePassword></DatabasePassword> <Direction>{0}</Direction> <Filename>f.phz3</Filename> <FilePath>/p</FilePath><WorkDir>/w</WorkDir><Phz3Password>pw</Phz3Password></Database> </Transfer>";

        [Fact]
        public void ReadNodes_FillsTheNodesByPositionWhateverTheirTags()
        {
            var nodes = new List<cmdLineElement>();
            // ReadNodes writes into elements that already exist rather than appending, so the list
            // is pre-sized to the nine children; the result still has nine values, not eighteen.
            for (int i = 0; i < 9; i++) nodes.Add(new cmdLineElement { nodeValue = string.Empty });

            // Reading starts at DatabaseServer, the first child, so element i receives the i-th
            // child's text, and the two empty tags give empty strings at positions 2 and 3.
            new transXmlParser(string.Format(Xml, "Out")).ReadNodes("/Transfer/Database/DatabaseServer", nodes);

            Assert.Equal(new[] { "srvA", "Phd_Sample", "", "", "Out", "f.phz3", "/p", "/w", "pw" }, nodes.ConvertAll(n => n.nodeValue));
        }

        [Fact]
        public void Started_WithAnUnknownDirection_ClearsTheTransferErrorLogValueInMonosRegistryAndEnds()
        {
            var home = Path.Combine(Path.GetTempPath(), "phdwin-tests-" + Guid.NewGuid().ToString("N"));
            // Mono keeps the CurrentUser registry as files under $HOME/.mono/registry, one
            // values.xml per key, so seeding this file gives the tool a stale TransferErrLog value
            // to clear.
            var values = Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "privara consultants", "phd", "values.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(values));
            File.WriteAllText(values, "<values><value name=\"TransferErrLog\" type=\"string\">old.log</value></values>");
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "databaseTransfer.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + string.Format(Xml, "Nowhere").Replace("\"", "\\\"") + "\"")
            { UseShellExecute = false, RedirectStandardError = true, WorkingDirectory = home };
            start.EnvironmentVariables["HOME"] = home;
            using (var p = Process.Start(start))
            {
                // The run is bounded to one minute, and a non-zero exit code reports the tool's
                // standard error as the failure message.
                Assert.True(p.WaitForExit(60000));
                Assert.True(p.ExitCode == 0, p.StandardError.ReadToEnd());
            }
            var value = XDocument.Load(values).Root.Elements("value").Single(v => (string)v.Attribute("name") == "TransferErrLog");
            Assert.Equal("", value.Value);
            Directory.Delete(home, true);
        }
    }
}
