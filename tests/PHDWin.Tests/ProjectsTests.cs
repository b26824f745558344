/*
 * Checks ProjectPropertiesStruc: a new one has one discount and continuous discounting has none.
 * The == operator compares content but not Status, so a change of status keeps two records equal
 * while a change of label does not.
 */
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Projects;
using Xunit;

namespace PHDWin.Tests
{
    public class ProjectsTests
    {
        [Fact]
        public void ProjectProperties_ContinuousDiscountingTakesNoDiscountCountAndEqualityIgnoresStatus()
        {
            var project = new ProjectPropertiesStruc();
            Assert.Equal(1, project.NumberOfDiscounts);

            project.Discounting = DiscountingTypeEnum.Continuously;
            Assert.Equal(0, project.NumberOfDiscounts);

            var other = new ProjectPropertiesStruc { Discounting = DiscountingTypeEnum.Continuously, Status = RecordStatus.Change };
            Assert.True(project == other);
            other.Label = "another";
            Assert.False(project == other);
        }
    }
}
