/*
 * Tests how phase configurations are compared, and how a product model converts to its database
 * record. Config builds a configuration with major phase 1, the given hash, and a gas product for
 * each label.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIVARA.Common;
using PRIVARA.PhaseConfig.Matching;
using PRIVARA.PhdSql.Tables.Corp;
using Xunit;

namespace PHDWin.Tests
{
    public class PhaseConfigMatchingTests
    {
        static PhaseConfigModel Config(string hash, params string[] products)
        {
            var list = new List<IPhaseConfigProductModel>();
            foreach (var p in products) list.Add(new PhaseConfigProductModel { Label = p, ProductType = Product_TypesEnum.Gas });
            return new PhaseConfigModel { MajorPhaseId = 1, Sha256Hash = hash, Products = list };
        }

        [Fact]
        public void Compare_MatchesOnTheHashOrOnTheProductSets()
        {
            // The constructors load the target database's phase configurations; comparing needs none of it.
            var matching = (PhaseConfigMatching)FormatterServices.GetUninitializedObject(typeof(PhaseConfigMatching));
            var source = Config("a", "Oil", "Gas");
            // Labels match after trimming and ignoring case, so " OIL " matches "Oil", and the
            // source's two products lie within the target's three.
            var target = Config("b", " OIL ", "Gas", "Water");

            // On All, the hashes differ but the target holds every source product and more, which
            // gives SuperSet; on HashOnly the products are ignored, so a different hash gives None
            // and a matching hash gives Exact.
            Assert.Equal(PhaseConfigEquality.SuperSet, matching.Compare(source, target, PhaseConfigCompareOn.All));
            Assert.Equal(PhaseConfigEquality.None, matching.Compare(source, target, PhaseConfigCompareOn.HashOnly));
            Assert.Equal(PhaseConfigEquality.Exact, matching.Compare(source, Config("a", "Water"), PhaseConfigCompareOn.HashOnly));
            // CompareSingle with the roles swapped reports SubSet.
            Assert.Equal(PhaseConfigEquality.SubSet, matching.CompareSingle(target, source, PhaseConfigCompareOn.All));
            // A different major phase gives None even though the products still fit.
            target.MajorPhaseId = 2;
            Assert.Equal(PhaseConfigEquality.None, matching.Compare(source, target, PhaseConfigCompareOn.All));
        }

        [Fact]
        public void ProductWithNoFormulaSet_ConvertsToARecordWithoutFormulaRows()
        {
            // The conversion works when Formulas was never set, and gives an empty list.
            var struc = (ModelPhaseConfigProductsStruc)new PhaseConfigProductModel { Label = "Oil" };
            Assert.Equal("Oil", struc.ProductLabel);
            Assert.Empty(struc.Formulas);
        }
    }
}
