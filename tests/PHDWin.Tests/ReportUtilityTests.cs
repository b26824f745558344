/*
 * Tests the report utility's reader for XML arguments and the report setup that starts from
 * registry settings.
 */
using System.Collections.Generic;
using PRIVARA.ReportUtility;
using Xunit;

namespace PHDWin.Tests
{
    public class ReportUtilityTests
    {
        [Fact]
        public void ReadNodes_ReadsEachSiblingOfTheStartNodeSortedByName()
        {
            var nodes = new List<cmdLineElement>();
            // Reading starts at Server, yet every sibling is read, Server included, and the list
            // is sorted by name; the child markup of Format is kept as raw inner XML.
            new xmlParser("<Report><Server>srv</Server><Database>db1</Database><Format><b>x</b></Format></Report>")
                .ReadNodes("/Report/Server", nodes);

            Assert.Equal(new[] { "Database", "Format", "Server" }, nodes.ConvertAll(n => n.node));
            Assert.Equal(new[] { "db1", "<b>x</b>", "srv" }, nodes.ConvertAll(n => n.nodeValue));
            Assert.All(nodes, n => Assert.Equal(nodeTypeEnum.param, n.nodeType));
            // BinarySearch finds DATABASE at index 0, so the comparison of elements ignores case.
            Assert.Equal(0, nodes.BinarySearch(new cmdLineElement { node = "DATABASE" }));
        }

        [Fact]
        public void SetupRptConn_AfterTheRegistrySettingsReadsTheIdsAndLeavesNoGuid()
        {
            var rpt = new PhdReportBase();
            // The last argument, 12, becomes ReportId after setupRptConn, while the theme is Blue
            // and GuidStr stays null.
            rpt.fillFromRegistry("srv", "PhdMain", "", "", "12");
            rpt.setupRptConn();

            Assert.Equal(12, rpt.ReportId);
            Assert.Equal("Blue", rpt.ReportTheme);
            Assert.Null(rpt.GuidStr);
        }
    }
}
