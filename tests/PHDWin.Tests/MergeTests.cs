/*
 * Tests the merge helpers. One is the comparer that orders purpose-investment rows. The others are
 * classification helpers: they turn two-column tables into string grids, resolve ids to labels,
 * and drop class-to-category pairings the target already holds. IdPairs builds those tables with
 * an int key and an object value.
 */
using System.Collections.Generic;
using System.Data;
using PRIVARA.Merge;
using PRIVARA.PhdSql.Tables.Tbm;
using Xunit;

namespace PHDWin.Tests
{
    public class MergeTests
    {
        [Fact]
        public void PurposeInvestmentComparer_OrdersByCashTemplateThenCategory()
        {
            var rows = new List<CorpPurposeInvestmentStruc>
            {
                new CorpPurposeInvestmentStruc { ModelCashTemplateId = 2, InvestmentCatId = 1 },
                new CorpPurposeInvestmentStruc { ModelCashTemplateId = 1, InvestmentCatId = 7 },
                new CorpPurposeInvestmentStruc { ModelCashTemplateId = 1, InvestmentCatId = 3 },
            };

            // Rows that tie on ModelCashTemplateId 1 are ordered by InvestmentCatId, so 3 comes
            // before 7; template 2 comes last even though its category is 1.
            rows.Sort(new CorpPurposeInvestmentMergeComparer());

            Assert.Equal(new[] { (1, 3), (1, 7), (2, 1) }, rows.ConvertAll(r => (r.ModelCashTemplateId, r.InvestmentCatId)));
        }

        private static DataTable IdPairs(params (int, object)[] rows)
        {
            var dt = new DataTable();
            dt.Columns.Add("A", typeof(int));
            dt.Columns.Add("B", typeof(object));
            foreach (var r in rows)
                dt.Rows.Add(r.Item1, r.Item2);
            return dt;
        }

        [Fact]
        public void ClassToCategoryLabels_AreReadFromIdColumns()
        {
            // mm pairs class 1 with reserve id 10 and class 2 with 20, while cls and rsv map each
            // id to its label.
            var mm = MergeCorpClassificationCls.Get_Str2DArrfromDataTable(IdPairs((1, 10), (2, 20)));
            var cls = MergeCorpClassificationCls.Get_Str2DArrfromDataTable(IdPairs((1, "Proved"), (2, "Probable")));
            var rsv = MergeCorpClassificationCls.Get_Str2DArrfromDataTable(IdPairs((10, "Developed"), (20, "Undeveloped")));

            // Cell [0,0] reads 2, and each row's columns 1 and 2 hold labels reached through mm:
            // class 1 gives reserve 10, which gives Proved and Developed.
            var labels = MergeCorpClassificationCls.Get_Labels2DArr_MMClasstoCat_Labels(mm, 2, cls, rsv, null);

            Assert.Equal("2", labels[0, 0]);
            Assert.Equal(("Proved", "Developed"), (labels[0, 1], labels[0, 2]));
            Assert.Equal(("Probable", "Undeveloped"), (labels[1, 1], labels[1, 2]));
        }

        [Fact]
        public void ClassToCategoryPairing_AlreadyInTarget_IsNotAddedAgain()
        {
            // In each grid, cell [0,0] matches the count passed beside it in the call: 1 for the
            // source and 2 for the target.
            var source = new string[2, 3];
            source[0, 0] = "1";
            source[0, 1] = "Proved";
            source[0, 2] = "Developed";
            var target = new string[3, 3];
            target[0, 0] = "2";
            target[0, 1] = "Proved";
            target[0, 2] = "Developed";
            target[1, 1] = "Probable";
            target[1, 2] = "Undeveloped";

            // The source's only pairing, Proved with Developed, is already in row 0 of the target,
            // so the converted table has no rows.
            var result = MergeCorpClassificationCls.Get_s2DSArrMMClasstoCatTargID_Result("", source, 1, target, 2, null, null, null);

            Assert.Equal(0, MergeCorpClassificationCls.Get_DataTablefromStr2DArr(result, "ClassificationId", "RsvClassId").Rows.Count);
        }
    }
}
