/*
 * Tests inserting and removing qualifier links on a qualifier type held in memory. A DAL named
 * scenario-tests is registered first, pointing at port 1 on loopback, because the link class is
 * created under that name.
 */
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using Xunit;
using ScenarioQualifierClass = PRIVARA.PhdSql.ScenarioManager.ScenarioQualifierClass;

namespace PHDWin.Tests
{
    public class ScenarioManagerTests
    {
        [Fact]
        public void ScenarioQualifiers_TheFirstCanBeAddedToAnEmptyTypeAndTheLastOfTwoRemoved()
        {
            phdSqlDalCl.CreatePhdSqlDal("scenario-tests", new PhdSqlConnStrCl("127.0.0.1,1", "db", "u", "p"));
            var links = ScenarioQualifierClass.ScenarioQualifierClassNewInstance("scenario-tests");
            var type = new CorpQualifierTypeStruc { CorpQualifierTypeId = 5, Qualifiers = new phdBaseListCl<CorpQualifierStruc>() };

            // Although 11 is inserted at position 0 and 12 at position 1, the list afterwards
            // reads 12 then 11.
            links.InsertLinkAt(0, 2, ref type, new CorpQualifierStruc { CorpQualifierId = 11, Label = "North" });
            links.InsertLinkAt(1, 2, ref type, new CorpQualifierStruc { CorpQualifierId = 12, Label = "South" });
            Assert.Equal(new[] { 12, 11 }, new[] { type.Qualifiers[0].CorpQualifierId, type.Qualifiers[1].CorpQualifierId });

            // Removing position 1 takes out 11, the second entry, and leaves 12.
            links.RemoveLinkAt(1, type);
            Assert.Equal(12, Assert.Single(type.Qualifiers).CorpQualifierId);
        }
    }
}
